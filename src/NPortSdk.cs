using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class NPortSdk : MonoBehaviour
{
#if UNITY_IPHONE
    [DllImport("__Internal")]
    public static extern void QLXingactivate(string uid);
    [DllImport("__Internal")]
    public static extern void QLXinglogin();
    [DllImport("__Internal")]
    public static extern void QLXingshare(string url,string title,string content,string image);
    [DllImport("__Internal")]
    public static extern void QLXingvideo();
    [DllImport("__Internal")]
    public static extern void NNKshow90Banner(bool type);
    [DllImport("__Internal")]
    public static extern void QLXingbanner(bool type);
    [DllImport("__Internal")]
    public static extern void QLXingchaping();
    [DllImport("__Internal")]
    public static extern void QLXingquanping();
    [DllImport("__Internal")]
    public static extern void QLXinghaibao(string path);
#endif
}
