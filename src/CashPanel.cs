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
    private float time = 3.1f;
    private bool isSix = false;

    private void Awake()
    {
        countText = transform.Find("count").GetComponent<Text>();
        nextText = transform.Find("next").GetComponent<Text>();
        doubleBtn = transform.Find("get").GetComponent<Button>();
        nextBtn = transform.Find("next").GetComponent<Button>();
        doubleText = transform.Find("get/Text").GetComponent<Text>();
        titleImage = transform.Find("title").GetComponent<Image>();

        nextBtn.onClick.AddListener(OnClickNext);
    }

    private void Update()
    {
        if (time > 0)
        {
            time -= Time.deltaTime;
            nextText.text = ((int)time).ToString();
            nextBtn.enabled = false;
        }
        else
        {
            nextText.text = "点击关闭";
            nextBtn.enabled = true;
        }
    }

    private void OnEnable()
    {
        time = 3.1f;
        NativeHelper.OnShowBanner(true);
        if (mainPanel.Instance.rewardPanelType == 1)
        {
            titleImage.sprite = titleSprite[0];
            countText.text = "+" + mainPanel.Instance.awardCount + "元";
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
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
        {
            Dictionary<string, string> para2 = new Dictionary<string, string>();
            para2.Add("uid", Singleton<ApplicationData>.Instance.UID);
            para2.Add("type", "3");
            para2.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            para2.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            int rand9 = UnityEngine.Random.Range(10, 100);
            para2.Add("code", UnityEngine.Random.Range(100000, 1000000).ToString() + UtilTools.EncryptString("sb3" + rand9 + Singleton<ApplicationData>.Instance.UID) + rand9);
            APIRequest.Create("").Send(HTTPMethods.Get, "video/in", para2, (apiRequest, isSuccess, responseText) =>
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
                    MonoSingleton<ImageDialog>.Instance.Show(isSix ? "已获得2～5倍的奖励" : "已获得6倍的奖励");
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });
        };
    }

    private void OnClickDayDouble()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowRewardVideo();
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
        {
            Dictionary<string, string> para2 = new Dictionary<string, string>();
            para2.Add("uid", Singleton<ApplicationData>.Instance.UID);
            para2.Add("type", "4");
            para2.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            para2.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            int rand9 = UnityEngine.Random.Range(10, 100);
            para2.Add("code", UnityEngine.Random.Range(100000, 1000000).ToString() + UtilTools.EncryptString("sb4" + rand9 + Singleton<ApplicationData>.Instance.UID) + rand9);
            APIRequest.Create("").Send(HTTPMethods.Get, "video/in", para2, (apiRequest, isSuccess, responseText) =>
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

    private void OnClickFuliDouble()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowRewardVideo();
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
        {
            Dictionary<string, string> para2 = new Dictionary<string, string>();
            para2.Add("uid", Singleton<ApplicationData>.Instance.UID);
            para2.Add("type", "5");
            para2.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            para2.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            int rand9 = UnityEngine.Random.Range(10, 100);
            para2.Add("code", UnityEngine.Random.Range(100000, 1000000).ToString() + UtilTools.EncryptString("sb5" + rand9 + Singleton<ApplicationData>.Instance.UID) + rand9);
            APIRequest.Create("").Send(HTTPMethods.Get, "video/in", para2, (apiRequest, isSuccess, responseText) =>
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
