/*
 * Drives the reward popup. OnEnable reads mainPanel.Instance.rewardPanelType and awardCount to
 * choose the title sprite, the amount text and which doubling handler the get button calls. Update
 * runs a countdown that keeps the next button disabled until it expires. Each doubling handler
 * starts a reward video and stores a callback in onVideoCloseAction. When the video closes, that
 * callback reports the view to video/in, hides the panel and asks a server endpoint to double the
 * reward. OnClickNext closes the panel and, if mainPanel is active, advances the level and
 * requests the next song.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BestHTTP;
using System;

public class CashPanel : MonoBehaviour
{
    public Sprite[] titleSprite;

    private Text countText;
    private Text nextText;
    private Button doubleBtn;
    private Button nextBtn;
    private Text doubleText;
    private Image titleImage;
    /// <summary>
    /// Seconds left before next can be pressed; OnEnable resets it. The extra 0.1 makes the first
    /// displayed value 3: after a 0.02 s frame, time is 3.08 and truncates to 3, while a start of
    /// 3.0 would show 2 at once.
    /// </summary>
    private float time = 3.1f;
    /// <summary>
    /// OnEnable chooses the offer text from this flag and then flips it, so openings alternate
    /// between the 2–5x and 6x offers, starting with 2–5x. While a panel is open, true therefore
    /// means the 2–5x offer is showing, which is why the result dialogs map true to the 2–5x
    /// message.
    /// </summary>
    private bool isSix = false;

    private void Awake()
    {
        countText = transform.Find("count").GetComponent<Text>();
        nextText = transform.Find("next").GetComponent<Text>();
        doubleBtn = transform.Find("get").GetComponent<Button>();
        // nextText and nextBtn come from the same child named next, so the countdown is drawn on
        // the button's own label.
        nextBtn = transform.Find("next").GetComponent<Button>();
        doubleText = transform.Find("get/Text").GetComponent<Text>();
        titleImage = transform.Find("title").GetComponent<Image>();

        // Only next is wired once here; OnEnable rebinds the get button on every opening.
        nextBtn.onClick.AddListener(OnClickNext);
    }

    private void Update()
    {
        if (time > 0)
        {
            time -= Time.deltaTime;
            // The cast truncates toward zero, so 2.7 s left displays as 2.
            nextText.text = ((int)time).ToString();
            nextBtn.enabled = false;
        }
        else
        {
            nextText.text = "点击关闭";
            // Once time reaches 0 or below, it stops decreasing and this branch runs on every
            // frame until the next OnEnable resets it.
            nextBtn.enabled = true;
        }
    }

    private void OnEnable()
    {
        time = 3.1f;
        NativeHelper.OnShowBanner(true);
        // Types 1 and 3 add one unit suffix and types 2 and 4 another. Type 1 doubles through
        // OnClickFuliDouble, types 2 and 4 through OnClickDayDouble, and type 3 through
        // OnClickDouble. Any other type leaves the sprite, text and listener from the previous
        // opening.
        if (mainPanel.Instance.rewardPanelType == 1)
        {
            titleImage.sprite = titleSprite[0];
            countText.text = "+" + mainPanel.Instance.awardCount + "元";
            // Clearing the listeners first ensures that only one doubling handler fires per click,
            // even after many openings.
            doubleBtn.onClick.RemoveAllListeners();
            doubleBtn.onClick.AddListener(OnClickFuliDouble);
        }
        else if (mainPanel.Instance.rewardPanelType == 2)
        {
            titleImage.sprite = titleSprite[1];
            countText.text = "+" + mainPanel.Instance.awardCount + "金币";
            doubleBtn.onClick.RemoveAllListeners();
            doubleBtn.onClick.AddListener(OnClickDayDouble);
        }
        else if (mainPanel.Instance.rewardPanelType == 3)
        {
            titleImage.sprite = titleSprite[2];
            countText.text = "+" + mainPanel.Instance.awardCount + "元";
            doubleBtn.onClick.RemoveAllListeners();
            doubleBtn.onClick.AddListener(OnClickDouble);
        }
        else if (mainPanel.Instance.rewardPanelType == 4)
        {
            titleImage.sprite = titleSprite[3];
            countText.text = "+" + mainPanel.Instance.awardCount + "金币";
            doubleBtn.onClick.RemoveAllListeners();
            doubleBtn.onClick.AddListener(OnClickDayDouble);
        }
        if (isSix)
        {
            doubleText.text = "看视频翻6倍奖励";
            // The third child of the get button is shown only while the 6x offer is showing.
            doubleBtn.transform.GetChild(2).gameObject.SetActive(true);
            isSix = false;
        }
        else
        {
            doubleText.text = "看视频奖励翻2～5倍";
            doubleBtn.transform.GetChild(2).gameObject.SetActive(false);
            isSix = true;
        }
    }

    private void OnClickNext()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowBanner(false);
        gameObject.SetActive(false);
        // This panel is hidden first. A close counts as finishing a level only when the sibling
        // mainPanel is active.
        if (transform.parent.Find("mainPanel").gameObject.activeInHierarchy)
        {
            mainPanel.Instance.PlayCoinAni();
            Singleton<ApplicationData>.Instance.CURRENT_LEVEL++;
            mainPanel.Instance.GetSong("1");
        }
    }

    private void OnClickDouble()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowRewardVideo();
        // Assigning replaces any earlier callback, so if several videos are started before one
        // closes, only the last handler's callback runs.
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
        {
            Dictionary<string, string> videoDic = new Dictionary<string, string>();
            videoDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
            videoDic.Add("type", "3");
            videoDic.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            videoDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            int rand = UnityEngine.Random.Range(10, 100);
            // The code is a six-digit random number (100000–999999), then the EncryptString result
            // for the type tag, rand and UID, then rand itself. Because rand is 10–99, its two
            // digits always end the string; for example, rand 42 ends the code with "42".
            videoDic.Add("code", UnityEngine.Random.Range(100000, 1000000).ToString() + UtilTools.EncryptString("sb3" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
            // The video/in result is only logged on failure and does not gate anything that
            // follows.
            APIRequest.Create("").Send(HTTPMethods.Get, "video/in", videoDic, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });

            // The panel closes, the level advances and the next song is requested right away,
            // without waiting for the gecai/double reply.
            NativeHelper.OnShowBanner(false);
            gameObject.SetActive(false);
            mainPanel.Instance.PlayCoinAni();
            Singleton<ApplicationData>.Instance.CURRENT_LEVEL++;
            mainPanel.Instance.GetSong("1");
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("uid", Singleton<ApplicationData>.Instance.UID.ToString());
            para.Add("double_id", mainPanel.Instance.doubleid);
            APIRequest.Create("").Send(HTTPMethods.Get, "gecai/double", para, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    // isSix was already flipped by OnEnable, so the dialog names the multiplier
                    // that was offered on this opening.
                    MonoSingleton<ImageDialog>.Instance.Show(isSix ? "已获得2～5倍的奖励" : "已获得6倍的奖励");
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });
        };
    }

    /// <summary>
    /// Follows the same flow as OnClickDouble but uses type 4 and tsk/double_hour. It does not play
    /// the coin animation or advance the level.
    /// </summary>
    private void OnClickDayDouble()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowRewardVideo();
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
        {
            Dictionary<string, string> videoDic = new Dictionary<string, string>();
            videoDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
            videoDic.Add("type", "4");
            videoDic.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            videoDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            int rand = UnityEngine.Random.Range(10, 100);
            videoDic.Add("code", UnityEngine.Random.Range(100000, 1000000).ToString() + UtilTools.EncryptString("sb4" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
            APIRequest.Create("").Send(HTTPMethods.Get, "video/in", videoDic, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });

            NativeHelper.OnShowBanner(false);
            gameObject.SetActive(false);
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("uid", Singleton<ApplicationData>.Instance.UID.ToString());
            para.Add("double_id", mainPanel.Instance.doubleid);
            APIRequest.Create("").Send(HTTPMethods.Get, "tsk/double_hour", para, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    // On success a refresh event is broadcast through EventManager before the
                    // dialog is shown.
                    MonoSingleton<EventManager>.Instance.Send("refresh");
                    MonoSingleton<ImageDialog>.Instance.Show(isSix ? "已获得2～5倍的奖励" : "已获得6倍的奖励");
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }

            });
        };
    }

    /// <summary>
    /// Follows the same flow as OnClickDayDouble but uses type 5 and the tsk/double_fuli endpoint.
    /// </summary>
    private void OnClickFuliDouble()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowRewardVideo();
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
        {
            Dictionary<string, string> videoDic = new Dictionary<string, string>();
            videoDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
            videoDic.Add("type", "5");
            videoDic.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            videoDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            int rand = UnityEngine.Random.Range(10, 100);
            videoDic.Add("code", UnityEngine.Random.Range(100000, 1000000).ToString() + UtilTools.EncryptString("sb5" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
            APIRequest.Create("").Send(HTTPMethods.Get, "video/in", videoDic, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });

            NativeHelper.OnShowBanner(false);
            gameObject.SetActive(false);
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("uid", Singleton<ApplicationData>.Instance.UID.ToString());
            para.Add("double_id", mainPanel.Instance.doubleid);
            APIRequest.Create("").Send(HTTPMethods.Get, "tsk/double_fuli", para, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    MonoSingleton<EventManager>.Instance.Send("refresh");
                    MonoSingleton<ImageDialog>.Instance.Show(isSix ? "已获得2～5倍的奖励" : "已获得6倍的奖励");
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }

            });
        };
    }




}
