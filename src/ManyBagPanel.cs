/*
 * Shows twelve reward bags that unlock as the server's ok_num count rises, and lets each bag be
 * opened and then doubled through server calls and reward videos. Each time the panel is enabled,
 * Init fetches the task state, lights the progress markers through LevelToIndex, and sets every
 * bag to closed, opened or finished, rebinding its buttons. OnClickOpen and OnClickDouble then
 * update one bag in place from their server answers, add the amount to the shared COIN, and call
 * refresh to reload the balances. The Check flag on ApplicationData switches between a coin-only
 * display with direct opening and a cash display where opening first plays a video.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;

/// <summary>
/// Depends on the scene hierarchy found in Awake; the public colors and btn are set on the
/// component itself.
/// </summary>
public class ManyBagPanel : MonoBehaviour
{

    Text cashText;
    Text coinText;
    Slider progressSlider;
    /// <summary>
    /// Expected to hold twelve marker children, each a Text with one child that LevelToIndex shows
    /// or hides.
    /// </summary>
    Transform pointTrans;

    /// <summary>
    /// Its first twelve children are the bags. Child 0 is the closed bag, a Button whose own child
    /// 0 carries the Animation. Child 1 is the opened result, a Button whose child 1 shows the
    /// amount and child 2 the status.
    /// </summary>
    Transform _bagTrans;
    /// <summary>
    /// Needs at least three entries: 0 for a bag not yet doubled, 1 for one that can be doubled
    /// again, 2 for a finished bag.
    /// </summary>
    public Color[] colors;

    public Button btn;

    /// <summary>
    /// Count of unlocked bags (0 to 12) set by Init; OnClickOpen's parameter of the same name hides
    /// it there.
    /// </summary>
    int index;
    void Awake()
    {
        cashText = transform.Find("Image/cash/count").GetComponent<Text>();
        coinText = transform.Find("Image/coin/count").GetComponent<Text>();
        progressSlider = transform.Find("Image/Slider").GetComponent<Slider>();
        pointTrans = transform.Find("Image/Slider/pointTrans");
        // The path contains "Scroll View " with a trailing space and has to match the object's
        // name exactly, or Find returns null and Init fails at its first GetChild.
        _bagTrans = transform.Find("main/Scroll View /Viewport/Content");
        // In Check 1 mode the cash block is hidden and the coin block moves to x 120; otherwise
        // both are shown with the coin block at x 336.
        if (Singleton<ApplicationData>.Instance.Check == 1)
        {
            cashText.transform.parent.gameObject.SetActive(false);
            coinText.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(120, -87);
        }
        else
        {
            cashText.transform.parent.gameObject.SetActive(true);
            coinText.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(336, -87);
        }
        btn.onClick.AddListener(() =>
        {
           NativeHelper.OnGetDeviceInfo();
        });
        // Registered once per instance in Awake and removed in OnDestroy, so enabling the panel
        // many times adds no extra handlers.
        MonoSingleton<EventManager>.Instance.Register("refresh", OnRefreshUserInfo);
    }

    private void OnEnable()
    {
        // Runs on every enable, so the grid is rebuilt from the server each time the panel is
        // shown; this is why Init clears button listeners before adding new ones.
        Init();
    }


    private void OnDestroy()
    {
        MonoSingleton<EventManager>.Instance.UnRegister("refresh", OnRefreshUserInfo);
    }


    /// <summary>
    /// Handler for the "refresh" event; it ignores its arguments and does the same request and
    /// display as refresh().
    /// </summary>
    private void OnRefreshUserInfo(params object[] para)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "core/gold_and_cash", dic, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    var json = JSON.Parse(responseText);
                    JSONNode data = json["data"];
                    // Cash always comes from the server. In Check 1 mode the coin text shows the
                    // local COIN that OnClickOpen and OnClickDouble add to, and otherwise it shows
                    // the server's gold.
                    cashText.text = (string)data["cash"] + "元";
                    coinText.text = Singleton<ApplicationData>.Instance.Check == 1 ? Singleton<ApplicationData>.Instance.COIN.ToString() : (string)data["gold"];
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });
    }



    /// <summary>
    /// Fetches the full task state and applies it to all twelve bags: first the unlock animations,
    /// then each bag's opened or closed state and buttons. It expects data["task"] to have twelve
    /// entries and _bagTrans twelve children.
    /// </summary>
    void Init()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "ad_task/init", dic, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    var json = JSON.Parse(responseText);
                    JSONNode data = json["data"];
                    cashText.text = (string)data["cash"] + "元";
                    coinText.text = Singleton<ApplicationData>.Instance.Check == 1 ? Singleton<ApplicationData>.Instance.COIN.ToString() : (string)data["gold"];
                    index = LevelToIndex((int)data["ok_num"]);
                    // A bag's animation is turned on by unlocking it, and OnClickOpen checks that
                    // animation to decide whether the bag may open. For index 3, bags 0 to 2 play
                    // and bags 3 to 11 stop.
                    if (index == 0)
                    {
                        for (int i = 0; i < 12; i++)
                        {
                            _bagTrans.GetChild(i).GetChild(0).GetChild(0).GetComponent<Animation>().Stop();
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 12; i++)
                        {
                            if (i <= index - 1)
                            {
                                _bagTrans.GetChild(i).GetChild(0).GetChild(0).GetComponent<Animation>().Play();
                            }
                            else
                            {
                                _bagTrans.GetChild(i).GetChild(0).GetChild(0).GetComponent<Animation>().Stop();
                            }
                        }
                    }

                    for (int i = 0; i < 12; i++)
                    {
                        // A money value of -1 marks an unopened bag; any other value is the amount
                        // already drawn for that bag.
                        if (data["task"][i]["money"].AsInt == -1)
                        {
                            _bagTrans.GetChild(i).GetChild(1).gameObject.SetActive(false);
                            // Listeners are cleared first because Init runs on every enable;
                            // without this, each showing would add another handler and one tap
                            // would open the bag several times.
                            _bagTrans.GetChild(i).GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
                            // A C# for loop shares one i among all closures, so without this copy
                            // every handler would see i after the loop ends (12).
                            var temp = i;
                            _bagTrans.GetChild(i).GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                                {
                                    OnClickOpen(temp);
                                });
                        }
                        else
                        {
                            // Stopped so an opened bag no longer counts as openable, even if the
                            // loop above just started its animation.
                            _bagTrans.GetChild(i).GetChild(0).GetChild(0).GetComponent<Animation>().Stop();
                            _bagTrans.GetChild(i).GetChild(0).gameObject.SetActive(false);
                            _bagTrans.GetChild(i).GetChild(1).gameObject.SetActive(true);
                            // The rich-text size markup for the currency suffix is added only
                            // outside Check 1 mode.
                            _bagTrans.GetChild(i).GetChild(1).GetChild(1).GetComponent<Text>().text = (string)(data["task"][i]["money"]) + (Singleton<ApplicationData>.Instance.Check == 1 ? "" : "<size=24>元</size>");
                            // is_double 1 means the bag is finished: the status uses colors[2] and
                            // the result button is disabled. Disabling keeps its listeners but
                            // stops any clicks.
                            if (data["task"][i]["is_double"].AsInt == 1)
                            {
                                _bagTrans.GetChild(i).GetChild(1).GetChild(2).GetComponent<Text>().color = colors[2];
                                if (Singleton<ApplicationData>.Instance.Check == 1)
                                {
                                    _bagTrans.GetChild(i).GetChild(1).GetChild(2).GetComponent<Text>().text = "已领取";
                                }
                                else
                                {
                                    _bagTrans.GetChild(i).GetChild(1).GetChild(2).GetComponent<Text>().text = "已翻倍";
                                }
                                _bagTrans.GetChild(i).GetChild(1).GetComponent<Button>().enabled = false;
                            }
                            else
                            {
                                _bagTrans.GetChild(i).GetChild(1).GetComponent<Button>().enabled = true;
                                var j = i;
                                _bagTrans.GetChild(i).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
                                _bagTrans.GetChild(i).GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                                {
                                    OnClickDouble(j);
                                });
                                // double_num 0 means the bag was never doubled (colors[0]); any
                                // other value means it can be doubled again (colors[1]).
                                if (data["task"][i]["double_num"].AsInt == 0)
                                {
                                    _bagTrans.GetChild(i).GetChild(1).GetChild(2).GetComponent<Text>().color = colors[0];
                                    _bagTrans.GetChild(i).GetChild(1).GetChild(2).GetComponent<Text>().text = "点击翻倍";
                                }
                                else
                                {
                                    _bagTrans.GetChild(i).GetChild(1).GetChild(2).GetComponent<Text>().color = colors[1];
                                    _bagTrans.GetChild(i).GetChild(1).GetChild(2).GetComponent<Text>().text = "再翻倍";
                                }
                            }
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
    /// Maps the count to the number of unlocked bags using fixed thresholds, and also recolors the
    /// markers. For level 14, the first test that passes is level &gt;= 13, so j is 9 and markers 0
    /// to 8 turn yellow. Levels below 2 give 0, and 20 or more give 12.
    /// </summary>
    int LevelToIndex(int level)
    {
        int j = 0;
        if (level >= 20)
        {
            j = 12;
        }
        else if (level >= 18)
        {
            j = 11;
        }
        else if (level >= 15)
        {
            j = 10;
        }
        else if (level >= 13)
        {
            j = 9;
        }
        else if (level >= 12)
        {
            j = 8;
        }

        else if (level >= 11)
        {
            j = 7;
        }
        else if (level >= 10)
        {
            j = 6;
        }
        else if (level >= 8)
        {
            j = 5;
        }
        else if (level >= 6)
        {
            j = 4;
        }
        else if (level >= 4)
        {
            j = 3;
        }
        else if (level >= 3)
        {
            j = 2;
        }
        else if (level >= 2)
        {
            j = 1;
        }

        // Markers below j turn yellow and show their child; the rest turn white and hide it. This
        // loop needs twelve children under pointTrans.
        for (int i = 0; i < 12; i++)
        {
            if (i < j)
            {
                pointTrans.GetChild(i).GetComponent<Text>().color = Color.yellow;
                pointTrans.GetChild(i).GetChild(0).gameObject.SetActive(true);

            }
            else
            {
                pointTrans.GetChild(i).GetComponent<Text>().color = Color.white;
                pointTrans.GetChild(i).GetChild(0).gameObject.SetActive(false);
            }
        }
        return j;
    }

    /// <summary>
    /// Opens one unlocked bag. In Check 1 mode the draw request goes out at once; otherwise it is
    /// sent only from the callback run after the reward video. Both paths turn the bag into its
    /// result view and then call refresh.
    /// </summary>
    void OnClickOpen(int index)
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        // The playing animation is the only unlock check on the client; Init plays animations only
        // for bags below the unlocked count.
        if (!_bagTrans.GetChild(index).GetChild(0).GetChild(0).GetComponent<Animation>().isPlaying)
        {
            MonoSingleton<DialogPanel>.Instance.showDialog("正确题数不够，去答题！");
            return;
        }
        if (Singleton<ApplicationData>.Instance.Check == 1)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("uid", Singleton<ApplicationData>.Instance.UID);
            dic.Add("click_pos", index.ToString());
            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "ad_task/draw", dic, (apiRequest, isSuccess, responseText) =>
                {
                    if (isSuccess)
                    {
                        var json = JSON.Parse(responseText);
                        JSONNode data = json["data"];
                        _bagTrans.GetChild(index).GetChild(0).GetChild(0).GetComponent<Animation>().Stop();
                        _bagTrans.GetChild(index).GetChild(0).gameObject.SetActive(false);
                        _bagTrans.GetChild(index).GetChild(1).gameObject.SetActive(true);
                        // COIN is increased before refresh so that, in Check 1 mode, the reloaded
                        // coin text already includes this draw.
                        Singleton<ApplicationData>.Instance.COIN += (int)data["money"];
                        _bagTrans.GetChild(index).GetChild(1).GetChild(1).GetComponent<Text>().text = (string)(data["money"]) + (Singleton<ApplicationData>.Instance.Check == 1 ? "" : "<size=24>元</size>");
                        if (Singleton<ApplicationData>.Instance.Check == 1)
                        {
                            _bagTrans.GetChild(index).GetChild(1).GetChild(2).GetComponent<Text>().color = colors[2];
                            _bagTrans.GetChild(index).GetChild(1).GetChild(2).GetComponent<Text>().text = "已领取";
                            _bagTrans.GetChild(index).GetChild(1).GetComponent<Button>().enabled = false;
                        }
                        else
                        {
                            _bagTrans.GetChild(index).GetChild(1).GetChild(2).GetComponent<Text>().color = colors[0];
                            _bagTrans.GetChild(index).GetChild(1).GetChild(2).GetComponent<Text>().text = "点击翻倍";
                            // Cleared before binding so the result button calls OnClickDouble for
                            // this bag only once.
                            _bagTrans.GetChild(index).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
                            _bagTrans.GetChild(index).GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                                {
                                    OnClickDouble(index);
                                });
                        }
                        refresh();
                    }
                    else
                    {
                        Debug.LogError("APIRquest Error");
                    }
                });
        }
        else
        {
            NativeHelper.OnShowRewardVideo();
            // Everything below runs in the assigned callback, so no request is sent before the
            // video is closed.
            MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
            {
                Dictionary<string, string> videoDic = new Dictionary<string, string>();
                videoDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
                videoDic.Add("type", "15");
                videoDic.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
                videoDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
                // Range excludes its int maximum, so rand is 10 to 99 and the prefix is a
                // six-digit number. The code string is that number, then the EncryptString result,
                // then rand as two plain digits at the end.
                var rand = UnityEngine.Random.Range(10, 100);
                videoDic.Add("code", UnityEngine.Random.Range(100000, 1000000) + UtilTools.EncryptString("sb15" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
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

                // The draw request goes out right after video/in without waiting for its callback,
                // so the two requests are not ordered.
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("uid", Singleton<ApplicationData>.Instance.UID);
                dic.Add("click_pos", index.ToString());
                APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "ad_task/draw", dic, (apiRequest, isSuccess, responseText) =>
                    {
                        if (isSuccess)
                        {
                            var json = JSON.Parse(responseText);
                            JSONNode data = json["data"];
                            _bagTrans.GetChild(index).GetChild(0).GetChild(0).GetComponent<Animation>().Stop();
                            _bagTrans.GetChild(index).GetChild(0).gameObject.SetActive(false);
                            _bagTrans.GetChild(index).GetChild(1).gameObject.SetActive(true);
                            Singleton<ApplicationData>.Instance.COIN += (int)data["money"];
                            _bagTrans.GetChild(index).GetChild(1).GetChild(1).GetComponent<Text>().text = (string)(data["money"]) + (Singleton<ApplicationData>.Instance.Check == 1 ? "" : "<size=24>元</size>");
                            if (Singleton<ApplicationData>.Instance.Check == 1)
                            {
                                _bagTrans.GetChild(index).GetChild(1).GetChild(2).GetComponent<Text>().color = colors[2];
                                _bagTrans.GetChild(index).GetChild(1).GetChild(2).GetComponent<Text>().text = "已领取";
                                _bagTrans.GetChild(index).GetChild(1).GetComponent<Button>().enabled = false;
                            }
                            else
                            {
                                _bagTrans.GetChild(index).GetChild(1).GetChild(2).GetComponent<Text>().text = "点击翻倍";
                                _bagTrans.GetChild(index).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
                                _bagTrans.GetChild(index).GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                                    {
                                        OnClickDouble(index);
                                    });
                            }
                            // Set after the branch, so the status ends with colors[0] whichever
                            // branch ran.
                            _bagTrans.GetChild(index).GetChild(1).GetChild(2).GetComponent<Text>().color = colors[0];
                            refresh();
                        }
                        else
                        {
                            Debug.LogError("APIRquest Error");
                        }
                    });

            };
        }

    }

    /// <summary>
    /// Doubles one opened bag after a reward video. In the callback it reports the video with type
    /// 16, then asks ad_task/double for the new amount. The amount replaces the shown value, is
    /// added to COIN, and the reply decides whether another double is allowed.
    /// </summary>
    void OnClickDouble(int index)
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowRewardVideo();
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
        {
            Dictionary<string, string> videoDic = new Dictionary<string, string>();
            videoDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
            videoDic.Add("type", "16");
            videoDic.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            videoDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            var rand = UnityEngine.Random.Range(10, 100);
            videoDic.Add("code", UnityEngine.Random.Range(100000, 1000000) + UtilTools.EncryptString("sb16" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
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
            dic.Add("uid", Singleton<ApplicationData>.Instance.UID);
            dic.Add("click_pos", index.ToString());
            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "ad_task/double", dic, (apiRequest, isSuccess, responseText) =>
                {
                    if (isSuccess)
                    {
                        var json = JSON.Parse(responseText);
                        JSONNode data = json["data"];
                        // num becomes the shown amount and is also added to COIN.
                        _bagTrans.GetChild(index).GetChild(1).GetChild(1).GetComponent<Text>().text = (string)(data["num"]) + (Singleton<ApplicationData>.Instance.Check == 1 ? "" : "<size=24>元</size>");
                        Singleton<ApplicationData>.Instance.COIN += (int)data["num"];
                        // is_double 0 keeps the button active for another double; any other value
                        // finishes the bag and disables its button.
                        if (data["is_double"].AsInt == 0)
                        {
                            _bagTrans.GetChild(index).GetChild(1).GetChild(2).GetComponent<Text>().color = colors[1];
                            _bagTrans.GetChild(index).GetChild(1).GetChild(2).GetComponent<Text>().text = "再翻倍";
                        }
                        else
                        {
                            _bagTrans.GetChild(index).GetChild(1).GetChild(2).GetComponent<Text>().color = colors[2];
                            _bagTrans.GetChild(index).GetChild(1).GetChild(2).GetComponent<Text>().text = "已翻倍";
                            _bagTrans.GetChild(index).GetChild(1).GetComponent<Button>().enabled = false;
                        }
                        refresh();
                    }
                    else
                    {
                        Debug.LogError("APIRquest Error");
                    }
                });
        };
    }

    /// <summary>
    /// Reloads both balances after a draw or double; it matches OnRefreshUserInfo.
    /// </summary>
    void refresh()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "core/gold_and_cash", dic, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    var json = JSON.Parse(responseText);
                    JSONNode data = json["data"];
                    cashText.text = (string)data["cash"] + "元";
                    coinText.text = Singleton<ApplicationData>.Instance.Check == 1 ? Singleton<ApplicationData>.Instance.COIN.ToString() : (string)data["gold"];
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });
    }

}
