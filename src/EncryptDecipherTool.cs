/*
 * Turns UTF-8 strings into Base64 Rijndael ciphertext and back, using ECB mode and PKCS7 padding;
 * the one-argument overloads use the built-in key.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class EncryptDecipherTool
{
    private static string key = "12345678123456781234567812345678";


    public static string Encrypt(string content)
    {
        return Encrypt(content, key);
    }

    public static string Encrypt(string content, string k)
    {
        // The key is the UTF-8 bytes of k, so k must encode to 16, 24 or 32 bytes, or setting Key
        // throws.
        byte[] keyArray = Encoding.UTF8.GetBytes(k);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;


        ICryptoTransform cTransform = rDel.CreateEncryptor();

        //转成UTF8
        byte[] toEncryptArray = Encoding.UTF8.GetBytes(content);

        // Padding rounds up to the 16-byte block: 5 bytes of text give 16 bytes, which is 24
        // Base64 characters.
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    public static string Decipher(string content)
    {
        return Decipher(content, key);
    }

    public static string Decipher(string content, string k)
    {
        byte[] keyArray = Encoding.UTF8.GetBytes(k);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateDecryptor();

        // Input that is not valid Base64 throws here, before any decryption.
        byte[] toEncryptArray = Convert.FromBase64String(content);

        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

        //转成UTF8
        return Encoding.UTF8.GetString(resultArray);
        
    }
}
