using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Receives string results from native platform code and turns them into game actions: each public
/// callback invokes one of the Action hooks that other code assigns, shows a DialogPanel message,
/// or sends a GET request through APIRequest. A WeChat code flows from getWeChatCodeCallBack into
/// onWxCode, which exchanges it at login/to and replaces the shared ApplicationData UID. Device
/// info and the city string are sent together with the current UID.
/// </summary>
public class NativeHelperCallBack : MonoSingleton<NativeHelperCallBack>
{
    public Action onVideoCloseAction;
    public Action onWechatShareAction;

    public Action onWechatLoginAction;

    public Action onTenSecondsAction;

    /// <summary>
    /// Only the exact string "success" fires onVideoCloseAction; any other value, including the
    /// empty default, is shown to the player as dialog text.
    /// </summary>
    public void showVideoCallBack(string data = "")
    {
        if (data == "success")
        {
            onVideoCloseAction?.Invoke();
        }
        else
        {
            MonoSingleton<DialogPanel>.Instance.showDialog(data);
        }
    }

    public void getWeChatCodeCallBack(string code)
    {
        // Only the empty string counts as failure; a null code is still passed on to onWxCode.
        if (code != "")
        {
            onWxCode(code);
        }
        else
        {
            MonoSingleton<DialogPanel>.Instance.showDialog("微信授权失败");
        }
    }

    public void getDeviceInfoCallBack(string code)
    {
        if (code != "")
        {
            // Expects a JSON object with the keys imei, mac, oaid and andriodId, spelled as here;
            // the server parameter is named andriodid in lower case.
            var parm = JSON.Parse(code);
            string imei = parm["imei"];
            string mac = parm["mac"];
            string oaid = parm["oaid"];
            string andriodid =parm["andriodId"];

            Debug.LogError(imei + "***" + mac + "***" + oaid + "***"+andriodid+ "***");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("uid", Singleton<ApplicationData>.Instance.UID);
            dic.Add("imei", imei);
            dic.Add("oaid", oaid);
            dic.Add("mac", mac);
            dic.Add("andriodid",andriodid);
            // The response body is never read; only a failed request is logged.
            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "monitor/Activate", dic,
                (apiRequest, isSuccess, responseText) =>
                {
                    if (isSuccess == false)
                    {
                        Debug.LogError("APIRquest Error");
                        return;
                    }
                });
        }
        else
        {
            MonoSingleton<DialogPanel>.Instance.showDialog("微信授权失败");
        }
    }

    public void shareToChatCallBack(string data = "")
    {
        onWechatShareAction?.Invoke();
    }

    public void reportAddressCallBack(string data = "")
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", Singleton<ApplicationData>.Instance.UID);
        dic.Add("city", data);
        
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "abc/is_p", dic,
            (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                  
                    JSONNode jsonNode = JSON.Parse(responseText);
                    JSONNode data = jsonNode["data"];
                    // The server's data.is_open flag becomes 1 or 0 in ShowManyRedBag; when the
                    // request fails, the previous value stays.
                    Singleton<ApplicationData>.Instance.ShowManyRedBag = data["is_open"].AsBool? 1 : 0;
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                    return;
                }
            });
    }

    public void overTenSecondsDialog(string data="")
    {
        Debug.Log(data+"================");
        // onTenSecondsAction fires only for "success"; any other value is just logged.
        if (data == "success")
        {
            onTenSecondsAction?.Invoke();
        }
    }

    public void onWxCode(string code)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("code", code);
        dic.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "login/to", dic,
            (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    JSONNode jsonNode = JSON.Parse(responseText);
                    JSONNode data = jsonNode["data"];
                    // A non-zero uid in the response means success: it replaces the stored UID as
                    // a string, then the login hook runs, a dialog shows, and a "refresh" event is
                    // sent so listeners can reload with the new UID.
                    if (data["uid"] != 0)
                    {
                        int uid = data["uid"];
                        Singleton<ApplicationData>.Instance.UID = uid.ToString();
                        onWechatLoginAction?.Invoke();
                        MonoSingleton<DialogPanel>.Instance.showDialog("登陆成功！");
                        MonoSingleton<EventManager>.Instance.Send("refresh");
                    }
                    else
                    {
                        MonoSingleton<DialogPanel>.Instance.showDialog("登陆失败！");
                    }
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                    return;
                }
            });
    }
}
