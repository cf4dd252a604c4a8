/*
 * Runs a multi-stage cash-boost panel whose current stage is the shared integer
 * ApplicationData.tenBagStates (values 1 to 7). Awake caches child objects by fixed hierarchy
 * paths and wires the static buttons. OnEnable and almost every action end in Init, which requests
 * "ten/init", lets server flags overwrite the stage, then picks the visible sub-panel and rebinds
 * the main button for that stage. The main button's actions (reward video then "ten/double", share
 * via "tuixy/url", claim via "ten/draw") set a stage and call Init again, so the next response can
 * still replace that stage. Update runs the open-button countdown and the shared expiry countdown,
 * forcing stage 1 once on expiry.
 */
using BestHTTP;
using DG.Tweening;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>10元助力</summary>
public class TenBagPanel : MonoBehaviour
{
    /// <summary>
    /// The first back press shows the exit prompt and later presses close the panel; nothing here
    /// sets it back to true, so the prompt appears once per component lifetime.
    /// </summary>
    private bool isFirst = true;

    /// <summary>
    /// Seconds left on the open-button countdown; when Update drives it to zero while the stage is
    /// still 1, the panel advances to stage 2 by itself.
    /// </summary>
    private float openTime = 5;

    private Image userImage;
    private Text timeText;
    private Text countText;
    private Text endTimeText;
    private Text exitText;
    private Text exitTipsText;
    private Text avatarTipsText;
    private Text jinchaText;
    private Text btnText;
    private Text curtext;
    private Text topText;
    private Button openBtn;
    private Button backBtn;
    private Button ruleBtn;
    private Button avatarBtn;
    private Button ruleCloseBtn;
    private Button inviteBtn;
    private Button avatarCloseBtn;
    private Button exitShareBtn;
    private Button avatarShareBtn;
    private Button exitBackBtn;

    private Slider slider;
    private Slider exitSlider;
    private Slider avatarSlider;

    private GameObject openObj;
    private GameObject mainObj;
    private GameObject ruleObj;
    private GameObject inviteObj;
    private GameObject exitObj;
    private GameObject avaObj;
    private GameObject tenyuanzhuliItem;
    private GameObject textObj;

    private Transform contentTrans;
    private Transform jinchaTrans;
    private Transform yaoqingTrans;
    private Transform yaoqingTrans1;
    /// <summary>
    /// Latch so the expiry reset in Update runs only once; nothing here clears it, so a later
    /// refresh of tenBagTime does not re-arm it.
    /// </summary>
    private bool istimeOut=false;

    /// <summary>
    /// Record id from "ten/init", sent as "id" to "ten/double" and as "from" to "tuixy/url"; it
    /// stays 0 until the first successful init.
    /// </summary>
    private int id;
    /// <summary>是否已领取（1是 0否）</summary>
    private int type;

