/*
 * Static helper class for a Unity app covering logging, hashing and encoding, text measurement,
 * colour parsing, array and byte conversions, file paths and I/O, screenshots, date formatting and
 * UI layout sizing. Most methods are independent and hold no state. The flashlight methods are the
 * exception: they share the static Android camera handles, which initFlashLight fills, startFlash
 * and stopFlash use, and releaseAndroidCamera clears. The path helpers build on each other.
 * localVersion reads the flag file under AssetBundleLocalExtractPath, and the lesson and demo path
 * helpers join a base folder with the file name that getLastPath takes from a URL.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Diagnostics;
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class UtilTools
{
    public static int width;
    public static int height;
    public const string AssetDir = "AssetBundles";

    /// <summary>
    /// Logs up to `deep` frames of the current stack as errors, one line per frame, starting at
    /// frame 0, which is PrintStack itself. A negative depth means 64 and zero means 1, and the
    /// depth is then capped at the real frame count. For example, deep = 3 with 10 frames logs
    /// PrintStack, its caller and the caller's caller.
    /// </summary>
    public static void PrintStack(int deep = 3)
    {
        var frame = null as StackFrame;
        var trace = null as StackTrace;
        trace = new StackTrace(true);
        int count = trace.FrameCount;
        if (deep < 0)
        {
            deep = 64;
        }
        else if (deep == 0)
        {
            deep = 1;
        }
        if (deep > count)
        {
            deep = count;
        }
        for (var i = 0; i < deep; i++)
        {
            frame = trace.GetFrame(i);
            if (null != frame)
            {
                UnityEngine.Debug.LogError(frame.GetFileName() + "Method:" + frame.GetMethod().Name + "(" + frame.GetFileLineNumber() + ")");
            }
        }
    }

    /// <summary>
    /// Writes an error log line, prefixed with the local long time string when needTimestamp is
    /// set.
    /// </summary>
    private void DebugLogErr(string str, bool needTimestamp = false)
    {
        if (needTimestamp)
        {
            UnityEngine.Debug.LogError(DateTime.Now.ToLongTimeString() + ": " + str);
        }
        else
        {
            UnityEngine.Debug.LogError(str);
        }
    }

    /// <summary>
    /// Returns the MD5 of the UTF-8 bytes as 32 lowercase hex characters. PadLeft keeps
    /// single-digit bytes at two characters, so 0x0A gives "0a", not "a".
    /// </summary>
    public static string EncryptString(string str)
    {
        var buffer = Encoding.UTF8.GetBytes(str);
        var md5 = new MD5CryptoServiceProvider();
        var newBuffer = md5.ComputeHash(buffer);
        var sb = new StringBuilder();
        for (int i = 0; i < newBuffer.Length; i++)
        {
            sb.Append(Convert.ToString(newBuffer[i], 16).PadLeft(2, '0'));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Sums the horizontal advance of each character at the Text's font size and with normal style;
    /// kerning between characters is not counted. Null or empty input returns 0.
    /// </summary>
    public static float GetTextLength(string str, Text _text)
    {
        if(string.IsNullOrEmpty(str)){
            return 0;
        }
        float length = 0;
        // Glyphs must be in the font texture before GetCharacterInfo can report them, so the whole
        // string is requested first at the same size and style.
        _text.font.RequestCharactersInTexture(str, _text.fontSize, FontStyle.Normal);
        CharacterInfo characterInfo;
        for (int i = 0; i < str.Length; i++)
        {
            _text.font.GetCharacterInfo(str[i], out characterInfo, _text.fontSize);
            length += characterInfo.advance;
        }
        return length;
    }

    /// <summary>
    /// Resources.Load returns null for a missing asset, so a wrong path throws
    /// NullReferenceException when .text is read.
    /// </summary>
    public static string GetTextFromResources(string path)
    {
        return Resources.Load<TextAsset>(path).text;
    }

    /// <summary>
    /// Joins ToString of each item with a trailing comma after every item, so [1,2,3] gives
    /// "[1,2,3,]" and an empty list gives "[]". A null item throws.
    /// </summary>
    public static string listToString<T>(List<T> list)
    {
        string strResult = "[";
        foreach (T t in list)
        {
            strResult += (t.ToString() + ",");
        }
        strResult += "]";
        return strResult;
    }

    public static string arrToString<T>(T[] arr)
    {
        string strResult = "[";
        foreach (T t in arr)
        {
            strResult += (t.ToString() + ",");
        }
        strResult += "]";
        return strResult;
    }

    /// <summary>
    /// Gives the same lowercase hex MD5 as EncryptString. Any failure is rethrown as a plain
    /// Exception that carries only the original message, so the original type and stack are lost.
    /// </summary>
    public static string md5String(string str)
    {
        try
        {
            string input = str;
            //创建MD5对象
            MD5 md5 = MD5.Create();
            //转换为MD5所需格式 utf8
            byte[] hashStr = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
            //每两个字符位一组 转换为 16进制状态
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < hashStr.Length; i++)
            {
                result.Append(hashStr[i].ToString("x2"));
            }
            return result.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("md5file() fail, error:" + ex.Message);
        }
    }

    /// <summary>
    /// Like GetTextFromResources, but casts with `as`, so a missing asset or a non-text asset both
    /// leave ta null and throw when .text is read.
    /// </summary>
    public static string GetJsonFromLocal(string path)
    {
        TextAsset ta = Resources.Load(path) as TextAsset;
        return ta.text;
    }
    
    /// <summary>
    /// Cached JNI handles to android.hardware.Camera, its opened instance and its Parameters
    /// object. They are null until initFlashLight runs and after releaseAndroidCamera.
    /// </summary>
    private static AndroidJavaClass androidCameraClz;
    private static AndroidJavaObject androidCamera;
    private static AndroidJavaObject cameraParameter;
    /// <summary>
    /// Java String objects for the flash modes, built once on first use and reused by later start
    /// and stop calls.
    /// </summary>
    private static AndroidJavaObject torchJavaStringObj = null;
    private static AndroidJavaObject offJavaStringObj = null;
    private const string torchModeStr = "torch";
    private const string offModeStr = "off";
    
    private static bool bIsFlashLightOn = false;
    /// <summary>
    /// Reports whether the cached Parameters object holds the mode "torch". It returns false off
    /// Android and whenever any camera handle has not been set up yet. The cached object is not
    /// re-fetched from the camera.
    /// </summary>
    public static bool isFlashLightOn()
    {
        bool retVal = false;
        if (PlatformUtil.isAndroid())
        {
            if (androidCameraClz == null)
                return false;
            if (androidCamera == null)
                return false;
            if (cameraParameter == null)
                return false;
            string sFlashModer = cameraParameter.Call<string>("getFlashMode");
            retVal = torchModeStr.Equals(sFlashModer);
        }
        return retVal;
    }

    /// <summary>
    /// Opens the camera and starts its preview only if no camera is cached, then caches its
    /// Parameters. It returns whether the torch is already on. This must run before startFlash or
    /// stopFlash, because those methods use cameraParameter and androidCamera directly.
    /// </summary>
    public static bool initFlashLight()
    {
        bool retVal = false;
        if (PlatformUtil.isAndroid())
        {
            if (androidCameraClz == null)
                androidCameraClz = new AndroidJavaClass("android.hardware.Camera");
            if (androidCamera == null)
            {
                androidCamera = androidCameraClz.CallStatic<AndroidJavaObject>("open");
                androidCamera.Call("startPreview");
            }

            if (cameraParameter == null)
                cameraParameter = androidCamera.Call<AndroidJavaObject>("getParameters");
            string sFlashModer = cameraParameter.Call<string>("getFlashMode");
            retVal = torchModeStr.Equals(sFlashModer);
        }
        return retVal;
    }

    /// <summary>
    /// Sets the flash mode to "torch" on the cached parameters and pushes them to the camera.
    /// setParameters is what applies the change, so setting the mode alone does nothing. Only
    /// AndroidJavaException is caught and logged. If already on, it logs and returns.
    /// </summary>
    public static void startFlash()
    {
        if (PlatformUtil.isAndroid())
        {
            try
            {
                if (isFlashLightOn())
                {
                    Debug.Log("startFlash_______________________________AllReadyOn");
                    return;
                }
                if (torchJavaStringObj == null)
                    torchJavaStringObj = new AndroidJavaObject("java.lang.String", torchModeStr);
                cameraParameter.Call("setFlashMode", torchJavaStringObj);
                androidCamera.Call("setParameters", cameraParameter);
            }
            catch (AndroidJavaException e)
            {
                Debug.LogError(e.StackTrace);
            }
        }
        else
            Debug.Log("startFlash_______________________________");
    }

    /// <summary>
    /// Mirror of startFlash that sets the mode to "off", returning early when the torch is not on.
    /// </summary>
    public static void stopFlash()
    {
        if (PlatformUtil.isAndroid())
        {
            try
            {
                if (!isFlashLightOn())
                {
                    Debug.Log("stopFlash_______________________________AllReadyOFF");
                    return;
                }
                if (offJavaStringObj == null)
                    offJavaStringObj = new AndroidJavaObject("java.lang.String", offModeStr);
                cameraParameter.Call("setFlashMode", offJavaStringObj);
                androidCamera.Call("setParameters", cameraParameter);
            }
            catch (AndroidJavaException e)
            {
                Debug.LogError(e.StackTrace);
            }
        }
        else
            Debug.Log("stopFlash_______________________________");
    }

    /// <summary>
    /// Releases the Android camera and nulls all three handles, so the next initFlashLight opens a
    /// fresh camera. The cached mode strings are kept.
    /// </summary>
    public static void releaseAndroidCamera()
    {
        if (PlatformUtil.isAndroid())
        {
            if (androidCamera != null)
                androidCamera.Call("release");
            androidCameraClz = null;
            androidCamera = null;
            cameraParameter = null;
        }
        bIsFlashLightOn = false;
    }

    /// <summary>
    /// Base64 of the UTF-8 bytes; for example "ab" gives "YWI=".
    /// </summary>
    public static string base64String(string str)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
    }

    /// <summary>
    /// Strips every "0x" and "#" and then reads the hex pairs as RR, GG, BB, plus AA when exactly 8
    /// characters remain. For example, "#FF8000" gives (255, 128, 0, 255). Fewer than 6 characters
    /// makes Substring throw, and non-hex digits make byte.Parse throw.
    /// </summary>
    public static Color hexToColor(string hex)
    {
        hex = hex.Replace("0x", "");
        hex = hex.Replace("#", "");
        byte a = 255;
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        if (hex.Length == 8)
        {
            a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
        }
        return new Color32(r, g, b, a);
    }

    public static Color getColor(int r, int g, int b, int a)
    {
        // Keeps only byte [0] of each int, which on little-endian platforms is the low byte, so
        // 300 becomes 44.
        byte[] rColor = BitConverter.GetBytes(r);
        byte[] gColor = BitConverter.GetBytes(g);
        byte[] bColor = BitConverter.GetBytes(b);
        byte[] aColor = BitConverter.GetBytes(a);
        return new Color32(rColor[0], gColor[0], bColor[0], aColor[0]);
    }

    /// <summary>
    /// Widens each byte to an int (0 to 255). Null input returns null and empty input returns an
    /// empty array.
    /// </summary>
    public static int[] byteArrToIntArr(byte[] bArr)
    {
        int iLength = 0;
        int[] iArr = null;
        if (bArr != null)
        {
            iLength = bArr.Length;
            iArr = new int[iLength];
            for (int i = 0; i < iLength; ++i)
            {
                iArr[i] = bArr[i];
            }
        }
        return iArr;
    }

    /// <summary>
    /// Casts each int to byte in unchecked form, keeping the low 8 bits, so 256 gives 0 and -1
    /// gives 255. Null input returns null.
    /// </summary>
    public static byte[] intArrToByteArr(int[] intArr)
    {
        int iLength = 0;
        byte[] bArr = null;
        if (intArr != null)
        {
            iLength = intArr.Length;
            bArr = new byte[iLength];
            for (int i = 0; i < iLength; ++i)
            {
                bArr[i] = (byte)(intArr[i]);
            }
        }
        return bArr;
    }

    /// <summary>
    /// Widens each sbyte with its sign kept, so -1 stays -1. Null input returns null.
    /// </summary>
    public static int[] sbyteArrToIntArr(sbyte[] bArr)
    {
        int iLength = 0;
        int[] iArr = null;
        if (bArr != null)
        {
            iLength = bArr.Length;
            iArr = new int[iLength];
            for (int i = 0; i < iLength; ++i)
            {
                iArr[i] = bArr[i];
            }
        }
        return iArr;
    }

    /// <summary>
    /// Keeps the low 8 bits as a signed value, so 200 gives -56. Null input returns null.
    /// </summary>
    public static sbyte[] intArrToSByteArr(int[] intArr)
    {
        int iLength = 0;
        sbyte[] bArr = null;
        if (intArr != null)
        {
            iLength = intArr.Length;
            bArr = new sbyte[iLength];
            for (int i = 0; i < iLength; ++i)
            {
                bArr[i] = (sbyte)(intArr[i]);
            }
        }
        return bArr;
    }

    //分母检查
    public static bool checkDen(int den)
    {
        // True only for positive powers of two. For example, 8 & 7 is 0 gives true, 6 & 5 is 4
        // gives false, 1 gives true, and 0 or any negative number gives false.
        bool retVal = false;
        if (den > 0)
        {
            retVal = ((den & (den - 1)) == 0);
        }
        return retVal;
    }

    /**
     * 获取url中最后一级
     * 
     * @param url
     * @return
     */
    public static string getLastPath(string url)
    {
        // Takes the text after the last '/' and drops any query, so "a/b/c.mp4?x=1" gives "c.mp4".
        // A URL ending in '/' gives "".
        if (string.IsNullOrEmpty(url))
        {
            return "";
        }
        string[] str = url.Split('/');
        return str[str.Length - 1].Split('?')[0];
    }

    /**
     * 若不存在，则创建此文件夹
     * 
     * @param dirFullPath
     *            文件夹全路径
     */
    public static void CreateDirIfNotExists(string dirFullPath)
    {
        if (!Directory.Exists(dirFullPath))
        {
            Directory.CreateDirectory(dirFullPath);
        }
    }

    private static bool DebugMode = false;
    private static string game = "AIMusic";

    /// <summary>
    /// Renders the camera once into a temporary RenderTexture the size of rect and copies rect into
    /// a new RGB24 texture without mipmaps. The caller owns the returned texture.
    /// </summary>
    public static Texture2D CaptureCamera(Camera camera, Rect rect)
    {
        // 创建一个RenderTexture对象  
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 0);
        // 临时设置相关相机的targetTexture为rt, 并手动渲染相关相机  
        camera.targetTexture = rt;
        camera.Render();
        // 激活这个rt, 并从中中读取像素。  
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        // 注：这个时候，它是从RenderTexture.active中读取像素  
        screenShot.ReadPixels(rect, 0, 0);
        // ReadPixels only fills the CPU copy, and Apply uploads it so the texture can be drawn.
        screenShot.Apply();

        // 重置相关参数，以使用camera继续在屏幕上显示 
        camera.targetTexture = null;
        RenderTexture.active = null; // Added to avoid errors  
        UnityEngine.Object.Destroy(rt);

        return screenShot;
    }

    /// <summary>
    /// Encodes to PNG and overwrites any file already at savePath.
    /// </summary>
    public static void SavePNG(Texture2D screenShot, string savePath)
    {
        byte[] bytes = screenShot.EncodeToPNG();
        File.WriteAllBytes(savePath, bytes);
    }



    public static void saveStringFile(string strContent,string fileName)
    {
        string filePath = Application.persistentDataPath + "/" + fileName;
        File.WriteAllText(filePath, strContent);
    }

    /// <summary>
    /// Reads a file written by saveStringFile from persistentDataPath; a missing file gives "".
    /// </summary>
    public static string getSavedString(string fileName)
    {
        string filePath = Application.persistentDataPath + "/" + fileName;
        string content = "";
        if (File.Exists(filePath))
        {
            content = File.ReadAllText(filePath);
        }
        return content;
    }

    /// <summary>
    /// Parses both strings as System.Version, which needs 2 to 4 numeric parts and throws
    /// otherwise. It returns 1, 0 or -1. Parts compare as numbers, so "1.2" vs "1.10" gives -1. An
    /// absent part counts as lower than 0, so "1.2" vs "1.2.0" also gives -1.
    /// </summary>
    public static int compareVersion(string ver1,string ver2)
    {
        int retVal = -1;
        Version v1 = new Version(ver1);
        Version v2 = new Version(ver2);
        if (v1 > v2) retVal= 1;
        if (v2 == v1) retVal= 0;
        return retVal;
    }

    public static string localVersion()
    {
        string localV = Application.version;

        // The first line of the flag file overrides Application.version. A missing or empty file
        // keeps the app version.
        string done = assetBundleFlagFilePath;
        if (File.Exists(done))
        {
            string[] lines = File.ReadAllLines(done);
            if (lines != null && lines.Length > 0)
            {
                localV = lines[0];
            }
        }

        return localV;
    }

    /// <summary>
    /// The base path already ends in '/', so the result has '//' before done.flg;
    /// assetBundleInfoFilePath joins info.txt the same way.
    /// </summary>
    public static string assetBundleFlagFilePath
    {
        get
        {
            return AssetBundleLocalExtractPath + "/done.flg";
        }
    }

    public static string assetBundleInfoFilePath
    {
        get
        {
            return AssetBundleLocalExtractPath + "/info.txt";
        }
    }

    public static string Unicode2String(string source)
    {
        return System.Text.RegularExpressions.Regex.Unescape(source);
    }

    /// <summary>
    /// All branches return the same folder under persistentDataPath, so neither the platform nor
    /// DebugMode changes the result. The writable copy of bundles lives here, while
    /// AssetBundlePackagePath points into streamingAssets.
    /// </summary>
    public static string AssetBundleLocalExtractPath
    {
        get
        {
            if (Application.isMobilePlatform)
            {
                return Application.persistentDataPath + "/AssetBundles/";
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                return Application.persistentDataPath + "/AssetBundles/";
            }
            else if (Application.platform == RuntimePlatform.OSXEditor)
            {
                return Application.persistentDataPath + "/AssetBundles/";
            }
            else if (DebugMode)
            {
                return Application.persistentDataPath + "/AssetBundles/";
            }
            else
            {
                return Application.persistentDataPath + "/AssetBundles/";
            }
        }
    }

    public static string AssetBundlePackagePath
    {
        get
        {
            if (Application.isMobilePlatform)
            {
                return Application.streamingAssetsPath + "/AssetBundles/";
            }

            else if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                return Application.streamingAssetsPath + "/AssetBundles/";
            }
            else if (Application.platform == RuntimePlatform.OSXEditor)
            {
                return Application.streamingAssetsPath + "/AssetBundles/";
            }
            else
            {
                return Application.streamingAssetsPath + "/AssetBundles/";
            }
        }
    }

    /// <summary>
    /// 获取资源目录
    /// </summary>
    public static string DataPath
    {
        get
        {
            if (Application.isMobilePlatform)
            {
                return Application.persistentDataPath + "/AssetBundles/";
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                return Application.persistentDataPath + "/AssetBundles/";
            }
            else if (Application.platform == RuntimePlatform.OSXEditor)
            {
                return Application.persistentDataPath + "/AssetBundles/";
            }
            else
            {
                return Application.persistentDataPath + "/AssetBundles/";
            }
        }
    }

    
    /// <summary>
    /// Sums the sizes of files directly in the folder; subfolders are not walked. A missing or
    /// empty folder gives 0.
    /// </summary>
    public static long getDirectorySize(string path)
    {
        long ret=0;
        if (Directory.Exists(path) == false)
        {
            return 0;
        }
        FileInfo[] files = (new DirectoryInfo(path)).GetFiles();
        if (files == null || files.Length < 1)
        {
            return 0;
        }
        foreach (FileInfo file in files)
        {
            ret += file.Length;
        }
        return ret;
    }

    /// <summary>
    /// Returns -1 for a missing file, so the result can be told apart from an empty file, which
    /// gives 0.
    /// </summary>
    public static long getFileSize(string filePath)
    {
        long ret = 0;
        if (File.Exists(filePath) == false)
        {
            return -1;
        }
        
        FileInfo fileInfo = new FileInfo(filePath);
        ret = fileInfo.Length;
        return ret;
    }

    /// <summary>
    /// 对文件的MD5验证
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public static string md5file(string file)
    {
        // Opens the file read-only and hashes it as a stream to lowercase hex. Any failure,
        // including a missing file, is rethrown as a plain Exception with the original message.
        try
        {
            FileStream fs = new FileStream(file, System.IO.FileMode.Open, FileAccess.Read);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(fs);    //验证文件是否合法
            fs.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("md5file() fail, error:" + ex.Message);
        }
    }

    /**
    *获取当前毫秒时间  
    */
    public static ulong currentMillisecond()
    {
        System.DateTime dTime = System.DateTime.Now;
        dTime = dTime.ToUniversalTime();
        // Subtracts a fixed tick offset from the UTC ticks and divides by 10000, the number of
        // ticks in a millisecond.
        return (ulong)(dTime.Ticks - 621355968000000000) / 10000;
    }

    public static long Ticks()
    {
        System.DateTime dTime = System.DateTime.Now;
        dTime = dTime.ToUniversalTime();
        // Raw UTC DateTime ticks, in 100-nanosecond units.
        return dTime.Ticks;
    }

    /**
    *返回课程本地目录 
    */

    public static string lessonPath(string lessonId)
    {
        // For example, lessonId "42" gives "<persistentDataPath>/lessons/42/", with a trailing
        // slash so a file name can be appended directly.
        return string.Format("{0}/lessons/{1}/", Application.persistentDataPath, lessonId);
    }

    /**
    *返回DEMO本地目录 
    */

    public static string demosPath(string lessonId)
    {
        return string.Format("{0}/demos/{1}/", Application.persistentDataPath, lessonId);
    }

    /**
     * 通过下载地址，返回demo本地资源地址
     */
    public static string URLtoDemoPath(string url,string demoId, bool isMp4 = false)
    {
        // For example, url ".../v.mp4?t=1", demoId "7" and isMp4 false give ".../demos/7/v.mp4";
        // isMp4 only appends a further ".mp4".
        return UtilTools.demosPath(demoId) + getLastPath(url) + (isMp4 ? ".mp4" : "");
    }


    //下载项目文件规则: /lessons/lessonId/文件名
    public static string lessonLastFilePath(string lessonId, string url, string extension = "")
    {
        // Returns a path relative to the data folder, and "" for an empty URL, unlike
        // lessonFilePath1, which has no empty check and then gives the lesson folder itself.
        if (string.IsNullOrEmpty(url))
        {
            return "";
        }
        return "/lessons/" + lessonId + "/" + getLastPath(url) + extension;
    }
    //取文件路径
    public static string lessonFilePath1(string lessonId, string url, string extension = "")
    {
        return lessonPath(lessonId) + getLastPath(url) + extension;
    }

    //计算开始时间和结束时间
    public static string calDiplomaTime(long beginTime, long endTime)
    {
        //转换为从1970年起始的timestamp
        DateTime dt = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        DateTime beginDate = dt.AddSeconds(beginTime);
        DateTime endDate = dt.AddSeconds(endTime);
        // An end time that is zero, negative or earlier than the begin time is shown as today.
        if (endTime <= 0 ||endTime< beginTime)
        {
            endDate = DateTime.Now;
        }
        return string.Format("{0:yyyy年MM月dd日}", beginDate) + " - " + string.Format("{0:yyyy年MM月dd日}", endDate);
    }
    //计算证书编号
    public static string getDiplomaNumber(string number, long endTime)
    {
        // The number is "10", then the end date as yyyyMMdd, then endTime % 601 padded to 3
        // digits. For example, endTime 1000 gives a suffix of 399.
        DateTime dt = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        DateTime endDate = dt.AddSeconds(endTime);
        return "10"
                + string.Format("{0:yyyyMMdd}", endDate)
                + string.Format("{0:D3}", endTime % 601 );
    }

    public static string findBgtPath(string bgtName)
    {
        // Off Windows the name is given a leading '/' so it can be appended to the base folders
        // below.
        if (!PlatformUtil.isWin() && !bgtName.StartsWith("/"))
            bgtName = "/" + bgtName;
        // Tries the name as given, then persistentDataPath, then streamingAssets, then
        // streamingAssets/bgt. If none exists it falls back to demo.bgt, under persistentDataPath
        // on Android and under streamingAssets elsewhere.
        if (File.Exists(bgtName)) return bgtName;
        if (File.Exists(Application.persistentDataPath + bgtName))
            return Application.persistentDataPath + bgtName;
        if (File.Exists(Application.streamingAssetsPath + bgtName))
            return Application.streamingAssetsPath + bgtName;
        if (File.Exists(Application.streamingAssetsPath + "/bgt" + bgtName))
            return Application.streamingAssetsPath + "/bgt" + bgtName;
        return PlatformUtil.isAndroid() ? Application.persistentDataPath + "/bgt/demo.bgt" : Application.streamingAssetsPath + "/bgt/demo.bgt";
    }

    public static void deleteFile(string filePath)
    {
        // File.Delete does not throw when the file is missing, and the log line is written either
        // way.
        File.Delete(filePath);
        Debug.Log("deleteFile " + filePath);
    }

    /// <summary>
    /// A two-argument call binds to the earlier overload, since C# prefers the candidate that needs
    /// no default arguments; both give the same text for type 0. Types 1 to 5 pick other layouts,
    /// types 2 to 5 show only the begin time, and any other type falls back to the type 0 text.
    /// </summary>
    public static string calDiplomaTime(long beginTime, long endTime, int type = 0)
    {
        //转换为从1970年起始的timestamp
        DateTime dt = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        DateTime beginDate = dt.AddSeconds(beginTime);
        DateTime endDate = dt.AddSeconds(endTime);
        if (endTime <= 0 || endTime < beginTime)
        {
            endDate = DateTime.Now;
        }
        switch (type)
        {
            case 0: return string.Format("{0:yyyy年MM月dd日}", beginDate) + " - " + string.Format("{0:yyyy年MM月dd日}", endDate);
            case 1: return string.Format("{0:MM/dd HH:mm}", beginDate) + " - " + string.Format("{0:MM/dd HH:mm}", endDate);
            case 2: return string.Format("{0:yyyy/MM/dd HH:mm}", beginDate);
            case 3: return string.Format("{0:HH:mm:ss}", beginDate);
            case 4: return string.Format("{0:yy/MM/dd HH:mm}", beginDate);
            case 5: return string.Format("{0:HH:mm}", beginDate);
            default: break;
        }
        return string.Format("{0:yyyy年MM月dd日}", beginDate) + " - " + string.Format("{0:yyyy年MM月dd日}", endDate);
    }

    public static bool isHttpLink(string txt)
    {
        if (string.IsNullOrEmpty(txt)) return false;
        string lowStr = txt.ToLower();
        if (lowStr.StartsWith("http") || lowStr.StartsWith("www."))
            return true;
        return false;
    }

    /// <summary>
    /// Returns 1 for video, 2 for audio, 3 for image, 4 for .bgt, 5 for .srt and -1 for anything
    /// else, matching on the case-insensitive extension. Null input throws.
    /// </summary>
    public static int isMediaLink(string txt)
    {
        string lowStr = txt.ToLower();
        if (lowStr.EndsWith(".mp4") || lowStr.EndsWith(".avi")
            || lowStr.EndsWith(".mov") || lowStr.EndsWith(".mpeg")
            || lowStr.EndsWith(".mpg"))
            return 1;
        if (lowStr.EndsWith(".wav") || lowStr.EndsWith(".mp3") || lowStr.EndsWith(".wma"))
            return 2;
        if (lowStr.EndsWith(".jpg") || lowStr.EndsWith(".jpeg") || lowStr.EndsWith(".png") || lowStr.EndsWith(".gif") || lowStr.EndsWith(".bmp"))
            return 3;
        if (lowStr.EndsWith(".bgt"))
            return 4;
        if (lowStr.EndsWith(".srt"))
            return 5;
        return -1;
    }

    /// <summary>
    /// Packs each float as 4 bytes in the platform byte order. byteArr2FloatArr reverses this, and
    /// null input throws.
    /// </summary>
    public static byte[] floatArr2ByteArr(float[] datas)
    {
        int floatDataLength = datas.Length;
        int floatTypeLength = 4;
        byte[] allResultBytes = new byte[floatDataLength * floatTypeLength];
        for (int i = 0; i < floatDataLength; i++)
        {
            BitConverter.GetBytes(datas[i]).CopyTo(allResultBytes, floatTypeLength * i);
        }
        return allResultBytes;
    }

    /// <summary>
    /// Packs each int as 4 bytes in the platform byte order, the inverse of byteArr2IntArr.
    /// </summary>
    public static byte[] intArr2ByteArr(int[] datas)
    {
        int intDataLength = datas.Length;
        int intTypeLength = 4;
        byte[] allResultBytes = new byte[intDataLength * intTypeLength];
        for (int i = 0; i < intDataLength; i++)
        {
            BitConverter.GetBytes(datas[i]).CopyTo(allResultBytes, intTypeLength * i);
        }
        return allResultBytes;
    }

    public static byte[] shortArr2ByteArr(short[] datas)
    {
        int shortDataLength = datas.Length;
        // Empty input returns one zero byte, not an empty array.
        if (shortDataLength == 0)
            return new byte[1];
        int shortTypeLength = 2;
        byte[] allResultBytes = new byte[shortDataLength * shortTypeLength];
        for (int i = 0; i < shortDataLength; i++)
        {
            BitConverter.GetBytes(datas[i]).CopyTo(allResultBytes, shortTypeLength * i);
        }
        return allResultBytes;
    }

    /// <summary>
    /// 将byte[]转换成float[]
    /// </summary>
    /// <param name="datas"></param>
    /// <returns></returns>
    public static float[] byteArr2FloatArr(byte[] datas)
    {
        // Reads floor(length / 4) floats and ignores leftover bytes, so 10 bytes give 2 floats.
        int floatDataLength = datas.Length;
        int floatTypeLength = 4;
        int floatArrayLength = floatDataLength / floatTypeLength;
        float[] allResultFloats = new float[floatArrayLength];
        for (int i = 0; i < floatArrayLength; i++)
        {
            allResultFloats[i] = (BitConverter.ToSingle(datas, i * floatTypeLength));
        }
        return allResultFloats;
    }

    /// <summary>
    /// Reads floor(length / 4) ints in the platform byte order and ignores a partial tail.
    /// </summary>
    public static int[] byteArr2IntArr(byte[] datas)
    {
        int intDataLength = datas.Length;
        int intTypeLength = 4;
        int intArrayLength = intDataLength / intTypeLength;

        int[] allResultInts = new int[intArrayLength];
        for (int i = 0; i < intArrayLength; i++)
        {
            allResultInts[i] = (BitConverter.ToInt32(datas, i * intTypeLength));
        }
        return allResultInts;
    }

    /// <summary>
    /// Halves the sample rate by dropping odd-index samples; no filtering is applied.
    /// </summary>
    public static float[] convert32to16k(float[] bytes)
    {
        //frame 4 bytes
        int LENGTH32K = bytes.Length;
        float[] bytes16k = new float[(LENGTH32K + 1) / 2];
        int j = 0;
        // Keeps the even-index samples and halves the count, so 32 samples become 16 and 33
        // become 17.
        for (int i = 0; i < LENGTH32K; i += 2)
        {//取偶数
            bytes16k[j++] = bytes[i];
        }
        return bytes16k;
    }

    /**
     * 分割数组
     * @param Source 需要分割的数组
     * @param StartIndex 开始下标位置
     * @param Endlndex 介数下标位置 
     * @return
     */
    public static short[] SplitArray(short[] Source, int StartIndex, int EndIndex)
    {
        // Copies Source[StartIndex..EndIndex] with both ends included, so 2 and 4 give 3 elements.
        // EndIndex = StartIndex - 1 gives an empty array. An index past Source is rethrown as a
        // plain Exception with the same message.
        try
        {
            // 计算分割后数组的长度
            short[] ReturnData = new short[EndIndex - StartIndex + 1];
            // 给分割后的数组赋值
            for (int i = 0; i <= EndIndex - StartIndex; i++)
            {
                ReturnData[i] = Source[i + StartIndex];
            }
            return ReturnData;
        }
        catch (IndexOutOfRangeException e)
        {
            throw new Exception(e.Message);
        }
    }

    /// <summary>
    /// Forces an immediate layout rebuild so LayoutUtility reads current sizes, then measures each
    /// axis. The object needs a RectTransform and a ContentSizeFitter.
    /// </summary>
    public static Vector2 GetPreferredSize(GameObject obj)
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(obj.GetComponent<RectTransform>());

        return new Vector2(HandleSelfFittingAlongAxis(0,obj), HandleSelfFittingAlongAxis(1,obj));
    }

    private static float HandleSelfFittingAlongAxis(int axis,GameObject obj)
    {
        // The MinSize fit mode uses the minimum size, and any other mode, Unconstrained included,
        // uses the preferred size. A missing ContentSizeFitter throws NullReferenceException.
        ContentSizeFitter.FitMode fitting = (axis == 0 ? obj.GetComponent<ContentSizeFitter>().horizontalFit : obj.GetComponent<ContentSizeFitter>().verticalFit);
        if (fitting == ContentSizeFitter.FitMode.MinSize)
            return LayoutUtility.GetMinSize(obj.GetComponent<RectTransform>(), axis);
        else
            return LayoutUtility.GetPreferredSize(obj.GetComponent<RectTransform>(), axis);
    }
}
