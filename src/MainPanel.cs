/*
 * Runs the main song-guessing screen. Each round plays a clip, labels three option buttons and
 * wires each button to a right or wrong handler. Three parallel queues (song names, answers, and
 * one option queue per button) hold the current song at their heads and a prefetched next song
 * behind it. GetSong advances these queues, asks the server for the following song and refreshes
 * the counters, while OnRefreshUserInfo, fired through the "refresh" event, updates cash, coins
 * and reward progress. When ApplicationData.Instance.Check is 1, the cash display, invite and
 * daily-bag buttons are hidden and answering right leads to a coin panel instead of the red-bag
 * panels.
 */
using BestHTTP;
using DG.Tweening;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class mainPanel : MonoBehaviour {
    public static mainPanel Instance;

    /// <summary>
    /// The three option buttons. Their indices match optionList and the loops that use index i from
    /// 0 to 2, so the array is expected to hold three buttons.
    /// </summary>
    public Button[] optionsBtn;
    /// <summary>
    /// Index 0 is used when Check is 1 and index 1 otherwise.
    /// </summary>
    public Sprite[] bagSprite;
    /// <summary>
    /// Index 0 is the normal text color, 1 is used after a right answer and 2 after a wrong one.
    /// </summary>
    public Color[] optionColors;
    public Sprite normalSprite, rightSprite, wrongSprite;

    private Text
    cashText, coinText, numberText, rightCountText,
    tipsCountText, progressText;
    private Button
    everyDayBagBtn, inviteBtn, bagBtn;
    private Slider progressSlider;
    private Transform fingerTrans;
    private Animation optionAni;

    /// <summary>
    /// Used as the rotation axis in Update. The spin speed comes from the angle argument there, not
    /// from this vector's length.
    /// </summary>
    private Vector3 rotateVec = new Vector3(0, 0, -10);
    private Transform recordTrans, coinAniTrans;
    /// <summary>
    /// Starting at 1 means the first coin item appears just over one second after the panel starts
    /// updating.
    /// </summary>
    private float timeInterval = 1, timer;
    private GameObject coinItemObj, tempObj;

    //多歌曲队列
    public Queue<string> songQueue = new Queue<string>();                      //歌曲名队列
    /// <summary>
    /// Three queues, one per option button, kept in step with songQueue and answerQueue. Entry k of
    /// each queue belongs to song k.
    /// </summary>
    public List<Queue<string>> optionList = new List<Queue<string>>();         //每首歌对应的选项队列
    public Queue<string> answerQueue = new Queue<string>();                    //每首歌对应的答案队列
    /// <summary>
    /// Set by the first click on any option and cleared when buttons are rebuilt or
    /// RefreshOptionStatus runs, so only one answer counts per song.
    /// </summary>
    private bool hasFinish;
    public int tipsCount;
    public string awardCount;
    public string doubleid;
    public int rewardPanelType;
    /// <summary>
    /// Copied from the server's "red" field in GetSong. AnswerRight reads it to choose between
    /// rightPanel and rightPanel1.
    /// </summary>
    private int bagType;
    private bool isfirst = true;
    /// <summary>
    /// isNext is set to true when getCoinPanel opens after a right answer and to false when it
    /// opens from the bag button.
    /// </summary>
    public bool isShowFullVideo, isNext;
    /// <summary>
    /// Keeps GetSong from sending a second getTi request while one is still pending.
    /// </summary>
    private bool isGet;
    private bool isDayFirst;

    #region 生命周期
    private void Awake() {
        Instance = this;

        cashText = transform.Find("cash/count").GetComponent<Text>();
        coinText = transform.Find("coin/count").GetComponent<Text>();
        numberText = transform.Find("main/number").GetComponent<Text>();
        rightCountText = transform.Find("main/rightcount").GetComponent<Text>();
        tipsCountText = transform.Find("main/tips").GetComponent<Text>();
        progressText = transform.Find("main/bag/Text").GetComponent<Text>();

        optionAni = transform.GetComponent<Animation>();
        everyDayBagBtn = transform.Find("daybag").GetComponent<Button>();
        inviteBtn = transform.Find("invite").GetComponent<Button>();
        bagBtn = transform.Find("main/bag").GetComponent<Button>();
        progressSlider = transform.Find("main/Slider").GetComponent<Slider>();
        fingerTrans = transform.Find("finger");
        coinAniTrans = transform.Find("main/coinAniTrans");
        recordTrans = transform.Find("main/record");
        coinItemObj = Resources.Load<GameObject>("Item/coinItem");

        // In Check 1 mode the coin counter moves to x 120 to take the place of the hidden cash
        // counter. In the other mode it sits at x 336.
        if (ApplicationData.Instance.Check == 1) {
            everyDayBagBtn.gameObject.SetActive(false);
            inviteBtn.gameObject.SetActive(false);
            cashText.transform.parent.gameObject.SetActive(false);
            coinText.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(120, -87);
            bagBtn.gameObject.GetComponent<Image>().sprite = bagSprite[0];
        }
        else {
            everyDayBagBtn.gameObject.SetActive(true);
            inviteBtn.gameObject.SetActive(true);
            cashText.transform.parent.gameObject.SetActive(true);
            coinText.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(336, -87);
            bagBtn.gameObject.GetComponent<Image>().sprite = bagSprite[1];
        }

        // Creates one option queue per button before any song data can arrive.
        for (int i = 0; i < 3; i++)
            optionList.Add(new Queue<string>());
    }

    private void Start() {
        MonoSingleton<EventManager>.Instance.Register("refresh", OnRefreshUserInfo);
        everyDayBagBtn.onClick.AddListener(OnClickEveryDayBag);
        inviteBtn.onClick.AddListener(OnClickInvite);
        bagBtn.onClick.AddListener(OnClickBag);
        // The bag button stays disabled until OnRefreshUserInfo sees progress reach 100%.
        bagBtn.enabled = false;
    }

    void Update() {
        // Turns the record about 30 degrees per second, independent of frame rate.
        recordTrans.Rotate(rotateVec, Time.deltaTime * 30);

        timer += Time.deltaTime;
        if (timer > timeInterval) {
            // Chooses the wait before the next spawn, either 1.3 or 1.8 seconds, so coin items
            // appear at uneven times.
            if (Random.Range(0, 2) == 1)
                timeInterval = 1.3f;
            else
                timeInterval = 1.8f;

            // Each coin item starts at the record's position and rotation, as a sibling of the
            // record.
            tempObj = Instantiate(coinItemObj, recordTrans.position, Quaternion.identity, recordTrans.parent);
            tempObj.transform.rotation = recordTrans.rotation;
            timer = 0;
        }
    }

    private void OnEnable() {
        print(ApplicationData.Instance.isFirstLogin + "***" + ApplicationData.Instance.Check);
        // On a first login in the non-Check mode, firstShowPanel opens and nothing else runs.
        // Clearing isfirst means every later enable takes the resume path.
        if (ApplicationData.Instance.isFirstLogin1 == 0 && ApplicationData.Instance.Check == 0) {
            isfirst = false;
            transform.parent.Find("firstShowPanel").gameObject.SetActive(true);
            return;
        }

        if (isfirst) {
            isfirst = false;
            // In Check 1 mode, GetSong takes away 100 again, so this first load leaves COIN
            // unchanged. For example, 500 goes to 600 and back to 500.
            ApplicationData.Instance.COIN += 100;
            GetSong("0");
        }
        else {
            //刷新一下用户信息
            MonoSingleton<EventManager>.Instance.Send("refresh");
            // On a later enable the round is resumed by replaying the song at the head of the
            // queue.
            MonoSingleton<AudioManager>.Instance.PlayMp3(songQueue.Peek());
        }
    }

    private void OnDisable() {
        // Stops the clip at the head of the queue, which is the song currently playing.
        if (songQueue.Count != 0) {
            MonoSingleton<AudioManager>.Instance.StopMp3(songQueue.Peek());
        }
    }

    private void OnDestroy() {
        MonoSingleton<EventManager>.Instance.UnRegister("refresh", OnRefreshUserInfo);
    }
    #endregion
    #region 公共
    /// <summary>
    /// Moves to the next song and asks the server for the one after it. The value of add is passed
    /// through to getTi as is.
    /// </summary>
    public void GetSong(string add = "1") {
        // Only one getTi request runs at a time. isGet is cleared when its answer arrives, failed
        // or not.
        if (isGet)
            return;

        isGet = true;

        if (ApplicationData.Instance.Check == 1) {
            // Each new song costs 100 coins in Check 1 mode.
            ApplicationData.Instance.COIN -= 100;
        }

        // Dropping the head of every queue makes the prefetched song current. Its options were
        // queued by the previous response, so this song can start and its buttons can be built
        // before the new request returns.
        if (songQueue.Count > 0) {
            songQueue.Dequeue();
            for (int i = 0; i < 3; i++)
                optionList[i].Dequeue();
            answerQueue.Dequeue();
            if (songQueue.Count > 0) {   //如果需要播放下一首歌
                MonoSingleton<AudioManager>.Instance.PlayMp3(songQueue.Peek());

                #region 切换按钮事件
                int rightIndex = -1;
                hasFinish = false;
                for (int i = 0; i < 3; i++) {
                    //先重置按钮状态
                    optionsBtn[i].onClick.RemoveAllListeners();
                    optionsBtn[i].transform.GetComponent<Image>().sprite = normalSprite;
                    optionsBtn[i].transform.GetChild(0).GetComponent<Text>().color = optionColors[0];

                    optionsBtn[i].transform.GetChild(0).GetComponent<Text>().text = optionList[i].Peek();
                    // Finds the button whose text equals the queued answer. Only that button gets
                    // AnswerRight.
                    if (string.Equals(optionList[i].Peek(), answerQueue.Peek())) {
                        rightIndex = i;
                    }
                    if (i == rightIndex) {
                        // This copy is needed because C# lambdas capture the loop variable itself.
                        // Without it, every listener would see i after the loop ends, which is 3.
                        int tempI = i;
                        // The pointing finger is shown only for the first question ever. It sits
                        // at an offset of (190, -40) from the right button and pulses to 1.2x
                        // scale once a second, repeating without end.
                        if (ApplicationData.Instance.isFirstTi == 0) {
                            ApplicationData.Instance.isFirstTi = 1;
                            fingerTrans.gameObject.SetActive(true);
                            fingerTrans.localPosition = optionsBtn[i].transform.localPosition + new Vector3(190, -40, 0);
                            fingerTrans.DOScale(1.2f, 1).SetLoops(-1);
                        }
                        else {
                            fingerTrans.gameObject.SetActive(false);
                        }
                        optionsBtn[i].onClick.AddListener(() => { AnswerRight(tempI); });
                    }
                    else {
                        int tempI = i;
                        optionsBtn[i].onClick.AddListener(() => { AnswerWrong(tempI); });
                    }
                }
                #endregion
            }
        }

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("uid", ApplicationData.Instance.UID.ToString());
        parameters.Add("ti", ApplicationData.Instance.CURRENT_LEVEL.ToString());
        parameters.Add("add", add);

        // The server reply decides the next step. A default_num of 0 opens continuePanel and ends
        // the round setup early. Otherwise the reply either adds the next song behind the current
        // one or, when the queues are empty, fills them with the current and next songs.
        APIRequest.Create("").Send(HTTPMethods.Get, "gecai/getTi", parameters, (apiRequest, isSuccess, responseText) => {
            isGet = false;
            if (isSuccess) {
                JSONNode data = JSON.Parse(responseText)["data"];
                numberText.text = "第" + (string)data["curr_ti"] + "首";                          //表示猜第几首
                rightCountText.text = "猜对歌曲数:" + (string)data["ok_ti"];                      //猜对歌曲数

                #region 界面显示
                // With a default_num of 0, only the current song is queued and playback is
                // stopped. No is_quanp, red or is_one handling happens and no refresh event is
                // sent.
                if (data["default_num"].AsInt == 0) {
                    transform.parent.Find("continuePanel").gameObject.SetActive(true);
                    songQueue.Enqueue((string)data["ti"]["song_file"]);
                    answerQueue.Enqueue((string)data["ti"]["result"]);
                    for (int i = 0; i < 3; i++)
                        optionList[i].Enqueue((string)data["ti"]["check"][i]);

                    if (songQueue.Count != 0) {
                        MonoSingleton<AudioManager>.Instance.StopMp3(songQueue.Peek());
                    }
                    return;
                }

                isShowFullVideo = data["is_quanp"].AsInt == 1 ? true : false;

                // Queues were not empty, so the current song came from a cached entry. Only
                // next_song is added to stay one song ahead.
                if (songQueue.Count > 0) {
                    songQueue.Enqueue((string)data["ti"]["next_song"]);
                    answerQueue.Enqueue((string)data["ti"]["next_song_result"]);
                    for (int i = 0; i < 3; i++)
                        optionList[i].Enqueue((string)data["ti"]["next_song_check"][i]);
                }
                else {
                    //先将两首歌曲加入队列
                    songQueue.Enqueue((string)data["ti"]["song_file"]);
                    songQueue.Enqueue((string)data["ti"]["next_song"]);
                    MonoSingleton<AudioManager>.Instance.PlayMp3((string)data["ti"]["song_file"]);
                    //把答案加入队列中
                    answerQueue.Enqueue((string)data["ti"]["result"]);
                    answerQueue.Enqueue((string)data["ti"]["next_song_result"]);
                    //把选项加入队列中
                    for (int i = 0; i < 3; i++) {
                        optionList[i].Enqueue((string)data["ti"]["check"][i]);
                        optionList[i].Enqueue((string)data["ti"]["next_song_check"][i]);
                    }

                    #region 切换按钮事件
                    int rightIndex = -1;
                    hasFinish = false;
                    for (int i = 0; i < 3; i++) {
                        //先重置按钮状态
                        optionsBtn[i].onClick.RemoveAllListeners();
                        optionsBtn[i].transform.GetComponent<Image>().sprite = normalSprite;
                        optionsBtn[i].transform.GetChild(0).GetComponent<Text>().color = optionColors[0];

                        optionsBtn[i].transform.GetChild(0).GetComponent<Text>().text = (string)data["ti"]["check"][i];
                        // This first-load branch matches the check entries against result in the
                        // reply directly, in place of the queue heads.
                        if (string.Equals((string)data["ti"]["check"][i], (string)data["ti"]["result"])) {
                            rightIndex = i;
                        }
                        if (i == rightIndex) {
                            int tempI = i;
                            if (ApplicationData.Instance.isFirstTi == 0) {
                                ApplicationData.Instance.isFirstTi = 1;
                                fingerTrans.gameObject.SetActive(true);
                                fingerTrans.localPosition = optionsBtn[i].transform.localPosition + new Vector3(190, -40, 0);
                                fingerTrans.DOScale(1.2f, 1).SetLoops(-1);
                            }
                            else {
                                fingerTrans.gameObject.SetActive(false);
                            }
                            optionsBtn[i].onClick.AddListener(() => { AnswerRight(tempI); });
                        }
                        else {
                            int tempI = i;
                            optionsBtn[i].onClick.AddListener(() => { AnswerWrong(tempI); });
                        }
                    }
                    #endregion
                }
                #endregion

                bagType = (int)data["red"];        //0为没有抽到红包，1为抽到红包
                // When is_one is true, music stops and the daily red bag panel opens on top of the
                // new round.
                if ((bool)data["is_one"]) {
                    if (songQueue.Count != 0) {
                        MonoSingleton<AudioManager>.Instance.StopMp3(songQueue.Peek());
                    }
                    transform.parent.Find("everyDayRedBagPanel").gameObject.SetActive(true);
                }

                //刷新一下用户信息
                MonoSingleton<EventManager>.Instance.Send("refresh");
            }
            else
                Debug.LogError("APIRquest Error");
        }, null);
    }

    #endregion

    #region 私有方法
    /// <summary>
    /// 刷新用户信息
    /// </summary>
    private void OnRefreshUserInfo(params object[] para) {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("uid", ApplicationData.Instance.UID);

        APIRequest.Create("").Send(HTTPMethods.Get, "core/gold_and_cash", parameters, (apiRequest, isSuccess, responseText) => {
            if (isSuccess) {
                JSONNode data = JSON.Parse(responseText)["data"];
                cashText.text = (string)data["cash"] + "元";
                // In Check 1 mode the coin total shown is the local COIN value, not the server's
                // gold.
                coinText.text = ApplicationData.Instance.Check == 1 ? ApplicationData.Instance.COIN.ToString() : (string)data["gold"];
                // tipsCount is the number of right answers still needed. For example, jndu 3 and
                // count 5 gives 2 left and a slider value of 0.6.
                tipsCount = (int)data["count"] - (int)data["jndu"];
                if (ApplicationData.Instance.Check == 1)
                    tipsCountText.text = "继续猜对" + tipsCount + "首歌曲，再次领取奖励呦~";
                else
                    tipsCountText.text = "继续猜对" + tipsCount + "首歌曲，再次提现呦~";
                progressSlider.value = (float)(data["jndu"]) / (data["count"].AsFloat);

                // Full progress enables the bag button. In the non-Check mode it also shows the
                // bag's second child, bobbing to local y 55 and back every half second.
                if (progressSlider.value == 1) {
                    bagBtn.enabled = true;
                    if (ApplicationData.Instance.Check == 0) {
                        bagBtn.transform.GetChild(1).gameObject.SetActive(true);
                        // The IsTweening check keeps repeated refreshes from piling extra looping
                        // tweens onto the same child.
                        if (!DOTween.IsTweening(bagBtn.transform.GetChild(1)))
                            bagBtn.transform.GetChild(1).DOLocalMoveY(55, 0.5f).SetLoops(-1);
                    }
                }
                else {
                    if (ApplicationData.Instance.Check == 0) {
                        bagBtn.transform.GetChild(1).gameObject.SetActive(false);
                    }
                    bagBtn.enabled = false;
                }
                progressText.text = (string)data["jndu"] + "/" + (string)data["count"];
            }
            else
                Debug.LogError("APIRquest Error");
        }, null);
    }

    /// <summary>
    /// Tells gecai/next that the current song was answered. It runs on both right and wrong
    /// answers, and a failure is only logged.
    /// </summary>
    private void OnReportResult() {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("uid", ApplicationData.Instance.UID.ToString());

        APIRequest.Create("").Send(HTTPMethods.Get, "gecai/next", parameters, (apiRequest, isSuccess, responseText) => {
            if (!isSuccess)
                Debug.LogError("APIRquest Error");
        }, null);
    }

    /// <summary>
    /// Handles the first click on the correct option. It stops the song, reports it, and marks the
    /// button with the right sprite and color.
    /// </summary>
    private void AnswerRight(int index) {
        if (hasFinish) return;
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        hasFinish = true;
        if (songQueue.Count != 0) {
            MonoSingleton<AudioManager>.Instance.StopMp3(songQueue.Peek());
        }
        OnReportResult();
        optionsBtn[index].transform.GetComponent<Image>().sprite = rightSprite;
        optionsBtn[index].transform.GetChild(0).GetComponent<Text>().color = optionColors[1];
        // In Check 1 mode a right answer opens getCoinPanel with isNext true and also sends
        // gecai/succ. A failure of that request is only logged.
        if (ApplicationData.Instance.Check == 1) {
            isNext = true;
            transform.parent.Find("getCoinPanel").gameObject.SetActive(true);
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("uid", ApplicationData.Instance.UID.ToString());

            APIRequest.Create("").Send(HTTPMethods.Get, "gecai/succ", parameters, (apiRequest, isSuccess, responseText) => {
                if (isSuccess) {
                    JSONNode data = JSON.Parse(responseText)["data"];
                }
                else
                    Debug.LogError("APIRquest Error");
            }, null);
        }
        else {
            //弹出正确提示框
            if (ApplicationData.Instance.isOpen == 0) {
                ApplicationData.Instance.isOpen = 1;
                transform.parent.Find("firstRightPanel").gameObject.SetActive(true);
            }
            else {
                if (bagType == 1) {
                    transform.parent.Find("rightPanel").gameObject.SetActive(true);
                }
                else {
                    transform.parent.Find("rightPanel1").gameObject.SetActive(true);
                    MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("bag");
                }
            }
        }
    }

    /// <summary>
    /// Handles the first click on a wrong option. It stops the song, reports it, marks that button
    /// as wrong, and plays the "lose" sound before opening wrongPanel.
    /// </summary>
    private void AnswerWrong(int index) {
        if (hasFinish) return;
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        hasFinish = true;
        if (songQueue.Count != 0) {
            MonoSingleton<AudioManager>.Instance.StopMp3(songQueue.Peek());
        }
        OnReportResult();
        optionsBtn[index].transform.GetComponent<Image>().sprite = wrongSprite;
        optionsBtn[index].transform.GetChild(0).GetComponent<Text>().color = optionColors[2];
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("lose");
        //弹出错误提示框
        transform.parent.Find("wrongPanel").gameObject.SetActive(true);
    }

    //更新选项状态
    public void RefreshOptionStatus() {
        // Clears the one-answer guard and restores every button's normal look. The click listeners
        // stay as they are, so the same song can be answered again.
        hasFinish = false;
        for (int i = 0; i < 3; i++) {
            optionsBtn[i].transform.GetComponent<Image>().sprite = normalSprite;
            optionsBtn[i].transform.GetChild(0).GetComponent<Text>().color = optionColors[0];
        }
    }

    //抛金币影片
    public void PlayCoinAni() {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("coin");
        // Starts PlayWinAni, which shows the coin items one after another.
        StartCoroutine(PlayWinAni());
    }
    #endregion

    #region 按钮点击事件
    //每日红包
    private void OnClickEveryDayBag() {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        //微信登陆
        if (ApplicationData.Instance.isLogin == (int)IsLogin.NOT) {
            //调用接口 微信登陆
            NativeHelper.OnWeChatLogin();
            //监听事件
            MonoSingleton<NativeHelperCallBack>.Instance.onWechatLoginAction = () => {
                ApplicationData.Instance.isLogin = (int)IsLogin.YES;
            };
            return;
        }

        // Music is stopped before any overlay panel opens, as in the other handlers.
        if (songQueue.Count != 0) {
            MonoSingleton<AudioManager>.Instance.StopMp3(songQueue.Peek());
        }
        transform.parent.Find("everyDayRedBagPanel").gameObject.SetActive(true);
    }

    private void OnClickInvite() {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        if (songQueue.Count != 0) {
            MonoSingleton<AudioManager>.Instance.StopMp3(songQueue.Peek());
        }
        transform.parent.Find("invitePanel").gameObject.SetActive(true);
    }

    private void OnClickBag() {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        //跳转发送红包界面
        if (ApplicationData.Instance.Check == 1) {
            isNext = false;
            transform.parent.Find("getCoinPanel").gameObject.SetActive(true);
            return;
        }
        gameObject.SetActive(false);
        MonoSingleton<bottomPanel>.Instance.GotoOtherPanel(4);

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("uid", ApplicationData.Instance.UID.ToString());

        APIRequest.Create("").Send(HTTPMethods.Get, "gecai/five", parameters, (apiRequest, isSuccess, responseText) => {
            if (!isSuccess)
                Debug.LogError("APIRquest Error");
        }, null);
    }
    #endregion

    #region 协程
    private System.Collections.IEnumerator PlayWinAni() {
        // Turns on the first 20 children of coinAniTrans, one every 0.03 seconds, which takes
        // about 0.6 seconds. coinAniTrans is expected to have at least 20 children.
        for (int i = 0; i < 20; i++) {
            coinAniTrans.GetChild(i).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.03f);
        }
    }
    #endregion
}
