/*
 * Login screen that, depending on ApplicationData.Instance.Check, either hides or shows the WeChat
 * login button, then wires up its buttons. The play button switches straight to the sibling
 * mainPanel. The WeChat button first asks the server for a uid and stores it. It then starts the
 * native WeChat login and registers a callback on NativeHelperCallBack. That callback marks the
 * user as logged in and switches to mainPanel when the native side invokes it. The two extra
 * buttons play a click and open the terms and privacy pages in the browser.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class LoginPanel : MonoBehaviour
{
    private Button wxLoginBtn;
    private Button playBtn;
    public Button btn1;
    public Button btn2;

    // Start is called before the first frame update
    void Start()
    {
        wxLoginBtn = transform.Find("wxLogin").GetComponent<Button>();
        playBtn = transform.Find("Login").GetComponent<Button>();


        // When Check equals 1, the WeChat button is hidden and the play button sits at y = -400.
        // Any other value shows both buttons, with the play button at y = -294.
        if (ApplicationData.Instance.Check == 1)
        {
            wxLoginBtn.gameObject.SetActive(false);
            playBtn.transform.localPosition = new Vector3(0,-400,0);
        }
        else
        {
            wxLoginBtn.gameObject.SetActive(true);
            playBtn.transform.localPosition = new Vector3(0, -294, 0);
        }

        wxLoginBtn.onClick.AddListener(OnClickWxLoginBtn);
        playBtn.onClick.AddListener(OnClickPlayBtn);

        btn1.onClick.AddListener(() => {
            MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
            Application.OpenURL("http://game-api.example/xiaoxiaole_az/web/fuwutiaokuan?app=%E6%88%91%E6%9D%A5%E7%8C%9C%E6%AD%8C%E5%90%8D");
        });

        btn2.onClick.AddListener(() => {
            MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
            Application.OpenURL("http://game-api.example/xiaoxiaole_az/web/app_privacy_policy?app=%E6%88%91%E6%9D%A5%E7%8C%9C%E6%AD%8C%E5%90%8D&gs=");
        });
    }

    /// <summary>
    /// 微信登陆
    /// </summary>
    private void OnClickWxLoginBtn()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", ApplicationData.Instance.UID);
        APIRequest.Create("")
             .Send(BestHTTP.HTTPMethods.Get, "login/uid", dic, (apiRequest, isSuccess, responseText) => {
                 if (isSuccess)
                 {
                     var jsonNode = SimpleJSON.JSON.Parse(responseText);
                     var data = jsonNode["data"];
                     ApplicationData.Instance.UID = (string)data["uid"];
                     NativeHelper.OnWeChatLogin();
                     
                     // Assigning this callback is what later leaves the login panel. Until
                     // NativeHelperCallBack invokes it, this panel stays active even though the
                     // uid has already been stored.
                     MonoSingleton<NativeHelperCallBack>.Instance.onWechatLoginAction = () =>
                     {
                         ApplicationData.Instance.isLogin = (int)IsLogin.YES;

                         this.transform.gameObject.SetActive(false);
                         this.transform.parent.Find("mainPanel").gameObject.SetActive(true);
                     };
                 }
                 else
                 {
                     // On a failed uid request, the error is only logged and no native login
                     // starts.
                     Debug.LogError("APIRquest Error");
                 }
             });

    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    private void OnClickPlayBtn()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        this.transform.gameObject.SetActive(false);
        this.transform.parent.Find("mainPanel").gameObject.SetActive(true);
    }
}
