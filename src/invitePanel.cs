/*
 * Invite and earnings panel. Every time it is enabled, it fetches share/info and fills in the
 * invited count, the pending, withdrawable and two tier amounts. It also caches the withdrawable
 * money in count for the withdraw check. Rules, withdrawal records and the team list are child
 * panels toggled by their open and back buttons. The team list has three tabs (types 1 to 3)
 * fetched from share/share_list; lasttype and requesttype stop a repeated tab click from
 * refetching and discard stale answers. Invite requests share data from tuixy/url and hands it to
 * the native WeChat share. Withdraw requests share/fetch and then calls Init again to refresh the
 * amounts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class invitePanel : MonoBehaviour
{
    private Button _closeBtn;
    private Button _recordBtn;
    private Button _inviteBtn;
    private Button _tixianBtn;
    private Button _ruleBtn;

    private Button _team_closeBtn;
    private Button _rule_closeBtn;
    private Button _record_closeBtn;

    private Button _teamBtn;
    private Button _readyactiveBtn;

    private Text _noActiveCount;
    private Text _realCount;
    private Text _tdCount;
    private Text _tsCount;
    private Text _personCount;

    private GameObject _ruleObj;
    private GameObject _teamObj;
    private GameObject _recordObj;
    private GameObject _teamItem;
    private GameObject _recordItem;
    private GameObject _textTipObj;

    private Transform contentTrans;
    private Transform teamContentTrans;
    private Transform _lineObj;
    private Transform _textContent;

    /// <summary>
    /// The three team tab buttons for types 1, 2 and 3, in that order. OnClickTeam indexes this
    /// array with type - 1 to place the underline.
    /// </summary>
    public Button[] btnList;
    public Sprite[] tipsSprite;

    /// <summary>
    /// Withdrawable money from the last share/info reply, read by OnClickTixian. It stays 0 until
    /// the first successful reply arrives.
    /// </summary>
    float count;

    /// <summary>
    /// The type of the tab whose list is currently filled. It is set only after a successful reply,
    /// so it is null until then.
    /// </summary>
    private string lasttype;
    /// <summary>The tab whose list was asked for last.</summary>
    private string requesttype;

    // Start is called before the first frame update
    void Start()
    {
        // Every lookup uses a fixed hierarchy path. If any of these children is renamed or moved,
        // Find returns null and the chained GetComponent throws.
        _closeBtn = transform.Find("Scroll View/Viewport/Content/Scroll View/close").GetComponent<Button>();
        _recordBtn = transform.Find("Scroll View/Viewport/Content/main/record").GetComponent<Button>();
        _inviteBtn = transform.Find("Scroll View/Viewport/Content/main/invite").GetComponent<Button>();
        _tixianBtn = transform.Find("Scroll View/Viewport/Content/main/tixian").GetComponent<Button>();
        _ruleBtn = transform.Find("Scroll View/Viewport/Content/middle/rule").GetComponent<Button>();

        _team_closeBtn = transform.Find("team/Scroll View/Viewport/Content/Image/back").GetComponent<Button>();
        _record_closeBtn = transform.Find("record/Image/back").GetComponent<Button>();
        _rule_closeBtn = transform.Find("rule/Scroll View/Viewport/Content/Image (2)/back").GetComponent<Button>();

        _teamBtn = transform.Find("Scroll View/Viewport/Content/main/invitecount").GetComponent<Button>();
        _readyactiveBtn = transform.Find("Scroll View/Viewport/Content/main/readactive").GetComponent<Button>();
        

        _realCount = transform.Find("Scroll View/Viewport/Content/main/count").GetComponent<Text>();
        _noActiveCount = transform.Find("Scroll View/Viewport/Content/main/readactive/count").GetComponent<Text>();

        _tdCount = transform.Find("Scroll View/Viewport/Content/middle/tudi").GetComponent<Text>();
        _tsCount = transform.Find("Scroll View/Viewport/Content/middle/tusun").GetComponent<Text>();
        // This reads a Text from the same invitecount object whose Button is _teamBtn, so that
        // object must carry both components.
        _personCount = transform.Find("Scroll View/Viewport/Content/main/invitecount").GetComponent<Text>();

        _ruleObj = transform.Find("rule").gameObject;
        _teamObj = transform.Find("team").gameObject;
        _recordObj = transform.Find("record").gameObject;

        contentTrans = transform.Find("record/Scroll View/Viewport/Content");
        teamContentTrans = transform.Find("team/Scroll View/Viewport/Content/Image (1)/Scroll View/Viewport/Content");
        _lineObj = transform.Find("team/Scroll View/Viewport/Content/Image (1)/Image (1)/line");
        _textContent = transform.Find("Scroll View/Viewport/Content/Scroll View/Viewport/Content");

        // The prefabs are loaded once here and instantiated as rows for the record and team lists.
        _teamItem = Resources.Load<GameObject>("Prefabs/Items/teamItem");
        _recordItem = Resources.Load<GameObject>("Prefabs/Items/recordItem");
        _textTipObj = Resources.Load<GameObject>("Prefabs/Items/textObj");

        _closeBtn.onClick.AddListener(OnClickClose);
        _recordBtn.onClick.AddListener(OnClickRecord);
        _inviteBtn.onClick.AddListener(OnClickInvite);
        _tixianBtn.onClick.AddListener(OnClickTixian);
        _ruleBtn.onClick.AddListener(OnClickRule);

        _team_closeBtn.onClick.AddListener(OnClickTeamClose);
        _teamBtn.onClick.AddListener(() => {
            OnClickTeam("0");
        });
        _rule_closeBtn.onClick.AddListener(OnClickCloseRule);
        _record_closeBtn.onClick.AddListener(OnClickCloseRecord);

        // The tab buttons pass types 1, 2 and 3 by array position, matching the btnList index used
        // for the underline.
        btnList[0].onClick.AddListener(() => {
            OnClickTeam("1");
        });

        btnList[1].onClick.AddListener(() => {
            OnClickTeam("2");
        });

        btnList[2].onClick.AddListener(() => {
            OnClickTeam("3");
        });

        // Moves the tip strip to local x = -4450 over 60 s at constant speed, looping forever.
        // With DOTween's default restart loop, it jumps back to its starting x each cycle.
        _textContent.DOLocalMoveX(-4450, 60).SetLoops(-1).SetEase(Ease.Linear);
    }

    /// <summary>
    /// OnEnable runs on every activation, so the amounts are refetched each time the panel is
    /// reopened. The reply is handled asynchronously and writes into Text fields that Start
    /// assigns.
    /// </summary>
    private void OnEnable()
    {
        Init();
    }

    private void Init()
    {


        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", ApplicationData.Instance.UID);
        APIRequest.Create("")
             .Send(BestHTTP.HTTPMethods.Get, "share/info", dic, (apiRequest, isSuccess, responseText) => {
                 if (isSuccess)
                 {
                     var jsonNode = SimpleJSON.JSON.Parse(responseText);
                     var data = jsonNode["data"];

                     // The amounts are shown as the strings from the JSON, followed by a 元 suffix
                     // whose size is reduced with rich-text size tags.
                     _personCount.text = "已邀请的人数：" + (string)data["count"] + "人";
                     _noActiveCount.text = (string)data["ready_activate_money"] + "<size=12>元</size>";
                     _realCount.text = (string)data["money"] + "<size=30>元</size>";
                     _tdCount.text = (string)data["td_money"] + "<size=24>元</size>";
                     _tsCount.text = (string)data["ts_money"] + "<size=24>元</size>";
                     // This relies on SimpleJSON's implicit conversion from JSONNode to float. It
                     // is the only amount kept as a number, and only for the withdraw threshold.
                     count = data["money"];

                     // A pending amount above zero shows the activate button, which opens tab 3.
                     // Init runs on every enable and after each withdrawal, so the listeners are
                     // cleared first to keep handlers from piling up.
                     if (data["ready_activate_money"].AsFloat > 0)
                     {
                         _readyactiveBtn.gameObject.SetActive(true);
                         _readyactiveBtn.onClick.RemoveAllListeners();
                         _readyactiveBtn.onClick.AddListener(() => {
                             OnClickTeam("3");
                         });
                     }
                     else
                     {
                         _readyactiveBtn.gameObject.SetActive(false);
                     }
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
        gameObject.SetActive(false);
        // Closing the panel resumes audio by playing the song at the head of mainPanel's
        // songQueue.
        MonoSingleton<AudioManager>.Instance.PlayMp3(mainPanel.Instance.songQueue.Peek());
    }

    private void OnClickRecord()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");


        // Clears the old record rows before refetching. Destroy is deferred to the end of the
        // frame, so childCount stays fixed during this loop and every child is visited.
        for (int i = 0; i < contentTrans.childCount; i++)
        {
            Destroy(contentTrans.GetChild(i).gameObject);
        }

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", ApplicationData.Instance.UID);
        dic.Add("type", "2");
        APIRequest.Create("")
             .Send(BestHTTP.HTTPMethods.Get, "tuixy/order", dic, (apiRequest, isSuccess, responseText) => {
                 if (isSuccess)
                 {
                     var jsonNode = SimpleJSON.JSON.Parse(responseText);
                     var data = jsonNode["data"];
                     // The record panel opens only after a successful reply, so a failed request
                     // leaves it closed.
                     _recordObj.SetActive(true);
                     for (int i = 0; i < data.Count; i++)
                     {
                         GameObject temp = Instantiate(_recordItem, contentTrans);
                         Text time = temp.transform.GetChild(1).GetComponent<Text>();
                         Text numberText = temp.transform.GetChild(2).GetComponent<Text>();
                         Text stateText = temp.transform.GetChild(3).GetComponent<Text>();

                         time.text = (string)data[i]["created_at"];
                         numberText.text = (string)data[i]["tx_price"];
                         // State 1 shows under review, 2 shows paid, and 3 and 4 both show not
                         // approved. Any other value leaves the prefab's default text in the state
                         // field.
                         switch (data[i]["state"].AsInt)
                         {
                             case 1:
                                 stateText.text = "<color=#FFFF4CFF>审核中</color>";
                                 break;
                             case 2:
                                 stateText.text = "<color=#6EFFA7FF>已打款</color>";
                                 break;
                             case 3:
                                 stateText.text = "<color=#FF4E51FF>审核未通过</color>";
                                 break;
                             case 4:
                                 stateText.text = "<color=#FF4E51FF>审核未通过</color>";
                                 break;
                         }
                     }
                 }
                 else
                 {
                     Debug.LogError("APIRquest Error");
                 }
             });
    }

    private void OnClickCloseRecord()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        _recordObj.SetActive(false);
    }

    private void OnClickRule()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        _ruleObj.SetActive(true);
    }

    private void OnClickCloseRule()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        _ruleObj.SetActive(false);
    }

    private void OnClickInvite()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", ApplicationData.Instance.UID);
        dic.Add("from", "0");
        dic.Add("qd", "1");
        APIRequest.Create("")
             .Send(BestHTTP.HTTPMethods.Get, "tuixy/url", dic, (apiRequest, isSuccess, responseText) => {
                 if (isSuccess)
                 {
                     var jsonNode = SimpleJSON.JSON.Parse(responseText);
                     var data = jsonNode["data"];
                     // Passes the URL, title, description and image from the reply straight to the
                     // native WeChat share.
                     NativeHelper.OnWechatShare((string)data["url"], (string)data["share_title"], (string)data["share_desc"], (string)data["share_img"]);
                 }
                 else
                 {
                     Debug.LogError("APIRquest Error");
                 }
             });
    }

    private void OnClickTixian()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");

        // Withdrawal is refused while count is 0.3 or less. For example, 0.3 shows the
        // minimum-amount hint and sends nothing, while 0.31 goes on to the request.
        if (count <= 0.3f)
        {
            MonoSingleton<DialogPanel>.Instance.showDialog("满0.3元可提现，秒到账");
            return;
        }

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", ApplicationData.Instance.UID);
        APIRequest.Create("")
             .Send(BestHTTP.HTTPMethods.Get, "share/fetch", dic, (apiRequest, isSuccess, responseText) => {
                 // The body is parsed before the success check so that, on failure, its code field
                 // can still be shown in the dialog.
                 var jsonNode = SimpleJSON.JSON.Parse(responseText);
                 if (isSuccess)
                 {
                     MonoSingleton<DialogPanel>.Instance.showDialog((string)jsonNode["message"]);
                     // Calling Init refetches share/info, so the shown amounts and count reflect
                     // the withdrawal.
                     Init();
                 }
                 else
                 {
                     MonoSingleton<DialogPanel>.Instance.showDialog((string)jsonNode["code"]);
                     Debug.LogError("APIRquest Error");
                 }
             });
    }

    /// <summary>
    /// 团队
    /// </summary>
    private void OnClickTeam(string type = "1")
    {
        // The team panel is shown even when the click is then ignored as a repeat of the current
        // tab.
        _teamObj.SetActive(true);

        // lasttype is set only inside a successful response. A failed request can therefore be
        // retried, and two quick clicks before a reply both fetch; only the later answer fills
        // the list.
        if (type == lasttype)
        {
            return;
        }

        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");

        // The main-screen count button passes "0". That value is compared with lasttype before it
        // is mapped here to tab 1, so opening from there always refetches, even when tab 1 is
        // already filled.
        if (type == "0")
        {
            type = "1";
        }

        // Old rows are cleared before the request. Because Destroy is deferred, the loop still
        // sees every child.
        for (int i = 0; i < teamContentTrans.childCount; i++)
        {
            Destroy(teamContentTrans.GetChild(i).gameObject);
        }

        // Slides the underline to the chosen tab button's x over 0.2 s. At this point type must be
        // "1" to "3", or int.Parse or the array index fails.
        _lineObj.DOLocalMoveX(btnList[int.Parse(type) - 1].transform.localPosition.x, 0.2f);

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", ApplicationData.Instance.UID);
        dic.Add("type", type);
        // This is recorded before sending so the reply handler can check that it still belongs to
        // the newest request.
        requesttype = type;
        APIRequest.Create("")
             .Send(BestHTTP.HTTPMethods.Get, "share/share_list", dic, (apiRequest, isSuccess, responseText) => {
                 // The answer for a tab left before it came is dropped.
                 if (type != requesttype)
                 {
                     return;
                 }
                 if (isSuccess)
                 {
                     var jsonNode = SimpleJSON.JSON.Parse(responseText);
                     var data = jsonNode["data"];
                     // An empty list gets only a single text row saying there is no more data.
                     if (data.Count == 0)
                     {
                         GameObject no_more = Instantiate<GameObject>(_textTipObj, teamContentTrans);
                         no_more.GetComponent<Text>().text = "没有更多数据";
                     }
                     else
                     {
                         for (int i = 0; i < data.Count; i++)
                         {
                             GameObject temp = Instantiate(_teamItem, teamContentTrans);
                             Image icon = temp.transform.GetChild(0).GetChild(0).GetComponent<Image>();
                             Text name = temp.transform.GetChild(0).GetChild(1).GetComponent<Text>();
                             Text timeText = temp.transform.GetChild(0).GetChild(2).GetComponent<Text>();
                             Text descText = temp.transform.GetChild(1).GetComponent<Text>();

                             // The avatar URL and nickname come from the nested user_info object
                             // of each entry.
                             Singleton<ImageLoader>.Instance.LoadImage((string)data[i]["user_info"]["avatar"], icon);
                             name.text = (string)data[i]["user_info"]["nickname"];
                             timeText.text = (string)data[i]["created_at"];


                             // Tab 3 rows show the videos needed to activate money against the
                             // videos already watched. The other tabs show videos watched,
                             // contributing ads and money contributed.
                             if (type == "3")
                             {
                                 descText.text = "看" + (string)data[i]["kill_video"] + "个视频为你激活金额,<color=#FF830CFF>已看" + (string)data[i]["already_video"] + "个</color>";
                             }
                             else
                             {
                                 descText.text = "共看" + (string)data[i]["already_video"] + "个视频,有贡献的广告数" + (string)data[i]["one_video"] + "个,<color=#FF830CFF>已贡献" + (string)data[i]["one_money"] + "元</color>";
                             }

                             // The third child of each row is turned on and wired to the invite
                             // flow. Clearing the listeners first ensures only OnClickInvite runs.
                             temp.transform.GetChild(2).gameObject.SetActive(true);
                             temp.transform.GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
                             temp.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(OnClickInvite);
                         }

                         // A footer tip is appended after the rows, but only when the list is not
                         // empty.
                         GameObject tip = Instantiate<GameObject>(_textTipObj,teamContentTrans);
                         tip.GetComponent<Text>().text = "已激活的余额可提现（如未激活请先激活）";
                     }
                     lasttype = type;
                 }
                 else
                 {
                     Debug.LogError("APIRquest Error");
                 }
             });
    }

    private void OnClickTeamClose()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        // Closing keeps lasttype. If the pending-activation button is later clicked while tab 3 is
        // the last filled tab, the panel reopens with the rows already there and no new request is
        // made.
        _teamObj.SetActive(false);
    }

}
