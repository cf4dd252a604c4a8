/*
 * Runs a reward screen that, each time it is enabled, restarts a short countdown, switches the
 * double offer between its two texts, and fetches this round's reward. InitApi stores the reward
 * in redCount and double_id, which the two buttons later send back. The next button stays disabled
 * until the countdown ends, and the double button waits for a reward video. Both paths hide the
 * panel, raise CURRENT_LEVEL, ask mainPanel for the next song and report to the server.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class rightPanel : MonoBehaviour
{


    Text cashText;
    Text coinText;


    Text countText;
    Text nextText;
    Button doubleBtn;
    Button nextBtn;

    Text doubleText;

    /// <summary>
    /// Reward amount from gecai/succ, sent back as "red" by OnClickNext.
    /// </summary>
    float redCount;

    string double_id;

    /// <summary>
    /// Countdown in seconds; it starts at 3.1 so the first frame shows 3 and not 2.
    /// </summary>
    float time = 3.1f;

    /// <summary>
    /// Switched on every enable, so the two offers take turns. After OnEnable it holds the opposite
    /// of the offer being shown.
    /// </summary>
    bool isSix;


    void Awake()
    {
        cashText = transform.Find("cash/count").GetComponent<Text>();
        coinText = transform.Find("coin/count").GetComponent<Text>();
        countText = transform.Find("count").GetComponent<Text>();
        nextText = transform.Find("next").GetComponent<Text>();
        doubleBtn = transform.Find("get").GetComponent<Button>();
        nextBtn = transform.Find("next").GetComponent<Button>();
        doubleText = transform.Find("get/Text").GetComponent<Text>();
        nextBtn.onClick.AddListener(OnClickNext);
        doubleBtn.onClick.AddListener(OnClickDouble);
    }

    /// <summary>
    /// While time is above zero, the shown digit is time truncated, so it runs 3, 2, 1, 0, and the
    /// next button is disabled. After that the button is enabled and its text changes.
    /// </summary>
    void Update()
    {
        if (time > 0)
        {
            time -= Time.deltaTime;
            nextText.text = ((int)time).ToString();
            nextBtn.enabled = false;

        }
        else
        {
            nextText.text = "领取奖励，并开始下一首";
            nextBtn.enabled = true;
        }
    }

    void OnEnable()
    {
        time = 3.1f;
        if (isSix)
        {
            MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("six");
            doubleText.text = "看视频翻6倍奖励";
            // Child 2 of the double button is shown only with the six-times offer.
            doubleBtn.transform.GetChild(2).gameObject.SetActive(true);
            isSix = false;
        }
        else
        {
            MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("five");
            doubleText.text = "看视频奖励翻2～5倍";
            doubleBtn.transform.GetChild(2).gameObject.SetActive(false);
            isSix = true;
        }

        InitApi();
        // The banner shown here is hidden again by whichever button path closes the panel.
        NativeHelper.OnShowBanner(true);
    }

    void InitApi()
    {
        // This round's values come with the answer; a failed one leaves none from the last round.
        redCount = 0;
        double_id = "";
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "gecai/succ", dic, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    var json = JSON.Parse(responseText);
                    JSONNode data = json["data"];
                    cashText.text = (string)data["cash"] + "元";
                    coinText.text = (string)data["gold"];
                    countText.text = "+" + (string)data["red"] + "元";
                    redCount = (float)data["red"];
                    double_id = (string)data["double_id"];

                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            }
        );
    }

    void OnClickNext()
    {

        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        // With isShowFullVideo set, the same steps wait for the full-screen video's callback;
        // otherwise they run at once.
        if (mainPanel.Instance.isShowFullVideo)
        {
            NativeHelper.OnShowFullScreenVideo();
            MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
            {
                NativeHelper.OnShowBanner(false);
                gameObject.SetActive(false);
                mainPanel.Instance.PlayCoinAni();
                Singleton<ApplicationData>.Instance.CURRENT_LEVEL++;
                mainPanel.Instance.GetSong("1");
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
                // Sends whatever redCount holds now, which is 0 if this round's gecai/succ has not
                // answered yet.
                dic.Add("red", redCount.ToString());
                APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "gecai/draw", dic, (apiRequest, isSuccess, responseText) =>
                    {
                        if (isSuccess)
                        {
                        }
                        else
                        {
                            Debug.LogError("APIRquest Error");
                        }
                    });
            };
        }
        else
        {
            NativeHelper.OnShowBanner(false);
            gameObject.SetActive(false);
            mainPanel.Instance.PlayCoinAni();
            Singleton<ApplicationData>.Instance.CURRENT_LEVEL++;
            mainPanel.Instance.GetSong("1");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
            dic.Add("red", redCount.ToString());
            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "gecai/draw", dic, (apiRequest, isSuccess, responseText) =>
                {
                    if (isSuccess)
                    {

                    }
                    else
                    {
                        Debug.LogError("APIRquest Error");
                    }
                });
        }


    }

    /// <summary>
    /// Plays a reward video. Once it closes, it moves to the next song like OnClickNext, reports
    /// the video with type 21 and asks gecai/double to apply the multiplier to this round's
    /// double_id.
    /// </summary>
    void OnClickDouble()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowRewardVideo();
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
        {
            NativeHelper.OnShowBanner(false);
            gameObject.SetActive(false);
            mainPanel.Instance.PlayCoinAni();

            // The level goes up before the video report, so kill_pass carries the new level.
            Singleton<ApplicationData>.Instance.CURRENT_LEVEL++;
            mainPanel.Instance.GetSong("1");

            Dictionary<string, string> videoDic = new Dictionary<string, string>();
            videoDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
            videoDic.Add("type", "21");
            videoDic.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            videoDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            var rand = UnityEngine.Random.Range(10, 100);
            // Same layout as elsewhere: a six-digit random number, the EncryptString result, then
            // the two-digit rand.
            videoDic.Add("code", UnityEngine.Random.Range(100000, 1000000) + UtilTools.EncryptString("sb21" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", videoDic, (apiRequest, isSuccess, responseText) =>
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
            dic.Add("double_id", double_id);
            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "gecai/double", dic, (apiRequest, isSuccess, responseText) =>
                {
                    if (isSuccess)
                    {
                        // isSix was already switched in OnEnable. If this round offered six times,
                        // isSix is now false and the message says 6; if it offered 2 to 5, isSix
                        // is true and the message says 2 to 5.
                        MonoSingleton<ImageDialog>.Instance.Show("已获得" + (isSix ? "2～5" : "6") + "倍的奖励");
                    }
                    else
                    {
                        Debug.LogError("APIRquest Error");
                    }
                });
        };
    }
}