    /// <summary>
    /// Every reference comes from a fixed child path; if a node is renamed, Find returns null and
    /// the GetComponent call throws NullReferenceException, aborting the rest of Awake.
    /// </summary>
    private void Awake()
    {
        userImage = transform.Find("inviteObj/Image/avatar").GetComponent<Image>();
        timeText = transform.Find("openObj/Image/open/Text").GetComponent<Text>();
        countText = transform.Find("openObj/Image/Text").GetComponent<Text>();
        endTimeText = transform.Find("mainObj/Viewport/Content/main/time").GetComponent<Text>();
        exitText = transform.Find("exitObj/Image/Text").GetComponent<Text>();
        topText = transform.Find("mainObj/Viewport/Content/main/Image/Text").GetComponent<Text>();
        exitTipsText = transform.Find("exitObj/Image/Slider/Image/Text").GetComponent<Text>();
        avatarTipsText = transform.Find("inviteObj/Image/Slider/Image/Text").GetComponent<Text>();
        jinchaText = transform.Find("mainObj/Viewport/Content/main/jincha/count").GetComponent<Text>();
        btnText = transform.Find("mainObj/Viewport/Content/main/Button/Text").GetComponent<Text>();
        curtext = transform.Find("mainObj/Viewport/Content/main/count").GetComponent<Text>();

        openBtn = transform.Find("openObj/Image/open").GetComponent<Button>();
        backBtn = transform.Find("mainObj/Viewport/Content/main/back").GetComponent<Button>();
        ruleBtn = transform.Find("mainObj/Viewport/Content/main/rule").GetComponent<Button>();
        avatarBtn = transform.Find("mainObj/Viewport/Content/main/avatar").GetComponent<Button>();
        ruleCloseBtn = transform.Find("ruleObj/Image/Button").GetComponent<Button>();
        inviteBtn = transform.Find("mainObj/Viewport/Content/main/Button").GetComponent<Button>();
        avatarCloseBtn = transform.Find("inviteObj/Image/close").GetComponent<Button>();
        exitShareBtn = transform.Find("exitObj/Image/Button").GetComponent<Button>();
        avatarShareBtn = transform.Find("inviteObj/Image/Button").GetComponent<Button>();
        exitBackBtn = transform.Find("exitObj/Image/exit").GetComponent<Button>();


        slider = transform.Find("mainObj/Viewport/Content/main/Slider").GetComponent<Slider>();
        exitSlider = transform.Find("exitObj/Image/Slider").GetComponent<Slider>();
        avatarSlider = transform.Find("inviteObj/Image/Slider").GetComponent<Slider>();

        openObj = transform.Find("openObj").gameObject;
        mainObj = transform.Find("mainObj").gameObject;
        ruleObj = transform.Find("ruleObj").gameObject;
        inviteObj = transform.Find("inviteObj").gameObject;
        exitObj = transform.Find("exitObj").gameObject;
        avaObj = transform.Find("mainObj/Viewport/Content/main/avatar").gameObject;
        // Row template loaded from Resources and instantiated once per helper entry in Init.
        tenyuanzhuliItem = Resources.Load<GameObject>("Prefabs/Items/tenyuanzhuliItem");
        
        textObj = transform.Find("mainObj/Viewport/Content/middle/Text").gameObject;
        contentTrans = transform.Find("mainObj/Viewport/Content/middle/Scroll View/Viewport/Content");
        jinchaTrans = transform.Find("mainObj/Viewport/Content/main/jincha");
        yaoqingTrans = transform.Find("inviteObj/Image/Scroll View/Viewport/Content");
        yaoqingTrans1 = transform.Find("inviteObj/Image/Scroll View1/Viewport/Content");



        // Skips the rest of the countdown by setting stage 2 before Init, though the init response
        // can still replace that stage.
        openBtn.onClick.AddListener(() =>
        {
            MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
            Singleton<ApplicationData>.Instance.tenBagStates = 2;
            Init();
        });

        ruleBtn.onClick.AddListener(OnClickRule);
        ruleCloseBtn.onClick.AddListener(OnClickCloseRule);

        backBtn.onClick.AddListener(OnClickBack);
        avatarBtn.onClick.AddListener(OnClickAvatar);
        avatarCloseBtn.onClick.AddListener(OnClickCloseAvatar);

        avatarShareBtn.onClick.AddListener(() => {
            OnClickShare();
        });

        // Hides the prompt first, then shares with an empty type, so the share callback changes no
        // stage and does not call Init.
        exitShareBtn.onClick.AddListener(() => {
            exitObj.SetActive(false);
            OnClickShare();
        });
        exitBackBtn.onClick.AddListener(() => {
            MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
            exitObj.SetActive(false);
        });
    }
    /// <summary>
    /// Runs two independent timers each frame: the local open countdown and the shared expiry time
    /// in ApplicationData.
    /// </summary>
    private void Update()
    {
        if (openTime > 0)
        {
            openTime -= Time.deltaTime;
            // The cast truncates, so the first frame after start (about 4.98 left) already shows
            // 4.
            timeText.text = "领取到账(" + (int)openTime + ")";
        }
        else
        {
            // Setting the stage to 2 before Init keeps this branch from firing again on later
            // frames.
            if (Singleton<ApplicationData>.Instance.tenBagStates == 1)
            {
                Singleton<ApplicationData>.Instance.tenBagStates = 2;
                Init();
            }
        }
        if (Singleton<ApplicationData>.Instance.tenBagTime > 0)
        {
            // The expiry only counts down while the reward is unclaimed (is_draw 0); after
            // claiming, the displayed time freezes.
            if (type == 0)
            {
                Singleton<ApplicationData>.Instance.tenBagTime -= Time.deltaTime;
            }
            // Truncated to whole seconds before formatting, e.g. 3725.4 becomes 3725 and shows
            // "01:02:05".
            endTimeText.text = FormatTime((int)Singleton<ApplicationData>.Instance.tenBagTime) + "后到期";
        }
        else
        {
            // On expiry, restart the open countdown and return to stage 1 exactly once.
            if (!istimeOut)
            {
                openTime = 5;
                Singleton<ApplicationData>.Instance.tenBagStates = 1;
                Init();
                istimeOut = true;
            }
        }
    }
    /// <summary>
    /// Zero-duration tweens put the shortfall hint back at y -120 and full opacity immediately, so
    /// its float-and-fade in stages 3 and 4 replays from the same start each time the panel is
    /// shown.
    /// </summary>
    private void OnEnable()
    {
        jinchaTrans.gameObject.SetActive(false);
        jinchaTrans.DOLocalMoveY(-120, 0);
        jinchaTrans.GetComponent<Image>().DOFade(1, 0);
        jinchaTrans.GetChild(0).GetComponent<Text>().DOFade(1, 0);
        jinchaTrans.GetChild(1).GetComponent<Text>().DOFade(1, 0);
        Init();
    }

