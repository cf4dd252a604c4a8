/*
 * Runs a panel that, each time it is shown, counts down about three seconds before its close
 * control becomes clickable, and calls NativeHelper.OnShowBanner(true). The open control plays a
 * reward video. When the native video-close callback fires, it reports the watch, requests a draw
 * with the stored award count, and then switches to the cash panel. The close control either plays
 * a full-screen video first or goes straight on to hide the panel, advance the current level and
 * ask mainPanel for a song. Both paths put their follow-up work in the shared onVideoCloseAction
 * slot, so whichever handler was assigned last is the one that runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class rightPanel1 : MonoBehaviour
{
    //倒计时
    private float time = 3.1f;
    //关闭文本
    private Text closeText;
    //开启按钮
    private Button openBtn;
    //关闭按钮
    private Button closeBtn;
    void Awake()
    {
        // This text and closeBtn both come from the child "next", so the countdown is drawn on the
        // close control itself.
        closeText = transform.Find("next").GetComponent<Text>();
        openBtn = transform.Find("open").GetComponent<Button>();
        closeBtn = transform.Find("next").GetComponent<Button>();
        // Listeners are added once here, while OnEnable resets only the timer, so showing the
        // panel again does not stack handlers.
        closeBtn.onClick.AddListener(OnClickClose);
        openBtn.onClick.AddListener(InitApi);
    }

    void Update()
    {
        // While time is positive, the close button is disabled every frame. Once time reaches zero
        // it stays enabled until the next OnEnable.
        if (time > 0)
        {
            time -= Time.deltaTime;
            // The int cast truncates toward zero, so a remaining 0.5 seconds shows "0" for a
            // moment before the "点击关闭" text replaces it.
            closeText.text = ((int)time).ToString();
            closeBtn.enabled = false;
        }
        else
        {
            closeText.text = "点击关闭";
            closeBtn.enabled = true;
        }
    }

    private void OnEnable()
    {
        time = 3.1f;
        NativeHelper.OnShowBanner(true);
    }

    /// <summary>
    /// 初始化请求
    /// </summary>
    private void InitApi()
    {
        // OnClickOpen only starts the video and stores a callback, and this request is sent right
        // away. The draw made when the video closes reads whatever awardCount this response has
        // stored by then.
        OnClickOpen();
        //24.4.怪才闯关通关第一关
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "gecai/succ", dic, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
        {
            if (isSuccess)
            {
                SimpleJSON.JSONNode root = SimpleJSON.JSON.Parse(responseText);
                SimpleJSON.JSONNode data = root["data"];
                // SimpleJSON converts the nodes implicitly to the field types of mainPanel.
                mainPanel.Instance.awardCount = data["red"];
                mainPanel.Instance.doubleid = data["double_id"];
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }
    private void OnClickClose()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        // Decides whether hiding the panel and advancing the level wait for a full-screen video to
        // close or happen at once.
        if (mainPanel.Instance.isShowFullVideo)
        {
            NativeHelper.OnShowFullScreenVideo();
            // Assigning this slot replaces any handler stored earlier, such as the one set by
            // OnClickOpen.
            MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
                APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "gecai/succ", dic, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
                {
                    if (isSuccess)
                    {
                        SimpleJSON.JSONNode root = SimpleJSON.JSON.Parse(responseText);
                        SimpleJSON.JSONNode data = root["data"];

                    }
                    else
                    {
                        Debug.LogError("APIRquest Error");
                    }
                });
                NativeHelper.OnShowBanner(false);
                gameObject.SetActive(false);
                // The level increments before GetSong is called, so the song request sees the new
                // level.
                Singleton<ApplicationData>.Instance.CURRENT_LEVEL++;
                mainPanel.Instance.GetSong("1");
            };
        }
        else
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "gecai/succ", dic, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
            {
                if (isSuccess)
                {
                    SimpleJSON.JSONNode root = SimpleJSON.JSON.Parse(responseText);
                    SimpleJSON.JSONNode data = root["data"];
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });
            NativeHelper.OnShowBanner(false);
            gameObject.SetActive(false);
            Singleton<ApplicationData>.Instance.CURRENT_LEVEL++;
            mainPanel.Instance.GetSong("1");
        }
    }

    private void OnClickOpen()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowRewardVideo();
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
        {
            Dictionary<string, string> videoDic = new Dictionary<string, string>();
            videoDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
            videoDic.Add("type", "6");
            videoDic.Add("online_time", Singleton<ApplicationData>.Instance.Time + "");
            videoDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL + "");
            // rand is two digits, from 10 to 99.
            int rand = UnityEngine.Random.Range(10, 100);
            // The code joins a six-digit random number (100000–999999), the EncryptString result
            // over the salt, rand and UID, and rand again at the end.
            videoDic.Add("code", UnityEngine.Random.Range(100000, 1000000) + UtilTools.EncryptString("SIGN_SALT" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", videoDic, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
            {
                if (isSuccess)
                {

                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
            dic.Add("red", mainPanel.Instance.awardCount + "");
            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "gecai/draw", dic, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
            {
                if (isSuccess)
                {
                    //开启成功
                    mainPanel.Instance.rewardPanelType = 3;
                    // Only a successful draw moves on to the sibling getCashPanel. On failure this
                    // panel stays open and the error is only logged.
                    transform.parent.Find("getCashPanel").gameObject.SetActive(true);
                    NativeHelper.OnShowBanner(false);
                    gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });
        };
    }
}
