/*
 * Drives a two-tab task screen: a welfare tab and a daily tab with a timed sign-in row. Both tabs
 * are filled from the same tsk/info endpoint, with is_fu set to 1 or 0. Start caches child objects
 * by path and wires the tab toggles and two buttons. OnEnable fetches both tabs each time the
 * panel becomes active, and Update counts the sign-in timer down and refetches the daily tab when
 * it runs out. Each fetch clears the generated rows, rebuilds them from the response and binds
 * their buttons to claim handlers, which refetch the tab after a successful claim. Rows and cards
 * are found by fixed child indices, so the prefab and scene hierarchy must keep that order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System;

public class TaskPanel : MonoBehaviour {
    /// <summary>
    /// Indexed by sign slot status: entry 0 for status 0, entry 1 for status 3, entry 2 for
    /// statuses 1 and 2, so at least three colors must be assigned.
    /// </summary>
    public Color[] signStatusColor;
    /// <summary>
    /// Entry 0 is used for a claimable button, entry 1 for the disabled sign-in button and entry 2
    /// for a go-to-task button, so at least three sprites are needed.
    /// </summary>
    public Sprite[] signBtnSprite;
    private Text cashText;
    private Text coinText;
    private Button daybagBtn;
    private Button tenBtn;

    private Transform fuliTrans;
    private Transform everyDaytrans;
    private Transform toggleTrans;

    private Transform fuliContent;
    private Transform everyDayContent;
    /// <summary>
    /// Row prefabs loaded from Resources in Start; dayItem is also used for welfare rows when Check
    /// is 1.
    /// </summary>
    private GameObject dayItem, fuliItem;
    /// <summary>
    /// First child of everyDayContent; it is kept when the daily rows are cleared, and its child 2
    /// is the sign-in button while its child 3 holds the five sign slots.
    /// </summary>
    private GameObject signItemObj;

    /// <summary>
    /// Seconds left on the sign-in countdown. It starts at 7200 until a daily response overwrites
    /// it, and it is decremented every frame even while the daily tab is hidden.
    /// </summary>
    private float time = 7200;
    /// <summary>
    /// Allows only one refetch per countdown: Update clears it when it fires InitDayApi, and only a
    /// response with a positive sign_next_time sets it again.
    /// </summary>
    private bool istimeout = true;

    // Use this for initialization
    void Start() {
        // Every lookup below uses a fixed path under this panel; Find returns null for a missing
        // path, so the GetComponent calls would throw and the rest of Start would not run.
        cashText = transform.Find("cash/count").GetComponent<Text>();
        coinText = transform.Find("coin/count").GetComponent<Text>();
        daybagBtn = transform.Find("daybag").GetComponent<Button>();
        tenBtn = transform.Find("ten").GetComponent<Button>();

        fuliTrans = transform.Find("Image/fuli");
        everyDaytrans = transform.Find("Image/everyday");
        toggleTrans = transform.Find("Image");


        fuliContent = transform.Find("Image/fuli/Viewport/Content");
        everyDayContent = transform.Find("Image/everyday/Viewport/Content");
        signItemObj = transform.Find("Image/everyday/Viewport/Content/signItem").gameObject;



        dayItem = Resources.Load<GameObject>("Item/dayItem");
        fuliItem = Resources.Load<GameObject>("Item/fuliItem");

        // The first two children of "Image" must carry a Toggle. tog is declared inside the loop
        // body, so each listener captures its own toggle rather than the last one.
        for (int i = 0; i < 2; i++) {
            Toggle tog = toggleTrans.GetChild(i).GetComponent<Toggle>();
            tog.onValueChanged.AddListener((bool isOn) => OnValueChange(tog, isOn));
        }

        daybagBtn.onClick.AddListener(OnClickEveryDayBag);
        tenBtn.onClick.AddListener(OnClickTen);

        // When Check is 1 the red-bag buttons, the cash counter and the two fixed welfare cards
        // are hidden, and the coin counter is moved to x = 120 to fill the gap; otherwise they are
        // shown and the counter sits at x = 336.
        if (Singleton<ApplicationData>.Instance.Check == 1) {
            daybagBtn.gameObject.SetActive(false);
            tenBtn.gameObject.SetActive(false);
            cashText.transform.parent.gameObject.SetActive(false);

            // Children 0 and 1 of fuliContent are the fixed cards that InitFuliApi fills in;
            // InitFuliApi still writes to them while they are hidden.
            fuliContent.GetChild(0).gameObject.SetActive(false);
            fuliContent.GetChild(1).gameObject.SetActive(false);

            coinText.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(120, -87);
            
        }
        else {
            daybagBtn.gameObject.SetActive(true);
            tenBtn.gameObject.SetActive(true);
            cashText.transform.parent.gameObject.SetActive(true);
            fuliContent.GetChild(0).gameObject.SetActive(true);
            fuliContent.GetChild(1).gameObject.SetActive(true);
            coinText.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(336, -87);
        }


        // Paired with the UnRegister in OnDestroy so the event manager does not keep calling into
        // a destroyed panel.
        MonoSingleton<EventManager>.Instance.Register("refresh", OnRefreshUserInfo);

    }

    private void Update() {
        // time is a float, so the countdown keeps sub-second precision, and only the displayed
        // value is truncated.
        time -= Time.deltaTime;

        // Both the label update and the expiry check run only while the daily tab is shown. A
        // timer that expires while the welfare tab is open triggers its refetch when the user
        // switches back.
        if (everyDaytrans.gameObject.activeInHierarchy) {
            if (time > 0) {
                // Example: time 3725.8 is cast to 3725 and shown as "01:02:05" on the sign-in
                // button text.
                signItemObj.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = FormatTime((int)time);
            }
            else {
                // The clamp keeps time at 0 until a response resets it. If a response sets time to
                // -1 while istimeout is still true from its start value, this branch makes one
                // more InitDayApi call and then stays idle, because a -1 response leaves istimeout
                // false.
                time = 0;
                if (istimeout) {
                    istimeout = false;
                    InitDayApi();

                }


            }
        }
    }

    private void OnEnable() {
        // Runs each time the panel is activated, so both tabs are refetched on every show, not
        // only on the first.
        InitApi();
    }

    private void OnDestroy() {
        MonoSingleton<EventManager>.Instance.UnRegister("refresh", OnRefreshUserInfo);
    }


    private void OnRefreshUserInfo(params object[] para) {
        // Handler for the "refresh" event; the event arguments are ignored, and only the two
        // counters are refreshed, not the task lists.
        Dictionary<string, string> postValue = new Dictionary<string, string>();
        postValue.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "core/gold_and_cash", postValue, (APIRequest apiRequest, bool isSuccess, string responseText) => {
            if (isSuccess) {
                var data = JSON.Parse(responseText)["data"];
                cashText.text = (string)data["cash"] + "元";
                // When Check is 1 the coin counter shows the locally held COIN instead of the
                // server's gold, the same rule the tab fetches use.
                coinText.text = Singleton<ApplicationData>.Instance.Check == 1 ? Singleton<ApplicationData>.Instance.COIN.ToString() : data["gold"].ToString();
            }
            else {
                Debug.LogError("APIRquest Error");
            }

        });
    }




    /// <summary>
    /// toggle 值改变事件响应
    /// </summary>
    /// <param name="tog"></param>
    /// <param name="ison"></param>
    private void OnValueChange(Toggle tog, bool ison) {
        // The switch looks only at the toggle's name, not at ison, so every change event, whether
        // on or off, shows that toggle's panel. Toggles with names other than "1" and "2" only
        // play the click sound.
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        switch (tog.name) {
            case "1":
                fuliTrans.gameObject.SetActive(true);
                everyDaytrans.gameObject.SetActive(false);
                break;
            case "2":
                fuliTrans.gameObject.SetActive(false);
                everyDaytrans.gameObject.SetActive(true);
                break;
        }
    }


    /// <summary>
    /// 请求API获取信息
    /// </summary>
    private void InitApi() {
        // Two independent requests; each response also rewrites the cash and coin counters, so the
        // one that arrives last sets them.
        InitDayApi();
        InitFuliApi();
    }

    /// <summary>
    /// Fetches the daily tab (is_fu 0), then redraws the counters, the five sign slots, the sign-in
    /// button state and the countdown, and rebuilds one row per daily task.
    /// </summary>
    private void InitDayApi() {
        Dictionary<string, string> postValue = new Dictionary<string, string>();
        postValue.Add("uid", Singleton<ApplicationData>.Instance.UID.ToString());
        postValue.Add("is_fu", "0");
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tsk/info", postValue, (APIRequest apiRequest, bool isSuccess, string responseText) => {
            if (isSuccess) {
                var data = JSON.Parse(responseText)["data"];
                cashText.text = (string)data["cash"] + "元";
                coinText.text = Singleton<ApplicationData>.Instance.Check == 1 ? Singleton<ApplicationData>.Instance.COIN.ToString() : data["gold"].ToString();

                // Child 0 is signItemObj and is kept. Destroy only takes effect at the end of the
                // frame, so childCount does not shrink during the loop and the indices stay valid.
                if (everyDayContent.childCount > 1) {
                    for (int i = 1; i < everyDayContent.childCount; i++) {
                        Destroy(everyDayContent.GetChild(i).gameObject);
                    }
                }

                ///签到数据
                var signContent = signItemObj.transform.GetChild(3);
                // Exactly the first five sign entries are read, into the five fixed slots of child
                // 3. A status outside 0 to 3 leaves that slot as it was before.
                for (int i = 0; i < 5; i++) {
                    int signStatus = data["sign"][i]["status"].AsInt;
                    switch (signStatus) {
                        case 0:
                            // Status 0 uses color 0 and shows the award and the hour label with
                            // the overlay hidden; status 3 is the same except that it uses color
                            // 1.
                            signContent.GetChild(i).GetChild(1).GetComponent<Text>().color = signStatusColor[0];
                            signContent.GetChild(i).GetChild(2).GetComponent<Text>().color = signStatusColor[0];
                            signContent.GetChild(i).GetChild(1).GetComponent<Text>().text = "+" + (string)data["sign"][i]["award"];
                            signContent.GetChild(i).GetChild(2).GetComponent<Text>().text = (string)data["sign"][i]["hour"] + "点领奖";
                            signContent.GetChild(i).GetChild(0).gameObject.SetActive(false);
                            break;
                        case 1://已过期
                            signContent.GetChild(i).GetChild(1).GetComponent<Text>().color = signStatusColor[2];
                            signContent.GetChild(i).GetChild(2).GetComponent<Text>().color = signStatusColor[2];
                            signContent.GetChild(i).GetChild(1).GetComponent<Text>().text = "+" + (string)data["sign"][i]["award"];
                            signContent.GetChild(i).GetChild(2).GetComponent<Text>().text = "已过期";
                            // Statuses 1 and 2 show the overlay (child 0) and use color 2; they
                            // differ only in the caption text.
                            signContent.GetChild(i).GetChild(0).gameObject.SetActive(true);
                            break;
                        case 2://已领取
                            signContent.GetChild(i).GetChild(1).GetComponent<Text>().color = signStatusColor[2];
                            signContent.GetChild(i).GetChild(2).GetComponent<Text>().color = signStatusColor[2];
                            signContent.GetChild(i).GetChild(1).GetComponent<Text>().text = "+" + (string)data["sign"][i]["award"];
                            signContent.GetChild(i).GetChild(2).GetComponent<Text>().text = "已领取";
                            signContent.GetChild(i).GetChild(0).gameObject.SetActive(true);
                            break;
                        case 3://现在生效的
                            signContent.GetChild(i).GetChild(1).GetComponent<Text>().color = signStatusColor[1];
                            signContent.GetChild(i).GetChild(2).GetComponent<Text>().color = signStatusColor[1];
                            signContent.GetChild(i).GetChild(1).GetComponent<Text>().text = "+" + (string)data["sign"][i]["award"];
                            signContent.GetChild(i).GetChild(2).GetComponent<Text>().text = (string)data["sign"][i]["hour"] + "点领奖";
                            signContent.GetChild(i).GetChild(0).gameObject.SetActive(false);
                            break;
                    }

                }

                ///签到按钮
                time = data["sign_next_time"];
                // time takes the same value before this check. A value of 0 makes the button
                // claimable and rebinds it to OnClickSignGet. RemoveAllListeners first keeps
                // repeated refreshes from stacking handlers. A positive value disables the button
                // while Update shows the countdown on it, and -1 disables it with a fixed caption.
                if (data["sign_next_time"].AsInt == 0) {
                    signItemObj.transform.GetChild(2).GetComponent<Image>().sprite = signBtnSprite[0];
                    signItemObj.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = "领取奖励";
                    signItemObj.transform.GetChild(2).GetComponent<Button>().enabled = true;
                    signItemObj.transform.GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
                    signItemObj.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(OnClickSignGet);
                }
                else if (data["sign_next_time"].AsInt > 0) {
                    // Re-arms Update so that it refetches once this new countdown reaches zero.
                    istimeout = true;
                    signItemObj.transform.GetChild(2).GetComponent<Image>().sprite = signBtnSprite[1];
                    signItemObj.transform.GetChild(2).GetComponent<Button>().enabled = false;
                }
                else if (data["sign_next_time"].AsInt == -1) {
                    // time is -1 here; Update clamps it to 0 on the next frame while the daily tab
                    // is shown.
                    signItemObj.transform.GetChild(2).GetComponent<Image>().sprite = signBtnSprite[1];
                    signItemObj.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = "明日再来";
                    signItemObj.transform.GetChild(2).GetComponent<Button>().enabled = false;
                }

                ///每日任务
                for (int i = 0; i < data["task"].Count; i++) {
                    // Each daily task gets a fresh dayItem: child 0 title, child 2 award, child 3
                    // progress slider, child 4 "done/needed" text, child 5 action button.
                    GameObject item = Instantiate(dayItem, everyDayContent);
                    item.transform.GetChild(0).GetComponent<Text>().text = (string)data["task"][i]["title"];
                    item.transform.GetChild(2).GetComponent<Text>().text = "+" + (string)data["task"][i]["award"];
                    item.transform.GetChild(4).GetComponent<Text>().text = (string)data["task"][i]["active_num"] + "/" + (string)data["task"][i]["num"];
                    // Progress ratio, e.g. active_num 3 and num 5 gives 0.6 and the label "3/5". A
                    // num of 0 is a float division by zero, which yields infinity or NaN rather
                    // than throwing.
                    item.transform.GetChild(3).GetComponent<Slider>().value = (float)data["task"][i]["active_num"] / data["task"][i]["num"].AsFloat;
                    // An unfinished task first gets a button that switches the bottom panel to
                    // page 1; the is_draw check below can still override it.
                    if (data["task"][i]["active_num"].AsInt < data["task"][i]["num"].AsInt) {
                        item.transform.GetChild(5).GetComponent<Image>().sprite = signBtnSprite[2];
                        item.transform.GetChild(5).GetChild(0).GetComponent<Text>().text = "去完成";
                        item.transform.GetChild(5).GetComponent<Button>().enabled = true;
                        item.transform.GetChild(5).GetComponent<Button>().onClick.RemoveAllListeners();

                        item.transform.GetChild(5).GetComponent<Button>().onClick.AddListener(() => {
                            MonoSingleton<bottomPanel>.Instance.GotoOtherPanel(1);
                        });
                    }
                    // is_draw 0 turns the button into a claim button for this task's type,
                    // overriding the one above, and is_draw 1 removes the row; any other value
                    // keeps whatever button state was set before.
                    if (data["task"][i]["is_draw"].AsInt == 0) {
                        item.transform.GetChild(5).GetComponent<Image>().sprite = signBtnSprite[0];
                        item.transform.GetChild(5).GetChild(0).GetComponent<Text>().text = "领取奖励";
                        item.transform.GetChild(5).GetComponent<Button>().enabled = true;
                        item.transform.GetChild(5).GetComponent<Button>().onClick.RemoveAllListeners();
                        // Copied into a local declared in the loop body so each listener keeps its
                        // own task type, not the last row's.
                        var type = (string)data["task"][i]["type"];
                        item.transform.GetChild(5).GetComponent<Button>().onClick.AddListener(() => { OnClickDaytaskGet(type); });

                    }
                    else if (data["task"][i]["is_draw"].AsInt == 1) {//已领取
                        Destroy(item);
                    }
                }




            }
            else {
                Debug.LogError("APIRquest Error");
            }

        });
    }


    /// <summary>
    /// 请求福利信息
    /// </summary>
    private void InitFuliApi() {
        // Fetches the welfare tab (is_fu 1), fills the two fixed cards and rebuilds one row per
        // entry of fuli_list.
        Dictionary<string, string> postValue = new Dictionary<string, string>();
        postValue.Add("uid", Singleton<ApplicationData>.Instance.UID.ToString());
        postValue.Add("is_fu", "1");
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tsk/info", postValue, (APIRequest apiRequest, bool isSuccess, string responseText) => {
            if (isSuccess) {
                var data = JSON.Parse(responseText)["data"];
                cashText.text = (string)data["cash"] + "元";
                coinText.text = Singleton<ApplicationData>.Instance.Check == 1 ? Singleton<ApplicationData>.Instance.COIN.ToString() : data["gold"].ToString();

                // The two fixed cards at indices 0 and 1 are kept; only rows generated by an
                // earlier fetch are destroyed.
                if (fuliContent.childCount > 2) {
                    for (int i = 2; i < fuliContent.childCount; i++) {
                        Destroy(fuliContent.GetChild(i).gameObject);
                    }
                }

                // Card 0 shows next_red in its caption and next_left / next_right on its slider,
                // and its button switches the bottom panel to page 4.
                fuliContent.GetChild(0).GetChild(0).GetComponent<Text>().text = "距离下次提现还差" + (string)data["next_red"] + "首歌";
                fuliContent.GetChild(0).GetChild(2).GetComponent<Slider>().value = (float)data["next_left"] / data["next_right"].AsFloat;
                fuliContent.GetChild(0).GetChild(3).GetComponent<Button>().onClick.RemoveAllListeners();
                fuliContent.GetChild(0).GetChild(3).GetComponent<Button>().onClick.AddListener(() => {
                    MonoSingleton<bottomPanel>.Instance.GotoOtherPanel(4);
                });


                // Card 1 shows guafen_left out of guafen_right as text and on its slider, e.g. 40
                // of 100 gives "40/100" and 0.4, and its button switches to page 1.
                fuliContent.GetChild(1).GetChild(5).GetComponent<Text>().text = "累计猜对" + (string)data["guafen_right"] + "首歌参与瓜分100万现金";
                fuliContent.GetChild(1).GetChild(6).GetComponent<Text>().text = (string)data["guafen_left"] + "/" + (string)data["guafen_right"];
                fuliContent.GetChild(1).GetChild(3).GetComponent<Slider>().value = (float)data["guafen_left"] / data["guafen_right"].AsFloat;
                fuliContent.GetChild(1).GetChild(4).GetComponent<Button>().onClick.RemoveAllListeners();
                fuliContent.GetChild(1).GetChild(4).GetComponent<Button>().onClick.AddListener(() => {
                    MonoSingleton<bottomPanel>.Instance.GotoOtherPanel(1);
                });

                // Rows follow the same layout and button rules as the daily rows, using curr and
                // count as the progress values.
                for (int i = 0; i < data["fuli_list"].Count; i++) {
                    GameObject item;
                    if (Singleton<ApplicationData>.Instance.Check == 1) {
                        // With Check 1 the welfare rows reuse the dayItem prefab, otherwise
                        // fuliItem is used.
                        item = Instantiate(dayItem, fuliContent);
                    }
                    else {
                        item = Instantiate(fuliItem, fuliContent);
                    }

                    item.transform.GetChild(0).GetComponent<Text>().text = (string)data["fuli_list"][i]["title"];
                    // The currency suffix is appended only when Check is not 1, matching the cash
                    // counter's format.
                    item.transform.GetChild(2).GetComponent<Text>().text = "+" + (string)data["fuli_list"][i]["award"] + (Singleton<ApplicationData>.Instance.Check == 1 ? "" : "元");
                    item.transform.GetChild(4).GetComponent<Text>().text = (string)data["fuli_list"][i]["curr"] + "/" + (string)data["fuli_list"][i]["count"];
                    item.transform.GetChild(3).GetComponent<Slider>().value = (float)data["fuli_list"][i]["curr"] / data["fuli_list"][i]["count"].AsFloat;

                    // Child 6 is toggled by tx only when Check is 0, the case where fuliItem was
                    // instantiated.
                    if (Singleton<ApplicationData>.Instance.Check == 0) {
                        if (data["fuli_list"][i]["tx"].AsInt == 1) {
                            item.transform.GetChild(6).gameObject.SetActive(true);
                        }
                        else {
                            item.transform.GetChild(6).gameObject.SetActive(false);
                        }
                    }

                    if (data["fuli_list"][i]["curr"].AsInt < data["fuli_list"][i]["count"].AsInt) {
                        item.transform.GetChild(5).GetComponent<Image>().sprite = signBtnSprite[2];
                        item.transform.GetChild(5).GetChild(0).GetComponent<Text>().text = "去完成";
                        item.transform.GetChild(5).GetComponent<Button>().enabled = true;
                        item.transform.GetChild(5).GetComponent<Button>().onClick.RemoveAllListeners();

                        item.transform.GetChild(5).GetComponent<Button>().onClick.AddListener(() => {
                            MonoSingleton<bottomPanel>.Instance.GotoOtherPanel(1);
                        });
                    }
                    // As in the daily list, is_draw 0 overrides the go-to-task button with a claim
                    // for this row's type, and is_draw 1 removes the row.
                    if (data["fuli_list"][i]["is_draw"].AsInt == 0) {
                        item.transform.GetChild(5).GetComponent<Image>().sprite = signBtnSprite[0];
                        item.transform.GetChild(5).GetChild(0).GetComponent<Text>().text = "领取奖励";
                        item.transform.GetChild(5).GetComponent<Button>().enabled = true;
                        item.transform.GetChild(5).GetComponent<Button>().onClick.RemoveAllListeners();
                        var type = (string)data["fuli_list"][i]["type"];
                        item.transform.GetChild(5).GetComponent<Button>().onClick.AddListener(() => { OnClickFulitaskGet(type); });
                    }
                    else if (data["fuli_list"][i]["is_draw"].AsInt == 1) {
                        Destroy(item);
                    }
                }

            }
            else {
                Debug.LogError("APIRquest Error");
            }

        });
    }


    private void OnClickSignGet() {
        // Claims the current sign-in reward. With Check 1 it calls tsk/draw_hour directly;
        // otherwise it plays a reward video and makes the same call from the video-close callback.
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        if (Singleton<ApplicationData>.Instance.Check == 1) {
            Dictionary<string, string> postValue = new Dictionary<string, string>();
            postValue.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tsk/draw_hour", postValue, (APIRequest apiRequest, bool isSuccess, string responseText) => {
                if (isSuccess) {
                    var data = JSON.Parse(responseText)["data"];
                    // The daily tab is refetched before the award is applied, so the sign-in
                    // button and countdown pick up the new server state.
                    InitDayApi();

                    if (Singleton<ApplicationData>.Instance.Check == 1) {
                        // The award node is converted implicitly to a number and added to the
                        // locally held COIN that the coin counter shows when Check is 1.
                        Singleton<ApplicationData>.Instance.COIN += data["award"];
                    }
                    else {
                        // The award, the double id and reward panel type 2 are left on mainPanel
                        // before getCashPanel is activated.
                        mainPanel.Instance.awardCount = (string)data["award"];
                        mainPanel.Instance.doubleid = (string)data["double_id"];

                        mainPanel.Instance.rewardPanelType = 2;
                        transform.parent.Find("getCashPanel").gameObject.SetActive(true);
                    }

                }
                else {
                    Debug.LogError("APIRquest Error");
                }

            });
        }
        else {
            NativeHelper.OnShowRewardVideo();
            // Assigned with =, so this replaces any close callback set by an earlier claim; only
            // the latest claim runs when a video closes.
            MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () => {
                Dictionary<string, string> videoDic = new Dictionary<string, string>();
                videoDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
                videoDic.Add("type", "17");
                videoDic.Add("online_time", Singleton<ApplicationData>.Instance.Time + "");
                videoDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL + "");
                // rand is drawn from 10 to 99, since the int overload excludes the maximum. The
                // code is a six-digit random number, then the EncryptString result over the fixed
                // prefix, type 17, rand and UID, then rand again; the same rand appears in both
                // places.
                int rand = UnityEngine.Random.Range(10, 100);
                videoDic.Add("code", UnityEngine.Random.Range(100000, 1000000) + UtilTools.EncryptString("sb" + 17 + rand + Singleton<ApplicationData>.Instance.UID) + rand);
                // Sent without waiting for a reply; a success is ignored and a failure is only
                // logged.
                APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", videoDic, (APIRequest apiRequest, bool isSuccess, string responseText) => {
                    if (isSuccess) {

                    }
                    else {
                        Debug.LogError("APIRquest Error");
                    }

                });


                // Sent right after the video/in request, not after its reply, so the two requests
                // are not ordered with respect to each other.
                Dictionary<string, string> postValue = new Dictionary<string, string>();
                postValue.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
                APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tsk/draw_hour", postValue, (APIRequest apiRequest, bool isSuccess, string responseText) => {
                    if (isSuccess) {
                        var data = JSON.Parse(responseText)["data"];
                        InitDayApi();

                        // Check is read again when the response arrives, so the branch taken
                        // follows its value at that moment.
                        if (Singleton<ApplicationData>.Instance.Check == 1) {
                            Singleton<ApplicationData>.Instance.COIN += data["award"];
                        }
                        else {
                            mainPanel.Instance.awardCount = (string)data["award"];
                            mainPanel.Instance.doubleid = (string)data["double_id"];

                            mainPanel.Instance.rewardPanelType = 2;
                            transform.parent.Find("getCashPanel").gameObject.SetActive(true);
                        }

                    }
                    else {
                        Debug.LogError("APIRquest Error");
                    }

                });
            };
        }

    }


    /// <summary>
    /// 获取每日任务奖励
    /// </summary>
    private void OnClickDaytaskGet(string type) {
        // Same flow as OnClickSignGet, but it claims the daily task of the given type through
        // tsk/draw_today, reports video type 18 and refetches the daily tab.
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        if (Singleton<ApplicationData>.Instance.Check == 1) {
            Dictionary<string, string> postValue = new Dictionary<string, string>();
            postValue.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
            postValue.Add("type", type);

            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tsk/draw_today", postValue, (APIRequest apiRequest, bool isSuccess, string responseText) => {
                if (isSuccess) {
                    var data = JSON.Parse(responseText)["data"];
                    InitDayApi();

                    if (Singleton<ApplicationData>.Instance.Check == 1) {
                        Singleton<ApplicationData>.Instance.COIN += data["award"];
                    }
                    else {
                        mainPanel.Instance.awardCount = (string)data["award"];
                        mainPanel.Instance.doubleid = (string)data["double_id"];

                        mainPanel.Instance.rewardPanelType = 2;
                        transform.parent.Find("getCashPanel").gameObject.SetActive(true);
                    }

                }
                else {
                    Debug.LogError("APIRquest Error");
                }

            });
        }
        else {
            NativeHelper.OnShowRewardVideo();
            MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () => {
                Dictionary<string, string> videoDic = new Dictionary<string, string>();
                videoDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
                videoDic.Add("type", "18");
                videoDic.Add("online_time", Singleton<ApplicationData>.Instance.Time + "");
                videoDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL + "");
                int rand = UnityEngine.Random.Range(10, 100);
                // Built the same way as in OnClickSignGet, with 18 as the type inside the
                // encrypted part.
                videoDic.Add("code", UnityEngine.Random.Range(100000, 1000000) + UtilTools.EncryptString("sb" + 18 + rand + Singleton<ApplicationData>.Instance.UID) + rand);
                APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", videoDic, (APIRequest apiRequest, bool isSuccess, string responseText) => {
                    if (isSuccess) {

                    }
                    else {
                        Debug.LogError("APIRquest Error");
                    }

                });

                Dictionary<string, string> postValue = new Dictionary<string, string>();
                postValue.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
                postValue.Add("type", type);

                // The type captured when the row was built is sent here; it is read when the video
                // closes, not when the button was clicked.
                APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tsk/draw_today", postValue, (APIRequest apiRequest, bool isSuccess, string responseText) => {
                    if (isSuccess) {
                        var data = JSON.Parse(responseText)["data"];
                        InitDayApi();

                        if (Singleton<ApplicationData>.Instance.Check == 1) {
                            Singleton<ApplicationData>.Instance.COIN += data["award"];
                        }
                        else {
                            mainPanel.Instance.awardCount = (string)data["award"];
                            mainPanel.Instance.doubleid = (string)data["double_id"];

                            mainPanel.Instance.rewardPanelType = 2;
                            transform.parent.Find("getCashPanel").gameObject.SetActive(true);
                        }

                    }
                    else {
                        Debug.LogError("APIRquest Error");
                    }

                });
            };
        }
    }


    /// <summary>
    /// 获取每日福利奖励
    /// </summary>
    private void OnClickFulitaskGet(string type) {
        // Same flow again for a welfare row: tsk/draw_fuli, video type 19, a welfare-tab refetch
        // and reward panel type 1.
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        if (Singleton<ApplicationData>.Instance.Check == 1) {
            Dictionary<string, string> postValue = new Dictionary<string, string>();
            postValue.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
            postValue.Add("type", type);

            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tsk/draw_fuli", postValue, (APIRequest apiRequest, bool isSuccess, string responseText) => {
                if (isSuccess) {
                    var data = JSON.Parse(responseText)["data"];
                    InitFuliApi();

                    if (Singleton<ApplicationData>.Instance.Check == 1) {
                        Singleton<ApplicationData>.Instance.COIN += data["award"];
                    }
                    else {
                        mainPanel.Instance.awardCount = (string)data["award"];
                        mainPanel.Instance.doubleid = (string)data["double_id"];
                        // The welfare claims set reward panel type 1, while the sign-in and daily
                        // claims set 2.
                        mainPanel.Instance.rewardPanelType = 1;
                        transform.parent.Find("getCashPanel").gameObject.SetActive(true);
                    }

                }
                else {
                    Debug.LogError("APIRquest Error");
                }

            });
        }
        else {
            NativeHelper.OnShowRewardVideo();
            MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () => {
                Dictionary<string, string> videoDic = new Dictionary<string, string>();
                videoDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
                videoDic.Add("type", "19");
                videoDic.Add("online_time", Singleton<ApplicationData>.Instance.Time + "");
                videoDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL + "");
                int rand = UnityEngine.Random.Range(10, 100);
                // Built the same way as in OnClickSignGet, with 19 as the type inside the
                // encrypted part.
                videoDic.Add("code", UnityEngine.Random.Range(100000, 1000000) + UtilTools.EncryptString("sb" + 19 + rand + Singleton<ApplicationData>.Instance.UID) + rand);
                APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", videoDic, (APIRequest apiRequest, bool isSuccess, string responseText) => {
                    if (isSuccess) {

                    }
                    else {
                        Debug.LogError("APIRquest Error");
                    }

                });


                Dictionary<string, string> postValue = new Dictionary<string, string>();
                postValue.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
                postValue.Add("type", type);

                APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tsk/draw_fuli", postValue, (APIRequest apiRequest, bool isSuccess, string responseText) => {
                    if (isSuccess) {
                        var data = JSON.Parse(responseText)["data"];
                        InitFuliApi();
                        if (Singleton<ApplicationData>.Instance.Check == 1) {
                            Singleton<ApplicationData>.Instance.COIN += data["award"];
                        }
                        else {
                            mainPanel.Instance.awardCount = (string)data["award"];
                            mainPanel.Instance.doubleid = (string)data["double_id"];
                            mainPanel.Instance.rewardPanelType = 1;
                            transform.parent.Find("getCashPanel").gameObject.SetActive(true);
                        }

                    }
                    else {
                        Debug.LogError("APIRquest Error");
                    }

                });
            };
        }

    }


    private void OnClickEveryDayBag() {
        // When not logged in, it starts the WeChat login and stops there; otherwise it stops the
        // current song and opens everyDayRedBagPanel.
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        if (Singleton<ApplicationData>.Instance.isLogin == (int)IsLogin.NOT) {
            NativeHelper.OnWeChatLogin();
            MonoSingleton<NativeHelperCallBack>.Instance.onWechatLoginAction = () => {
                // The login callback only marks the user as logged in; the panel is not opened, so
                // a second tap is needed.
                Singleton<ApplicationData>.Instance.isLogin = (int)IsLogin.YES;

            }
            ;
        }
        else {
            if (mainPanel.Instance.songQueue.Count != 0) {
                // Peek leaves the song in the queue, and only the song at its head is stopped; an
                // empty queue skips this.
                MonoSingleton<AudioManager>.Instance.StopMp3(mainPanel.Instance.songQueue.Peek());
            }
            transform.parent.Find("everyDayRedBagPanel").gameObject.SetActive(true);
        }

    }

    private void OnClickTen() {
        // Stops the song at the head of mainPanel's queue, if any, then opens tenRedBag, without a
        // login check.
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        if (mainPanel.Instance.songQueue.Count != 0) {
            MonoSingleton<AudioManager>.Instance.StopMp3(mainPanel.Instance.songQueue.Peek());
        }
        transform.parent.Find("tenRedBag").gameObject.SetActive(true);
    }

    private string FormatTime(int totalSeconds) {
        // Splits whole seconds into hours, minutes and seconds, each padded to two digits. Hours
        // are not wrapped, so 360000 seconds gives "100:00:00". A negative input would not be
        // padded this way, but Update only passes positive values.
        int hour = totalSeconds / 3600;
        string h = "";
        if (hour < 10)
            h = "0" + hour;
        else
            h = hour.ToString();

        // The remainder after whole hours, in whole minutes: 3725 - 3600 = 125, and 125 / 60 = 2.
        int minute = (totalSeconds - hour * 3600) / 60;
        string m = "";
        if (minute < 10)
            m = "0" + minute;
        else
            m = minute.ToString();

        // What is left after hours and minutes: 3725 - 3600 - 120 = 5.
        int second = totalSeconds - hour * 3600 - minute * 60;
        string s = "";
        if (second < 10)
            s = "0" + second;
        else
            s = second.ToString();

        // For 3725 this returns "01:02:05".
        return string.Format("{0}:{1}:{2}", h, m, s);
    }
}
