using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using SimpleJSON;
using BestHTTP;

/// <summary>
/// 一些native功能集合
/// </summary>
public class NativeHelper
{
    /// <summary>
    /// 请求微信登录
    /// </summary>
    public static void OnWeChatLogin()
    {
        if (string.IsNullOrEmpty(Singleton<ApplicationData>.Instance.UID))
        {
            return;
        }
#if UNITY_ANDROID
        AndroidJavaObject _class = new AndroidJavaObject(ApplicationData.packageName + ".control.ControlManager");
        _class.CallStatic<bool>("getWeChatCode", new object[] { "WECHAT_APP_ID" });
#endif
    }

    /// <summary>
    /// 分享网页到微信聊天
    /// </summary>
    public static void OnWechatShare(string url, string title, string content, string icon)
    {
        if (Singleton<ApplicationData>.Instance.isLogin == (int)IsLogin.NOT) {
            OnWeChatLogin();
            MonoSingleton<NativeHelperCallBack>.Instance.onWechatLoginAction = () => Singleton<ApplicationData>.Instance.isLogin = (int)IsLogin.YES;
            return;
        }
#if UNITY_ANDROID
        AndroidJavaObject _class = new AndroidJavaObject(ApplicationData.packageName + ".control.ControlManager");
        _class.CallStatic<bool>("shareToChat", new object[] { url, title, content, icon });
        MonoSingleton<NativeHelperCallBack>.Instance.onWechatShareAction = () => { };
#endif
    }

    public static void OnWeShareImage(string url)
    {
        MonoSingleton<NativeHelperCallBack>.Instance.onWechatShareAction = () => { };
    }

    public static void OnGetDeviceInfo()
    {
        Debug.Log("OnGetDeviceInfo===============");
#if UNITY_ANDROID
        AndroidJavaObject _class = new AndroidJavaObject(ApplicationData.packageName + ".control.ControlManager");
        _class.CallStatic<bool>("getDeviceInfo");
#endif
    }

    public static void OnReportDeviceInfo()
    {
        Debug.Log("reportDeviceInfo==============="+Singleton<ApplicationData>.Instance.UID);
#if UNITY_ANDROID
        AndroidJavaObject _class = new AndroidJavaObject(ApplicationData.packageName + ".control.ControlManager");
        _class.CallStatic<bool>("reportDeviceInfo", Singleton<ApplicationData>.Instance.UID);
#endif
    }

    /// <summary>
    ///申请权限
    /// </summary>
    public static void OnRequestPermission()
    {
#if UNITY_ANDROID
        AndroidJavaObject _class = new AndroidJavaObject(ApplicationData.packageName + ".control.ControlManager");
        _class.CallStatic<bool>("requestPermission");
#endif
    }

    /// <summary>
    ///请求广告
    /// </summary>
    public static void OnRequestAdInit()
    {
#if UNITY_ANDROID
        AndroidJavaObject _class = new AndroidJavaObject(ApplicationData.packageName + ".control.ControlManager");
        _class.CallStatic<bool>("requestAdInit");
#endif
    }

    /// <summary>
    ///请求视频
    /// </summary>
    public static void OnShowRewardVideo()
    {
#if UNITY_ANDROID
        AndroidJavaObject _class = new AndroidJavaObject(ApplicationData.packageName + ".control.ControlManager");
        _class.CallStatic<bool>("showRewardVideo");
#endif
    }

    /// <summary>
    ///请求视频
    /// </summary>
    public static void OnShowFullScreenVideo()
    {
#if UNITY_ANDROID
        AndroidJavaObject _class = new AndroidJavaObject(ApplicationData.packageName + ".control.ControlManager");
        _class.CallStatic<bool>("showFullScreenVideo");
#endif
    }

    /// <summary>
    ///请求视频
    /// </summary>
    public static void OnShowInsertVideo()
    {
#if UNITY_ANDROID
        AndroidJavaObject _class = new AndroidJavaObject(ApplicationData.packageName + ".control.ControlManager");
        _class.CallStatic<bool>("showInsertVideo");
#endif
    }

    /// <summary>
    ///请求banner
    /// </summary>
    public static void OnShowBanner(bool isShow = false)
    {
#if UNITY_ANDROID
        AndroidJavaObject _class = new AndroidJavaObject(ApplicationData.packageName + ".control.ControlManager");
        _class.CallStatic<bool>("showBanner",isShow);
#endif
    }


    public static void OnShowBottomBanner(bool isShow, int index = 0,bool trueShow = false)
    {
    }

    public static void OnShowTenSecondsDialog(int maxS, int swS, int type)
    {
#if UNITY_ANDROID
        AndroidJavaObject _class = new AndroidJavaObject(ApplicationData.packageName + ".control.ControlManager");
        _class.CallStatic<bool>("showTenSecondsDialog", maxS, swS, type);
#endif
    }

    public static void OnShowInteractiveAD(int index)
    {
        Dictionary<string, string> textFields = new Dictionary<string, string>();
        textFields.Add("uid", Singleton<ApplicationData>.Instance.UID);

        APIRequest.Create("").Send(HTTPMethods.Get, "abc/hudong", textFields, (APIRequest apiRequest, bool isSuccess, string responseText) =>
        {
            if (isSuccess)
            {
                JSONNode jsonRoot = JSON.Parse(responseText);
                JSONNode jsonData = jsonRoot["data"];
                string imgurl= (string)jsonData[index]["url"];
                string jumpUrl = (string)jsonData[index]["title"];
#if UNITY_ANDROID
                AndroidJavaObject _class = new AndroidJavaObject(ApplicationData.packageName + ".control.ControlManager");
                _class.CallStatic<bool>("showInteractiveAD", imgurl, jumpUrl);
#endif
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }
}