    private void Init()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("uid", Singleton<ApplicationData>.Instance.UID);
        // Asks the server for the panel's current data; the whole UI is rebuilt inside the
        // response callback, not when this call returns.
        APIRequest.Create("").
            Send(HTTPMethods.Get, "ten/init", data, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    JSONNode jso = JSON.Parse(responseText)["data"];
                    // SimpleJSON converts the nodes to int implicitly, so both fields refresh on
                    // every successful init.
                    id = jso["id"];
                    type = jso["is_draw"];
                    Singleton<ImageLoader>.Instance.LoadImage(jso["wx_user"]["avatar"], userImage);
                    print(Singleton<ApplicationData>.Instance.tenBagStates + "*****");

                    #region tenBagStates
                    // Stage precedence: is_double sets 2 or 6 first, then is_new forces 1, then
                    // is_draw 1 forces 5, and the later rule wins; e.g. is_new true with is_draw 1
                    // ends in stage 5.
                    if (jso["is_double"].AsInt == 0)
                    {
                        Singleton<ApplicationData>.Instance.tenBagStates = 2;
                    }
                    else if (jso["is_double"].AsInt == 1)
                    {
                        Singleton<ApplicationData>.Instance.tenBagStates = 6;
                    }
                    else if (jso["is_double"].AsInt == 2)
                    {
                        if (Singleton<ApplicationData>.Instance.tenBagStates == 3)
                        {
                            Singleton<ApplicationData>.Instance.tenBagStates = 3;
                        }
              
                    }
                    if (jso["is_new"].AsBool)
                    {
                        openTime = 5;
                        Singleton<ApplicationData>.Instance.tenBagStates = 1;
                    }
                    #endregion
                    //type是否领取0未领取1已领取
                    if (type == 1)
                    {
                        Singleton<ApplicationData>.Instance.tenBagStates = 5;
                    }
                    print(Singleton<ApplicationData>.Instance.tenBagStates);
                    // Each case shows or hides sub-panels and rebinds the main button; any stage
                    // outside 1 to 7 leaves the panels untouched but the texts below still update.
                    switch (Singleton<ApplicationData>.Instance.tenBagStates)
                    {
                        case 1:
                            // Stage 1 shows only the open overlay with its countdown.
                            avaObj.SetActive(false);
                            openObj.SetActive(true);
                            mainObj.SetActive(false);
                           
                            break;
                        case 2:
                            openObj.SetActive(false);
                            mainObj.SetActive(true);
                            btnText.text = "点击翻倍";
                            // Init runs many times, so old handlers are removed before adding one;
                            // without this, handlers would pile up and one click would run several
                            // actions.
                            inviteBtn.onClick.RemoveAllListeners();
                            inviteBtn.onClick.AddListener(() =>
                            {
                                OnClickDouble(1);
                            });
                            break;
                        case 3:
                            openObj.SetActive(false);
                            mainObj.SetActive(true);
                            avaObj.SetActive(true);
                            jinchaTrans.gameObject.SetActive(true);
                            // After a 3 s delay the hint block moves to y -50 and fades out over 2
                            // s; OnEnable restores the start values.
                            jinchaTrans.DOLocalMoveY(-50, 2).SetDelay(3);
                            jinchaTrans.GetComponent<Image>().DOFade(0, 2).SetDelay(3);
                            jinchaTrans.GetChild(0).GetComponent<Text>().DOFade(0, 2).SetDelay(3);
                            jinchaTrans.GetChild(1).GetComponent<Text>().DOFade(0, 2).SetDelay(3);
                            btnText.text = "喊人帮忙";
                            inviteBtn.onClick.RemoveAllListeners();
                            inviteBtn.onClick.AddListener(() =>
                            {
                                // Share type "1": after a successful share a dialog shows and the
                                // stage becomes 4.
                                OnClickShare("1");
                            });
                            break;
                        case 4:
                            openObj.SetActive(false);
                            mainObj.SetActive(true);
                            avaObj.SetActive(true);
                            jinchaTrans.gameObject.SetActive(true);
                            jinchaTrans.DOLocalMoveY(-50, 2).SetDelay(3);
                            jinchaTrans.GetComponent<Image>().DOFade(0, 2).SetDelay(3);
                            jinchaTrans.GetChild(0).GetComponent<Text>().DOFade(0, 2).SetDelay(3);
                            jinchaTrans.GetChild(1).GetComponent<Text>().DOFade(0, 2).SetDelay(3);
                            btnText.text = "分享给好友";
                            inviteBtn.onClick.RemoveAllListeners();
                            inviteBtn.onClick.AddListener(() =>
                            {
                                // Share type "2" also leads to stage 4 after sharing, so this
                                // button keeps offering another share.
                                OnClickShare("2");
                            });
                            break;
                        case 5:
                            openObj.SetActive(false);
                            mainObj.SetActive(true);
                            avaObj.SetActive(false);
                            btnText.text = "立即领取";
                            inviteBtn.onClick.RemoveAllListeners();
                            inviteBtn.onClick.AddListener(() =>
                            {
                                // Stage 5 is reached only through is_draw 1 and offers the claim
                                // via "ten/draw".
                                OnClickGet();
                            });
                            break;
                        case 6:
                            openObj.SetActive(false);
                            mainObj.SetActive(true);
                            btnText.text = "再次翻倍";
                            inviteBtn.onClick.RemoveAllListeners();
                            inviteBtn.onClick.AddListener(() =>
                            {
                                // Double levels chain after success: level 1 leads to stage 6,
                                // level 2 to stage 7, and level 3 to stage 3.
                                OnClickDouble(2);
                            });
                            break;
                        case 7:
                            openObj.SetActive(false);
                            mainObj.SetActive(true);
                            btnText.text = "再翻一次";
                            inviteBtn.onClick.RemoveAllListeners();
                            inviteBtn.onClick.AddListener(() =>
                            {
                                OnClickDouble(3);
                            });
                            break;
                        default:
                            break;
                    }

                    // money and jincha_money are concatenated as the server sends them, with no
                    // local formatting.
                    countText.text = "¥" + jso["money"];
                    curtext.text = jso["money"] + "<size=30>元</size>";
                    // Progress is money relative to 10, e.g. 3.5 gives a slider value of 0.35.
                    slider.value = (float)jso["money"] / 10;
                    exitSlider.value = (float)jso["money"] / 10;
                    avatarSlider.value = (float)jso["money"] / 10;
                    jinchaText.text = jso["jincha_money"] + "元";
                    exitTipsText.text = "仅差" + jso["jincha_money"] + "元";
                    avatarTipsText.text = "仅差" + jso["jincha_money"] + "元";
                    exitText.text = "已获得" + jso["money"] + "元，即将提现";
                    // The server's end_time replaces the shared countdown on every init;
                    // FormatTime treats it as seconds, and Update then decrements it locally.
                    Singleton<ApplicationData>.Instance.tenBagTime = jso["end_time"];

                   

                    topText.text = "今天已送出¥" + jso["loop_jia_shu_ju"] + "元";
                    // An empty helper list shows the placeholder text and leaves any existing rows
                    // in place.
                    if (jso["share_user"].Count == 0)
                    {
                        textObj.SetActive(true);
                    }
                    else
                    {
                        textObj.SetActive(false);
                        // Destroy is deferred to the end of the frame, so childCount stays fixed
                        // and the index loop reaches every old row.
                        for (int i = 0; i < contentTrans.childCount; i++)
                        {
                            Destroy(contentTrans.GetChild(i).gameObject);
                        }
                        for (int i = 0; i < jso["share_user"].Count; i++)
                        {
                            GameObject go = Instantiate(tenyuanzhuliItem, contentTrans);
                            // Even-index rows turn white and odd rows keep the prefab colour,
                            // giving alternating stripes.
                            if (i%2==0)
                            {
                                go.GetComponent<Image>().color = Color.white;
                            }
                            // The row prefab must have avatar, nickname, amount and time as
                            // children 0 to 3 in that order.
                            Singleton<ImageLoader>.Instance.LoadImage(jso["share_user"][i]["avatar"], go.transform.GetChild(0).GetComponent<Image>());
                            go.transform.GetChild(1).GetComponent<Text>().text = jso["share_user"][i]["nickname"];
                            go.transform.GetChild(2).GetComponent<Text>().text = "帮你获得了" + jso["share_user"][i]["money"] + "元";
                            go.transform.GetChild(3).GetComponent<Text>().text = jso["share_user"][i]["time"];
                        }
                    }

                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });
    }
    /// <summary>
    /// Shows a reward video; its close callback runs the doubling for this level, and the
    /// assignment replaces any earlier close handler.
    /// </summary>
    private void OnClickDouble(int type)
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowRewardVideo();
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () => {
            OnCloseCall(type);
        };
    }

    /// <summary>
    /// Sends two requests without waiting for either: a "video/in" report whose result is only
    /// logged on failure, and "ten/double", whose success alone moves the stage.
    /// </summary>
    private void OnCloseCall(int type)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("uid", Singleton<ApplicationData>.Instance.UID);
        data.Add("type", "7");
        data.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
        data.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
        // Range with int bounds excludes the upper limit, so rand is 10 to 99 and always two
        // digits.
        int rand = UnityEngine.Random.Range(10, 100);
        // The code is a six-digit random prefix (100000 to 999999), then EncryptString of "sb7"
        // plus rand plus UID, then the same two-digit rand appended.
        data.Add("code", UnityEngine.Random.Range(100000, 1000000) + UtilTools.EncryptString("sb7" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
        APIRequest.Create("").
            Send(HTTPMethods.Get, "video/in", data, (apiRequest, isSuccess, responseText) =>
            {
                if (!isSuccess)
                {
                    Debug.LogError("APIRquest Error");
                }
            });
        Dictionary<string, string> doubleData = new Dictionary<string, string>();
        doubleData.Add("uid", Singleton<ApplicationData>.Instance.UID);
        doubleData.Add("id", id.ToString());
        APIRequest.Create("").
            Send(HTTPMethods.Get, "ten/double", doubleData, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    // The parameter hides the field of the same name; levels 1, 2 and 3 map to
                    // stages 6, 7 and 3, and any other value changes nothing and skips Init.
                    if (type == 1)
                    {
                        Singleton<ApplicationData>.Instance.tenBagStates = 6;
                        Init();
                    }
                    else if(type == 2)
                    {
                        Singleton<ApplicationData>.Instance.tenBagStates = 7;
                        Init();
                    }
                    else if (type == 3)
                    {
                        Singleton<ApplicationData>.Instance.tenBagStates = 3;
                        Init();
                    }
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });
    }

    private void OnClickRule()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        ruleObj.SetActive(true);
    }
    private void OnClickCloseRule()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        ruleObj.SetActive(false);
    }
    /// <summary>
    /// A single panel-level toggle decides between showing the exit prompt and closing.
    /// </summary>
    private void OnClickBack()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        if (isFirst)
        {
            isFirst =false;
            exitObj.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Requests share data tied to this record (from = id, qd = 7), opens the native share, and on
    /// share completion moves to stage 4 only for type "1" or "2"; the default empty type gives no
    /// stage change.
    /// </summary>
    private void OnClickShare(string type = "")
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("uid", Singleton<ApplicationData>.Instance.UID);
        data.Add("from", id.ToString());
        data.Add("qd", "7");
        APIRequest.Create("").
            Send(HTTPMethods.Get, "tuixy/url", data, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    JSONNode jso = JSON.Parse(responseText)["data"];
                    NativeHelper.OnWechatShare(jso["url"], jso["share_title"], jso["share_desc"], jso["share_img"]);
                    // Assigned after the share call and replaces any earlier share handler, so
                    // only the latest share's type is acted on.
                    MonoSingleton<NativeHelperCallBack>.Instance.onWechatShareAction = () =>
                    {
                        if (type == "1")
                        {
                            MonoSingleton<DialogPanel>.Instance.showDialog("邀请越多，成功率越高");
                            Singleton<ApplicationData>.Instance.tenBagStates = 4;
                            Init();
                        }else if (type == "2")
                        {
                            MonoSingleton<DialogPanel>.Instance.showDialog("再分享一次，预计提现速度提升79%");
                            Singleton<ApplicationData>.Instance.tenBagStates = 4;
                            Init();
                        }
                    };
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });
    }

    /// <summary>
    /// Claims the reward, shows the server's message, then resets to stage 1 and re-inits whatever
    /// the message says, since only transport success is checked.
    /// </summary>
    private void OnClickGet()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").
            Send(HTTPMethods.Get, "ten/draw", data, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    JSONNode jso = JSON.Parse(responseText);
                    JSONNode arrayStr = jso["data"];
                    MonoSingleton<DialogPanel>.Instance.showDialog(jso["message"]);
                    Singleton<ApplicationData>.Instance.tenBagStates = 1;
                    Init();
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });
    }
    /// <summary>
    /// Kills running tweens before restarting, so reopening does not stack scrolls; both lists snap
    /// to 0 and scroll to 744 over 20 s linearly, restarting endlessly.
    /// </summary>
    private void OnClickAvatar()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        inviteObj.SetActive(true);
        yaoqingTrans.DOKill();
        yaoqingTrans1.DOKill();
        yaoqingTrans.DOLocalMoveY(0,0);
        yaoqingTrans.DOLocalMoveY(744, 20).SetLoops(-1).SetEase(Ease.Linear);
        yaoqingTrans1.DOLocalMoveY(0, 0);
        yaoqingTrans1.DOLocalMoveY(744, 20).SetLoops(-1).SetEase(Ease.Linear);
    }
    private void OnClickCloseAvatar()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        inviteObj.SetActive(false);
    }
    /// <summary>
    /// Splits seconds into zero-padded hours, minutes and seconds without capping hours, e.g. 90061
    /// gives "25:01:01".
    /// </summary>
    private string FormatTime(int totalSeconds)
    {
        int hour = totalSeconds / 3600;
        string HH = hour < 10 ? "0" + hour : hour.ToString();
        int minute = (totalSeconds - hour * 3600) / 60;
        string mm = minute < 10 ? "0" + minute : minute.ToString();
        int second = totalSeconds - hour * 3600 - minute * 60;
        string ss = second < 10 ? "0" + second : second.ToString();
        return string.Format("{0}:{1}:{2}", HH, mm, ss);
    }
}
