/*
 * Runs the daily red-packet panel. Each time the panel is enabled it asks the server for today's
 * state, then shows one of three views: the new-user packet, the single unopened packet, or the
 * four-packet grid. Opening a packet either calls red_packet/today at once, or first shows a
 * reward video and makes the claim from the onVideoCloseAction callback. That callback also
 * reports the view to video/in with a type of 8, 9 or 10. Each grid packet's server id is written
 * into its child object's name, and later claim and double requests read the id back from that
 * name.
 */
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class EveryDayRedBagPanel : MonoBehaviour 
{
	private Button _closeBtn;
	private Button _openBtn;
	private Button _openFourBtn;

	private Transform _oneunopenObj;
	private Transform _fourbagObj;

	private Transform _firstBagTrans;

	/// <summary>
	/// Set from the server's is_video flag in Init. It stays false until the check_today reply
	/// arrives, so a click before then takes the direct claim path in OnClickOpen.
	/// </summary>
	private bool is_video = false;

	/// <summary>
	/// Tints for the doubling label. The first two are the same 0.8-alpha white; doubledColor is
	/// 0.3 alpha and dims packets that can no longer be doubled.
	/// </summary>
	private Color doubleColor = new Color(255/255f,255/255f,255/255f,0.8f);
	private Color doubleAgainColor = new Color(255/255f,255/255f,255/255f,0.8f);
	private Color doubledColor = new Color(255/255f,255/255f,255/255f,0.3f);

	private void Start()
	{
		// Children are found by path. If unopen, four, firstBag, close or unopen/Image/Text (2) is
		// renamed in the hierarchy, Find returns null and GetComponent throws.
		_closeBtn = transform.Find("close").GetComponent<Button>();
		_openBtn = transform.Find("unopen").GetComponent<Button>();
		_openFourBtn = transform.Find("unopen/Image/Text (2)").GetComponent<Button>();
		_oneunopenObj = transform.Find("unopen");
		_fourbagObj = transform.Find("four");
		_firstBagTrans = transform.Find("firstBag");
		
		_closeBtn.onClick.AddListener(ClickClose);
		_openBtn.onClick.AddListener(OnClickOpen);
		_openFourBtn.onClick.AddListener(ClickOpenFour);
	}

	/// <summary>
	/// Runs on every activation, so the panel reloads from the server each time it is reopened. On
	/// the first activation Unity calls OnEnable before Start, so Init runs before the fields are
	/// assigned; only its response callback reads them.
	/// </summary>
	private void OnEnable()
	{
		Init();
	}

	/// <summary>
	/// 初始化当天红包
	/// </summary>
	private void Init()
	{
		Dictionary<string,string> dic = new Dictionary<string, string>();
		dic.Add("uid",Singleton<ApplicationData>.Instance.UID);
		
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "red_packet/check_today", dic, (apiRequest, isSuccess, responseText) =>
		{
			if (isSuccess)
			{
				JSONNode json = JSON.Parse(responseText);
				JSONNode data = json["data"];
				//是否显示新手红包   剩余时间等参数
				if (mainPanel.Instance.songQueue.Count > 0)
				{
					MonoSingleton<AudioManager>.Instance.StopMp3(mainPanel.Instance.songQueue.Peek());
				}
				
				if (data["is_new"].AsBool)
				{
					_firstBagTrans.gameObject.SetActive(true);
					// The listener is removed before it is added, so repeated OnEnable calls do
					// not stack duplicate OnClickOpen handlers on the new-user button.
					_firstBagTrans.GetChild(1).GetChild(2).GetComponent<Button>().onClick.RemoveListener(OnClickOpen);
					_firstBagTrans.GetChild(1).GetChild(2).GetComponent<Button>().onClick.AddListener(OnClickOpen);
					// SetLoops(-1) makes an endless yoyo pulse. The IsTweening check keeps each
					// reopen from starting another one on the same transform.
					if (!DOTween.IsTweening(_firstBagTrans.GetChild(1).GetChild(2).transform))
						_firstBagTrans.GetChild(1).GetChild(2).transform.DOScale(1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
				}
				else
				{
					_firstBagTrans.gameObject.SetActive(false);
					// A true status means today's single packet has already been claimed, so the
					// grid is shown and filled instead.
					if (data["status"].AsBool)
					{
						//红包已领取 显示四个红包
						_oneunopenObj.gameObject.SetActive(false);
						_fourbagObj.gameObject.SetActive(true);
						ShowFourBagInfo();
					}
					else
					{
						_oneunopenObj.gameObject.SetActive(true);
						_fourbagObj.gameObject.SetActive(false);
					}
				}

				// When is_video is 1, OnClickOpen plays a video before claiming; any other value
				// claims directly.
				if (data["is_video"].AsInt == 1)
				{
					is_video = true;
				}
				else
				{
					is_video = false;
				}
			}
		});
		
	}

	/// <summary>
	/// 查询四个红包是否领取  或者更新已领取未领取状态
	/// </summary>
	private void ShowFourBagInfo()
	{
		Dictionary<string,string> dic = new Dictionary<string, string>();
		dic.Add("uid",Singleton<ApplicationData>.Instance.UID);
		
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "red_packet/info", dic, (apiRequest, isSuccess, responseText) =>
		{
			if (isSuccess)
			{
				JSONNode json = JSON.Parse(responseText);
				JSONNode data = json["data"];

				// Response entry k maps to grid child k+2. With four entries, i runs 2..5 and
				// reads data[0]..data[3]. The grid must have at least data.Count+2 children, or
				// GetChild throws.
				for (int i = 2; i < data.Count+2; i++)
				{
					// The entry's list value becomes the child's name. CloseCallGet later sends
					// obj.name, and CloseCallDouble sends its parent's name, as r_id.
					_fourbagObj.GetChild(i).name = data[i - 2]["list"];
					//0 取消  1 为冻结  2 为冻结未翻倍 3 冻结已翻倍
					switch (data[i-2]["status"].AsInt)
					{
						//领取
						case 1:
							// Status 1: the award panel is hidden and the whole packet becomes a
							// button that shows a video and then claims through CloseCallGet.
							// Statuses other than 1, 2 and 3 leave the child as it was.
							_fourbagObj.GetChild(i).GetChild(1).gameObject.SetActive(false);

							Button btn = _fourbagObj.GetChild(i).GetComponent<Button>();
							btn.onClick.RemoveAllListeners();
							// btn is declared inside the loop body, so each closure captures its
							// own packet's button. RemoveAllListeners first keeps repeated
							// refreshes from stacking handlers.
							btn.onClick.AddListener(() =>
							{
							NativeHelper.OnShowRewardVideo();
							MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
								{
									CloseCallGet(btn.gameObject);
								};
							});
							break;
						//冻结  可领取
						case 2:
							// Status 2: DOFade(0, 0) hides the packet image at once and the award
							// panel shows the amount. A double_num of 0 picks the first-doubling
							// label; any other value picks the again label.
							_fourbagObj.GetChild(i).GetComponent<Image>().DOFade(0, 0);
							_fourbagObj.GetChild(i).GetChild(1).gameObject.SetActive(true);
							_fourbagObj.GetChild(i).GetChild(1).GetChild(0).GetComponent<Text>().text =
								data[i - 2]["award"] + "<size=24>元</size>";
								if (data[i - 2]["double_num"].AsInt == 0)
								{
								_fourbagObj.GetChild(i).GetChild(1).GetChild(2).GetComponent<Text>().text = "点击翻倍";
									_fourbagObj.GetChild(i).GetChild(1).GetChild(2).GetComponent<Text>().color = doubleColor;
								}
								else
								{
								_fourbagObj.GetChild(i).GetChild(1).GetChild(2).GetComponent<Text>().text = "再次翻倍";
									_fourbagObj.GetChild(i).GetChild(1).GetChild(2).GetComponent<Text>().color = doubleAgainColor;
								}
								
								// The double button is the award panel, child 1. CloseCallDouble
								// therefore reads r_id from that panel's parent, which is the
								// named grid child.
								Button doubleBtn = _fourbagObj.GetChild(i).GetChild(1).GetComponent<Button>();
								doubleBtn.onClick.RemoveAllListeners();
								doubleBtn.onClick.AddListener(() =>
								{
									ClickDouble(doubleBtn.gameObject);
								});
							
							break;
						//冻结  已翻倍
						case 3:
							// Status 3 shows the same award view with the dimmed label and adds no
							// listener, so the packet cannot be doubled again.
							_fourbagObj.GetChild(i).GetComponent<Image>().DOFade(0, 0);
							_fourbagObj.GetChild(i).GetChild(1).gameObject.SetActive(true);
							_fourbagObj.GetChild(i).GetChild(1).GetChild(0).GetComponent<Text>().text =
								data[i - 2]["award"] + "<size=24>元</size>";
							_fourbagObj.GetChild(i).GetChild(1).GetChild(2).GetComponent<Text>().text = "已翻倍";
							_fourbagObj.GetChild(i).GetChild(1).GetChild(2).GetComponent<Text>().color = doubledColor;

							break;
					}
				}
			}
		});
	}

	private void ClickDouble(GameObject obj)
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		// The doubling request is made only from the callback stored in onVideoCloseAction, not
		// here.
		NativeHelper.OnShowRewardVideo();
		MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
		{
			CloseCallDouble(obj);
		};
	}

	private void CloseCallDouble(GameObject obj)
	{
		// Reports the view to video/in with type 8, then requests the doubling. The two requests
		// do not wait for each other, and a failed report is only logged.
		Dictionary<string, string> videoDic = new Dictionary<string, string>();
		videoDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
		videoDic.Add("type", "8");
		videoDic.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
		videoDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
	
		// rand is two digits, 10–99, and goes both into the encrypted string and after it. The
		// code is a six-digit random number (100000–999999), then the EncryptString result, then
		// rand, for example 482913 + result + 57.
		int rand = Random.Range(10, 100);
		videoDic.Add("code",
			Random.Range(100000, 1000000) + UtilTools.EncryptString("sb8" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", videoDic, (apiRequest, isSuccess, responseText) =>
		{
			if (!isSuccess)
			{
				Debug.LogError("APIRquest Error");
			}
		});
		
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("uid", Singleton<ApplicationData>.Instance.UID);
		dic.Add("r_id", obj.transform.parent.name);

		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "red_packet/double_four", dic, (apiRequest, isSuccess, responseText) =>
		{
			if (isSuccess)
			{
				JSONNode json = JSON.Parse(responseText);
				JSONNode data = json["data"];

				obj.transform.GetChild(0).GetComponent<Text>().text = data["award"] + "<size=24>元</size>";
				// All listeners are cleared first and one is added back only when double is not 1.
				// A fully doubled packet therefore ends up with no click action.
				obj.transform.GetComponent<Button>().onClick.RemoveAllListeners();
				
				if (data["double"].AsInt == 1)
				{
					obj.transform.GetChild(2).GetComponent<Text>().text = "已翻倍";
					obj.transform.GetChild(2).GetComponent<Text>().color = doubledColor;
				}
				else
				{
					obj.transform.GetChild(2).GetComponent<Text>().text = "再次翻倍";
					obj.transform.GetChild(2).GetComponent<Text>().color = doubleAgainColor;
					obj.transform.GetComponent<Button>().onClick.AddListener(() =>
					{
						ClickDouble(obj);
					});
				}
			}
		});
	}
	//封顶滑隔日领取     观看广告回调
	private void CloseCallGet(GameObject obj)
	{
		// Same video/in report as CloseCallDouble, but with type 9. The claim's r_id is the grid
		// child's own name.
		Dictionary<string, string> videoDic = new Dictionary<string, string>();
		videoDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
		videoDic.Add("type", "9");
		videoDic.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
		videoDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
		int rand = Random.Range(10, 100);
		videoDic.Add("code",
			Random.Range(100000, 1000000) + UtilTools.EncryptString("sb9" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", videoDic, (apiRequest, isSuccess, responseText) =>
		{
			if (!isSuccess)
			{
				Debug.LogError("APIRquest Error");
			}
		});

		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("uid", Singleton<ApplicationData>.Instance.UID);
		dic.Add("r_id", obj.name);

		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "red_packet/get", dic, (apiRequest, isSuccess, responseText) =>
		{
			if (isSuccess)
			{
				JSONNode json = JSON.Parse(responseText);
				JSONNode data = json["data"];

				// On success the child takes on the status-2 look with the first-doubling label,
				// exactly as ShowFourBagInfo would draw it.
				obj.GetComponent<Image>().DOFade(0, 0);
				obj.transform.GetChild(1).gameObject.SetActive(true);
				obj.transform.GetChild(1).GetChild(0).GetComponent<Text>().text =
					data["award"] + "<size=24>元</size>";
				obj.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "点击翻倍";
				obj.transform.GetChild(1).GetChild(2).GetComponent<Text>().color = doubleColor;
				
				obj.transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
				obj.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(()=>
				{
					ClickDouble(obj.transform.GetChild(1).gameObject);
					// After ClickDouble the handler clears the panel's listeners, so a second tap
					// while the video is playing does nothing. CloseCallDouble may add one back.
					obj.transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
				});
			}
		});
	}
	//普通关闭按钮
	private void ClickClose()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		// Fires the refresh event, hides the panel, and resumes the queued song only if the
		// sibling mainPanel is active and its queue is not empty.
		MonoSingleton<EventManager>.Instance.Send("refresh");
		
		gameObject.SetActive(false);
		if (transform.parent.Find("mainPanel").gameObject.activeInHierarchy && mainPanel.Instance.songQueue.Count > 0)
		{
			MonoSingleton<AudioManager>.Instance.PlayMp3(mainPanel.Instance.songQueue.Peek());
		}
	}

	private void OnClickOpen()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		// A user who is not logged in is sent to WeChat login. The callback only sets isLogin, so
		// nothing is claimed and the user has to tap again.
		if (Singleton<ApplicationData>.Instance.isLogin == (int)IsLogin.NOT)
		{
			//获取UID
			NativeHelper.OnWeChatLogin();
			MonoSingleton<NativeHelperCallBack>.Instance.onWechatLoginAction = () =>
			{
				Singleton<ApplicationData>.Instance.isLogin = (int)IsLogin.YES;
			};
		}
		else
		{
			if (is_video)
			{
				NativeHelper.OnShowRewardVideo();
				// With is_video set, the claim is made by CloseCallToday through the
				// onVideoCloseAction callback.
				MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = CloseCallToday;
			}
			else
			{
				Dictionary<string,string> dic = new Dictionary<string, string>();
				dic.Add("uid",Singleton<ApplicationData>.Instance.UID);
				
				APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "red_packet/today", dic, (apiRequest, isSuccess, responseText) =>
				{
					if (isSuccess)
					{
						JSONNode json = JSON.Parse(responseText);
						// Code 300 shows the server's message, closes the panel and resumes the
						// song the way ClickClose does.
						if (json["code"].AsInt == 300)
						{
							MonoSingleton<DialogPanel>.Instance.showDialog(json["message"]);
							gameObject.SetActive(false);
							if (transform.parent.Find("mainPanel").gameObject.activeInHierarchy && mainPanel.Instance.songQueue.Count > 0)
							{
								MonoSingleton<AudioManager>.Instance.PlayMp3(mainPanel.Instance.songQueue.Peek());
							}
						}
						else
						{
							JSONNode data = json["data"];
						
							// On success the new-user packet is hidden and the single packet's
							// image is faded out to show the award amount.
							_firstBagTrans.gameObject.SetActive(false);
							_oneunopenObj.gameObject.SetActive(true);
							_oneunopenObj.GetComponent<Image>().DOFade(0, 0);
							_oneunopenObj.GetChild(1).gameObject.SetActive(true);
						
							_oneunopenObj.GetChild(1).GetChild(0).GetComponent<Text>().text = data["award"] + "<size=36>元</size>";
						}
					}
				});
			}

			
		}
	}
	//每日小红包领取
	private void CloseCallToday()
	{
		// Reports the view with type 10, then makes the same today claim and handles the reply the
		// same way as the direct path in OnClickOpen.
		Dictionary<string, string> videoDic = new Dictionary<string, string>();
		videoDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
		videoDic.Add("type", "10");
		videoDic.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
		videoDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
		int rand = Random.Range(10, 100);
		videoDic.Add("code",
			Random.Range(100000, 1000000) + UtilTools.EncryptString("sb10" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", videoDic, (apiRequest, isSuccess, responseText) =>
		{
			if (!isSuccess)
			{
				Debug.LogError("APIRquest Error");
			}
		});
		
		Dictionary<string,string> dic = new Dictionary<string, string>();
		dic.Add("uid",Singleton<ApplicationData>.Instance.UID);
		
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "red_packet/today", dic, (apiRequest, isSuccess, responseText) =>
		{
			if (isSuccess)
			{
				JSONNode json = JSON.Parse(responseText);
				if (json["code"].AsInt == 300)
				{
					MonoSingleton<DialogPanel>.Instance.showDialog(json["message"]);
					gameObject.SetActive(false);
					if (transform.parent.Find("mainPanel").gameObject.activeInHierarchy && mainPanel.Instance.songQueue.Count > 0)
					{
						MonoSingleton<AudioManager>.Instance.PlayMp3(mainPanel.Instance.songQueue.Peek());
					}
				}
				else
				{
					JSONNode data = json["data"];
					
					_firstBagTrans.gameObject.SetActive(false);
					_oneunopenObj.gameObject.SetActive(true);
					_oneunopenObj.GetComponent<Image>().DOFade(0, 0);
					_oneunopenObj.GetChild(1).gameObject.SetActive(true);
					
					_oneunopenObj.GetChild(1).GetChild(0).GetComponent<Text>().text = data["award"] + "<size=36>元</size>";
				}
			}
		});
	}

	/// <summary>
	/// 点击开启四红包
	/// </summary>
	private void ClickOpenFour()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		// Switches to the grid and loads it without calling check_today again.
		_fourbagObj.gameObject.SetActive(true);
		_oneunopenObj.gameObject.SetActive(false);
		ShowFourBagInfo();
	}
}
