/*
 * Runs a withdrawal screen for a game account. Init fetches "tuixy/info" on enable and after most
 * server actions, then fills the balances, the progress slider, the price toggles, the draw reward
 * labels and a timed withdrawal-chance banner. A toggle choice sets selectCount. OnClickTixian and
 * OnClickDrawTixian copy an amount into sureCount, check login and balance, then open either the
 * video dialog for 0.3 or, through "tuixy/share_info", a level-limit or invite dialog whose button
 * can lead to OnClickSure. The draw sub-panel asks "gecai/chou" for a result, Move animates it,
 * and Update counts down the shared time field that several responses overwrite.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class tixianPanel : MonoBehaviour
{
	private Button recordBtn;

	private Button tixianBtn;

	/// <summary>
	/// Sprites for the withdraw dialog's main button: index 0 when enough friends have helped,
	/// index 1 when more invites are needed.
	/// </summary>
	public Sprite[] btnTipsSprites;

	private Button settingBtn;

	private Button inviteBtn;

	private Button recordCloseBtn;

	private Button tixianCloseBtn;

	private Button sureBtn;

	private Button convertBtn;

	private Text moneyText;

	private Text coinText;

	private Text tipsText;

	private Image btnTipsImage;

	private Text tixianCountText;

	private Text levelCountText;

	private Text videoCountText;

	private Transform contentTrans;

	private Transform toggleTrans;

	private GameObject recordItem;

	private GameObject recordObj;

	private GameObject tixianObj;

	private GameObject nextObj;

	private GameObject tixianChanceItemObj;

	private GameObject convertObj;

	private Text convertCountText;

	private Button sureConvertBtn;

	private Button convertCloseBtn;

	private GameObject tipsObj;

	private Button tipsCloseBtn;

	private Button continueBtn;

	private Text haichaText;

	private GameObject drawObj;

	private Button drawBtn;

	private Button drawCloseBtn;

	private GameObject drawChanceObj;

	private GameObject drawCoinObj;

	/// <summary>
	/// Sprites for the next-withdrawal and chance-banner buttons; indexes 0, 1 and 3 are read here.
	/// </summary>
	public Sprite[] tixianBtnSprite;

	private GameObject settingObj;

	private Button drawChanceCloseBtn;

	private Text drawChanceCounttext;

	private Button drawChanceWaitbtn;

	private Button drawChanceTixianBtn;

	private Button drawCoinCloseBtn;

	private Text drawCoinCountText;

	private Button drawCoinGetBtn;

	private Button settingBackBtn;

	private Image avatarImg;

	private Text nameText;

	private Text IDText;

	private Button xieyiBtn;

	private Button yinsiBtn;

	/// <summary>
	/// The eight draw boxes, in the order the mask visits them. Each name must parse as int,
	/// because draw matches it against the server's "kill" value.
	/// </summary>
	public RectTransform[] boxList;

	/// <summary>
	/// Highlight that Move tweens from box to box.
	/// </summary>
	public RectTransform mask;

	/// <summary>
	/// Draw reward slots; Init writes the "zhuanpan" entries into child 1 of each, so there must be
	/// at least as many slots as entries.
	/// </summary>
	public Transform[] rewardList;

	/// <summary>
	/// Seconds left on the current withdrawal chance. Update lowers it every frame, and Init, draw
	/// and OnClickTixianChance overwrite it with server values.
	/// </summary>
	private float time = 600f;

	private Text drawTimeText;

	/// <summary>
	/// Lets Update call Init only once after time runs out; Init sets it back to true whenever it
	/// receives a positive end_time.
	/// </summary>
	private bool istimeout = true;

	/// <summary>
	/// Balances from the last successful Init. OnClickTixian, OnClickDrawTixian and OnClickConvert
	/// check against them without asking the server again.
	/// </summary>
	private float cash;

	private int coin;

	/// <summary>
	/// Amount of the chosen toggle, parsed from its name; OnEnable resets it to 0.3.
	/// </summary>
	private float selectCount;

	/// <summary>
	/// The amount OnClickSure withdraws: selectCount from OnClickTixian, drawCount from
	/// OnClickDrawTixian.
	/// </summary>
	private float sureCount;

	/// <summary>
	/// Videos needed for and already watched toward the 0.3 withdrawal, as reported by Init.
	/// </summary>
	private int needVideoCount;

	private int hasVideoCount;

	private GameObject levelObj;

	private Button levelCloseBtn;

	private Button playBtn;

	private Text levelDesText;

	private GameObject videoObj;

	private Button videoCloseBtn;

	private Button videoBtn;

	private Text videoDesText;

	/// <summary>
	/// Set while a draw request or its animation is running, so OnClickDraw ignores extra taps.
	/// </summary>
	private bool isdrawing;

	/// <summary>
	/// Whether the current chance has already been drawn; it picks which of the two countdown texts
	/// Update writes.
	/// </summary>
	private bool isHasDraw;

	/// <summary>
	/// Finds every widget by a fixed path under this transform, so renaming or moving a child in
	/// the prefab breaks the lookup here. It then wires the fixed button listeners. Buttons whose
	/// action depends on server state are rewired later by Init and the withdraw methods.
	/// </summary>
	private void Awake()
	{
		recordBtn = transform.Find("Scroll View/Viewport/Content/middle/record").GetComponent<Button>();
		tixianBtn = transform.Find("Scroll View/Viewport/Content/middle/tixian").GetComponent<Button>();
		inviteBtn = transform.Find("Scroll View/Viewport/Content/title/share").GetComponent<Button>();
		recordCloseBtn = transform.Find("record/Image/close").GetComponent<Button>();
		tixianCloseBtn = transform.Find("tixian/Image/close").GetComponent<Button>();
		sureBtn = transform.Find("tixian/Image/Button").GetComponent<Button>();
		levelCloseBtn = transform.Find("tixian1/Image/close").GetComponent<Button>();
		playBtn = transform.Find("tixian1/Image/Button").GetComponent<Button>();
		videoCloseBtn = transform.Find("tixian2/Image/close").GetComponent<Button>();
		videoBtn = transform.Find("tixian2/Image/Button").GetComponent<Button>();
		videoDesText = transform.Find("tixian2/Image/Text (3)").GetComponent<Text>();
		videoCountText = transform.Find("tixian2/Image/count").GetComponent<Text>();
		drawObj = transform.Find("draw").gameObject;
		drawBtn = transform.Find("draw/grid/draw").GetComponent<Button>();
		drawCloseBtn = transform.Find("draw/close").GetComponent<Button>();
		settingBtn = transform.Find("Scroll View/Viewport/Content/title/setting").GetComponent<Button>();
		moneyText = transform.Find("Scroll View/Viewport/Content/top/cash").GetComponent<Text>();
		coinText = transform.Find("Scroll View/Viewport/Content/top/coin").GetComponent<Text>();
		convertBtn = transform.Find("Scroll View/Viewport/Content/top/convert").GetComponent<Button>();
		convertObj = transform.Find("convert").gameObject;
		convertCountText = transform.Find("convert/count").GetComponent<Text>();
		sureConvertBtn = transform.Find("convert/sure").GetComponent<Button>();
		convertCloseBtn = transform.Find("convert/close").GetComponent<Button>();
		tipsText = transform.Find("tixian/Image/Text (3)").GetComponent<Text>();
		btnTipsImage = transform.Find("tixian/Image/Button").GetComponent<Image>();
		tixianCountText = transform.Find("tixian/Image/count").GetComponent<Text>();
		levelCountText = transform.Find("tixian1/Image/count").GetComponent<Text>();
		levelDesText = transform.Find("tixian1/Image/Text (2)").GetComponent<Text>();
		tipsObj = transform.Find("tips").gameObject;
		tipsCloseBtn = transform.Find("tips/close").GetComponent<Button>();
		continueBtn = transform.Find("tips/continue").GetComponent<Button>();
		haichaText = transform.Find("tips/count").GetComponent<Text>();
		drawChanceObj = transform.Find("drawchangce").gameObject;
		drawCoinObj = transform.Find("drawcoin").gameObject;
		settingObj = transform.Find("setting").gameObject;
		drawChanceCloseBtn = transform.Find("drawchangce/close").GetComponent<Button>();
		drawChanceCounttext = transform.Find("drawchangce/count").GetComponent<Text>();
		drawChanceWaitbtn = transform.Find("drawchangce/wait").GetComponent<Button>();
		drawChanceTixianBtn = transform.Find("drawchangce/tiixan").GetComponent<Button>();
		drawCoinCloseBtn = transform.Find("drawcoin/close").GetComponent<Button>();
		drawCoinCountText = transform.Find("drawcoin/count").GetComponent<Text>();
		drawCoinGetBtn = transform.Find("drawcoin/get").GetComponent<Button>();
		settingBackBtn = transform.Find("setting/close").GetComponent<Button>();
		avatarImg = transform.Find("setting/Image/1/Image/avatar").GetComponent<Image>();
		nameText = transform.Find("setting/Image/2/name").GetComponent<Text>();
		IDText = transform.Find("setting/Image/3/id").GetComponent<Text>();
		xieyiBtn = transform.Find("setting/Image/4/xieyi").GetComponent<Button>();
		yinsiBtn = transform.Find("setting/Image/5/yinsi").GetComponent<Button>();
		drawTimeText = transform.Find("draw/time").GetComponent<Text>();
		recordItem = Resources.Load<GameObject>("Prefabs/Items/recordItem");
		recordObj = transform.Find("record").gameObject;
		tixianObj = transform.Find("tixian").gameObject;
		levelObj = transform.Find("tixian1").gameObject;
		videoObj = transform.Find("tixian2").gameObject;
		nextObj = transform.Find("Scroll View/Viewport/Content/nextObj").gameObject;
		tixianChanceItemObj = transform.Find("Scroll View/Viewport/Content/tixianChanceItem").gameObject;
		contentTrans = transform.Find("record/Scroll View/Viewport/Content");
		toggleTrans = transform.Find("Scroll View/Viewport/Content/middle/GameObject");
		recordBtn.onClick.AddListener(OnClickRecord);
		// The main withdraw button always passes "0" as is_chou, which marks a toggle-based
		// withdrawal; the drawn-amount path passes "1".
		tixianBtn.onClick.AddListener(delegate
		{
			OnClickTixian("0");
		});
		recordCloseBtn.onClick.AddListener(OnClickRecordClose);
		tixianCloseBtn.onClick.AddListener(OnClickTixianClose);
		drawBtn.onClick.AddListener(OnClickDraw);
		drawCloseBtn.onClick.AddListener(OnClickCloseDraw);
		inviteBtn.onClick.AddListener(OnClickTitleInvite);
		// Opens settings as an overlay with its back button and sorting override on, the same
		// state the non-Check branch at the end of Awake sets up.
		settingBtn.onClick.AddListener(delegate
		{
			MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
			settingObj.SetActive(true);
			settingBackBtn.gameObject.SetActive(true);
			settingObj.GetComponent<Canvas>().overrideSorting = true;
		});
		settingBackBtn.onClick.AddListener(delegate
		{
			MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
			settingObj.SetActive(false);
		});
		// These two buttons only play the click sound.
		xieyiBtn.onClick.AddListener(delegate
		{
			MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		});
		yinsiBtn.onClick.AddListener(delegate
		{
			MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		});
		drawChanceTixianBtn.onClick.AddListener(OnClickChanceTixian);
		continueBtn.onClick.AddListener(delegate
		{
			NativeHelper.OnShowBanner(false);
			tipsObj.SetActive(false);
			MonoSingleton<bottomPanel>.Instance.GotoOtherPanel(1);
		});
		drawChanceCloseBtn.onClick.AddListener(delegate
		{
			MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
			NativeHelper.OnShowBanner(false);
			drawChanceObj.SetActive(false);
		});
		drawCoinCloseBtn.onClick.AddListener(delegate
		{
			MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
			NativeHelper.OnShowBanner(false);
			drawCoinObj.SetActive(false);
		});
		// Shows a reward video, then reports it as type 20 and asks "gecai/draw_gold". The coin
		// dialog closes only when draw_gold succeeds; its data is read but not used.
		drawCoinGetBtn.onClick.AddListener(delegate
		{
			MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
			NativeHelper.OnShowRewardVideo();
			MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = delegate
			{
				Dictionary<string, string> videoDic = new Dictionary<string, string>
				{
					{ "uid", Singleton<ApplicationData>.Instance.UID },
					{ "type", "20" },
					{ "online_time", Singleton<ApplicationData>.Instance.Time.ToString() },
					{ "kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString() }
				};
				int rand = Random.Range(10, 100);
				// The code has a six-digit random prefix, then EncryptString of the seed text,
				// then the two-digit rand. Random.Range excludes its int upper bound, so the
				// prefix is always six digits and the tail always two. rand appears both inside
				// the hashed text and in the tail.
				videoDic.Add("code", Random.Range(100000, 1000000) + UtilTools.EncryptString("sb20" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
				APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", videoDic, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
				{
					if (!isSuccess)
					{
						Debug.LogError("APIRquest Error");
					}
				}, null);

				// Sent right after the video report, without waiting for it; the two requests
				// finish independently.
				Dictionary<string, string> drawCoin = new Dictionary<string, string>
				{
					{ "uid", Singleton<ApplicationData>.Instance.UID }
				};
				APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "gecai/draw_gold", drawCoin, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
				{
					if (isSuccess)
					{
						_ = JSON.Parse(responseText)["data"];
						NativeHelper.OnShowBanner(false);
						drawCoinObj.SetActive(false);
					}
				}, null);
			};
		});
		drawChanceWaitbtn.onClick.AddListener(delegate
		{
			MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
			NativeHelper.OnShowBanner(false);
			drawChanceObj.SetActive(false);
		});
		levelCloseBtn.onClick.AddListener(delegate
		{
			MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
			levelObj.SetActive(false);
		});
		videoCloseBtn.onClick.AddListener(delegate
		{
			MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
			videoObj.SetActive(false);
			Init();
		});
		playBtn.onClick.AddListener(delegate
		{
			levelObj.SetActive(false);
			MonoSingleton<bottomPanel>.Instance.GotoOtherPanel(1);
		});
		convertBtn.onClick.AddListener(OnClickConvert);
		convertCloseBtn.onClick.AddListener(OnClickConvertClose);
		sureConvertBtn.onClick.AddListener(OnClickSureConvert);
		tipsCloseBtn.onClick.AddListener(OnClickCloseTipsObj);
		// When Check is 1 the settings view stays open as a normal page with no back button and no
		// sorting override; otherwise it starts hidden and opens as an overlay.
		if (Singleton<ApplicationData>.Instance.Check == 1)
		{
			settingObj.SetActive(true);
			settingBackBtn.gameObject.SetActive(false);
			settingObj.GetComponent<Canvas>().overrideSorting = false;
		}
		else
		{
			settingObj.SetActive(false);
			settingBackBtn.gameObject.SetActive(true);
			settingObj.GetComponent<Canvas>().overrideSorting = true;
		}
	}

	/// <summary>
	/// Hooks the first six children of toggleTrans, so that object needs at least six Toggle
	/// children. tog is declared inside the loop, so each delegate captures its own toggle.
	/// </summary>
	private void Start()
	{
		for (int i = 0; i < 6; i++)
		{
			Toggle tog = toggleTrans.GetChild(i).GetComponent<Toggle>();
			tog.onValueChanged.AddListener(delegate(bool isOn)
			{
				OnValueChange(tog, isOn);
			});
		}
	}

	/// <summary>
	/// While time is positive it rewrites both countdown labels every frame. For example, time
	/// 125.7 is cut to 125 and shown as "02:05". Once time reaches zero it hides the banner and
	/// refreshes once through istimeout.
	/// </summary>
	private void Update()
	{
		if (time > 0f)
		{
			time -= Time.deltaTime;
			// After a draw the banner shows the drawn amount from ApplicationData.drawCount with
			// the time left; before a draw it shows only the time left.
			if (isHasDraw)
			{
				tixianChanceItemObj.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "可提现" + Singleton<ApplicationData>.Instance.drawCount + "元，" + FormatTwoTime((int)time) + "分后失效";
			}
			else
			{
				tixianChanceItemObj.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "本次提现机会剩余" + FormatTwoTime((int)time);
			}
			drawTimeText.text = "本次提现机会即将失效" + FormatTwoTime((int)time);
		}
		else
		{
			tixianChanceItemObj.gameObject.SetActive(false);
			if (istimeout)
			{
				istimeout = false;
				Init();
			}
		}
	}

	/// <summary>
	/// Runs for both isOn true and false and parses the name either way, so selectCount ends up
	/// with the toggle that changed last. A name that is not a number throws from float.Parse.
	/// </summary>
	private void OnValueChange(Toggle tog, bool ison)
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		print(tog.gameObject.name);
		selectCount = float.Parse(tog.gameObject.name);
	}

	/// <summary>
	/// Unity runs OnEnable before Start, so on the first enable Start has not added the listeners
	/// yet and the isOn changes here trigger nothing. On later enables they fire OnValueChange.
	/// selectCount is set to 0.3 afterwards, which overrides whatever those callbacks parsed.
	/// </summary>
	private void OnEnable()
	{
		for (int i = 0; i < 6; i++)
		{
			toggleTrans.GetChild(i).GetComponent<Toggle>().isOn = false;
		}
		toggleTrans.GetChild(0).GetComponent<Toggle>().isOn = true;
		selectCount = 0.3f;
		Init();
	}

	/// <summary>
	/// Asks "tuixy/info" for the whole panel state and copies it into the labels and fields. It is
	/// also the refresh step after converting, drawing, withdrawing, logging in and the chance
	/// timing out. On failure it only logs, and the old values stay.
	/// </summary>
	private void Init()
	{
		Dictionary<string, string> reportUid = new Dictionary<string, string>
		{
			{ "uid", Singleton<ApplicationData>.Instance.UID }
		};
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tuixy/info", reportUid, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
		{
			if (isSuccess)
			{
				JSONNode data = JSON.Parse(responseText)["data"];
				moneyText.text = (string)data["cash"];
				coinText.text = (string)data["gold"];
				cash = data["cash"].AsFloat;
				coin = data["gold"].AsInt;
				needVideoCount = data["count_video"].AsInt;
				hasVideoCount = data["already_video"].AsInt;
				convertCountText.text = "可兑换<color=#FF560CFF>" + (string)data["turn"] + "</color>现金";
				haichaText.text = "还差猜对<color=#FF560CFF>" + (string)data["next_ti"] + "首歌曲</color>即可提现哟～";
				// Progress is next_left over next_right; for example 3 of 10 fills the slider to
				// 0.3, and the label in the not-ready branch then shows 10 - 3 = 7 songs left.
				nextObj.transform.GetChild(0).GetChild(1).GetComponent<Slider>().value = (float)data["next_left"] / data["next_right"].AsFloat;
				nameText.text = (string)data["us_info"]["nickname"];
				IDText.text = (string)data["us_info"]["id"];
				Singleton<ImageLoader>.Instance.LoadImage((string)data["us_info"]["avatar"], avatarImg, false);
				for (int i = 0; i < data["zhuanpan"].Count; i++)
				{
					rewardList[i].GetChild(1).GetComponent<Text>().text = (string)data["zhuanpan"][i];
				}
				// Ready flag 0 makes the button open the tips dialog, and 1 makes it start a
				// withdrawal chance. Any other value leaves the button as it was. Listeners are
				// cleared first so repeated Init calls do not stack handlers.
				if (data["next_ti_is_ready"].AsInt == 0)
				{
					nextObj.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "距离下次提现还差" + ((int)data["next_right"] - (int)data["next_left"]) + "首歌曲";
					nextObj.transform.GetChild(0).GetChild(3).GetComponent<Image>().sprite = tixianBtnSprite[0];
					nextObj.transform.GetChild(0).GetChild(3).GetComponent<Button>().enabled = true;
					nextObj.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.RemoveAllListeners();
					nextObj.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.AddListener(OnClickTipsObj);
				}
				else if (data["next_ti_is_ready"].AsInt == 1)
				{
					nextObj.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "可发起提现了呦~";
					nextObj.transform.GetChild(0).GetChild(3).GetComponent<Image>().sprite = tixianBtnSprite[3];
					nextObj.transform.GetChild(0).GetChild(3).GetComponent<Button>().enabled = true;
					nextObj.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.RemoveAllListeners();
					nextObj.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.AddListener(OnClickTixianChance);
				}
				// A positive end_time means a chance is open: the banner is shown, the countdown
				// restarts from the server value and istimeout is rearmed. is_chou, read as a
				// bool, picks between the draw button and the withdraw-now button.
				if (data["end_time"].AsFloat > 0f)
				{
					tixianChanceItemObj.gameObject.SetActive(true);
					time = data["end_time"];
					istimeout = true;
					if (!data["is_chou"])
					{
						isHasDraw = false;
						tixianChanceItemObj.transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = tixianBtnSprite[1];
						tixianChanceItemObj.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text = "抽取奖励";
						tixianChanceItemObj.transform.GetChild(0).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
						tixianChanceItemObj.transform.GetChild(0).GetChild(2).GetComponent<Button>().onClick.AddListener(OnClickGetDraw);
					}
					else
					{
						isHasDraw = true;
						tixianChanceItemObj.transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = tixianBtnSprite[3];
						tixianChanceItemObj.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text = "立即提现";
						tixianChanceItemObj.transform.GetChild(0).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
						tixianChanceItemObj.transform.GetChild(0).GetChild(2).GetComponent<Button>().onClick.AddListener(OnClickChanceTixian);
					}
				}
				else
				{
					tixianChanceItemObj.gameObject.SetActive(false);
				}
				// Up to six entries, one per toggle. Each toggle's name becomes the price, and
				// OnValueChange and OnClickTixian parse it from there.
				for (int j = 0; j < data["price_list"].Count; j++)
				{
					toggleTrans.GetChild(j).GetChild(1).GetComponent<Text>().text = (string)data["price_list"][j] + "<size=24>元</size>";
					toggleTrans.GetChild(j).name = (string)data["price_list"][j];
				}
			}
			else
			{
				Debug.LogError("APIRquest Error");
			}
		}, null);
	}

	/// <summary>
	/// The banner is shown while this dialog is open and hidden again by OnClickCloseTipsObj and
	/// the continue button.
	/// </summary>
	private void OnClickTipsObj()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		NativeHelper.OnShowBanner(true);
		tipsObj.gameObject.SetActive(true);
	}

	private void OnClickCloseTipsObj()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		NativeHelper.OnShowBanner(false);
		tipsObj.gameObject.SetActive(false);
	}

	/// <summary>
	/// Requires at least 1000 coins, counted from the last Init, before opening the convert dialog;
	/// the conversion itself happens only after a video in OnClickSureConvert.
	/// </summary>
	private void OnClickConvert()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		if (coin < 1000)
		{
			MonoSingleton<DialogPanel>.Instance.showDialog("金币数量不足！");
			return;
		}
		NativeHelper.OnShowBanner(true);
		convertObj.gameObject.SetActive(true);
	}

	/// <summary>
	/// The video callback reports type 12 and then calls "tuixy/turn". The balance labels are set
	/// right away from its response, and Init then reloads everything else.
	/// </summary>
	private void OnClickSureConvert()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		NativeHelper.OnShowRewardVideo();
		MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = delegate
		{
			Dictionary<string, string> videoDic = new Dictionary<string, string>
			{
				{ "uid", Singleton<ApplicationData>.Instance.UID },
				{ "type", "12" },
				{ "online_time", Singleton<ApplicationData>.Instance.Time.ToString() },
				{ "kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString() }
			};
			int rand = Random.Range(10, 100);
			videoDic.Add("code", Random.Range(100000, 1000000) + UtilTools.EncryptString("sb12" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
			APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", videoDic, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
			{
				if (!isSuccess)
				{
					Debug.LogError("APIRquest Error");
				}
			}, null);

			Dictionary<string, string> toConvert = new Dictionary<string, string>
			{
				{ "uid", Singleton<ApplicationData>.Instance.UID.ToString() }
			};
			APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tuixy/turn", toConvert, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
			{
				if (isSuccess)
				{
					JSONNode data = JSON.Parse(responseText)["data"];
					moneyText.text = (string)data["cash"];
					coinText.text = (string)data["gold"];
					NativeHelper.OnShowBanner(false);
					convertObj.SetActive(false);
					Init();
				}
				else
				{
					Debug.LogError("APIRquest Error");
				}
			}, null);
		};
	}

	private void OnClickConvertClose()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		NativeHelper.OnShowBanner(false);
		convertObj.gameObject.SetActive(false);
	}

	/// <summary>
	/// Used by the chance dialog and the banner: closes the dialog and withdraws the drawn amount
	/// with is_chou "1".
	/// </summary>
	private void OnClickChanceTixian()
	{
		NativeHelper.OnShowBanner(false);
		drawChanceObj.SetActive(false);
		OnClickDrawTixian("1");
	}

	private void OnClickGetDraw()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		drawObj.gameObject.SetActive(true);
	}

	private void OnClickCloseDraw()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		drawObj.SetActive(false);
	}

	/// <summary>
	/// The guard and the flag come first, so taps during the request or animation do nothing until
	/// draw or Move clears isdrawing.
	/// </summary>
	private void OnClickDraw()
	{
		if (!isdrawing)
		{
			MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
			isdrawing = true;
			OnCloseCall();
		}
	}

	private void OnCloseCall()
	{
		draw();
	}

	/// <summary>
	/// Asks "gecai/chou" for a draw result. It stores the drawn amount in ApplicationData.drawCount
	/// for the withdraw and coin dialogs, resets the countdown from "time", and starts Move on the
	/// box whose name equals "kill".
	/// </summary>
	private void draw()
	{
		Dictionary<string, string> toDraw = new Dictionary<string, string>
		{
			{ "uid", Singleton<ApplicationData>.Instance.UID }
		};
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "gecai/chou", toDraw, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
		{
			// Without a matching box no animation runs to clear the flag.
			isdrawing = false;
			if (isSuccess)
			{
				JSONNode data = JSON.Parse(responseText)["data"];
				// The countdown now uses the draw's own time limit in place of the one from Init.
				time = data["time"];
				drawChanceCounttext.text = "可提现" + (string)data["val"] + "元";
				Singleton<ApplicationData>.Instance.drawCount = data["val"].AsFloat;
				for (int i = 0; i < 8; i++)
				{
					if (int.Parse(boxList[i].name) == data["kill"].AsInt)
					{
						isdrawing = true;
						// Move receives the position counted from 1, so box i is reached after i +
						// 1 steps in its last phase; each matching box starts its own coroutine.
						StartCoroutine(Move(i + 1));
					}
				}
			}
		}, null);
	}

	/// <summary>
	/// Three phases of tweens. Five laps over all eight boxes speed up, with per-step waits of 0.1,
	/// 0.08, 0.06, 0.04 and 0.02 s, which is 2.4 s in total. Five more laps slow down from 0 to
	/// 0.08 s, which is 1.6 s. Then index steps of 0.1 s end on boxList[index - 1]. For example,
	/// kill matching boxList[4] gives index 5 and ends on box 4. The local named time hides the
	/// countdown field and does not change it.
	/// </summary>
	private IEnumerator Move(int index)
	{
		for (int j = 0; j < 5; j++)
		{
			for (int i = 0; i < 8; i++)
			{
				float time = 0.02f * (5 - j);
				mask.transform.DOLocalMove(boxList[i].localPosition, time);
				yield return new WaitForSeconds(time);
			}
		}
		for (int j = 0; j < 5; j++)
		{
			for (int i = 0; i < 8; i++)
			{
				float time = 0.02f * j;
				mask.transform.DOLocalMove(boxList[i].localPosition, time);
				yield return new WaitForSeconds(time);
			}
		}
		for (int j = 0; j < index; j++)
		{
			mask.transform.DOLocalMove(boxList[j].localPosition, 0.1f);
			yield return new WaitForSeconds(0.1f);
		}
		isdrawing = false;
		// Index 2, the second box, is the coin prize: after a reward video reported as type 13,
		// the coin dialog shows drawCount. Any other box opens the withdrawal-chance dialog at
		// once. Both paths close the draw panel and refresh through Init.
		if (index == 2)
		{
			NativeHelper.OnShowRewardVideo();
			MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = delegate
			{
				Dictionary<string, string> videoDic = new Dictionary<string, string>
				{
					{ "uid", Singleton<ApplicationData>.Instance.UID },
					{ "type", "13" },
					{ "online_time", Singleton<ApplicationData>.Instance.Time.ToString() },
					{ "kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString() }
				};
				int rand = Random.Range(10, 100);
				videoDic.Add("code", Random.Range(100000, 1000000) + UtilTools.EncryptString("sb13" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
				APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", videoDic, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
				{
					if (!isSuccess)
					{
						Debug.LogError("APIRquest Error");
					}
				}, null);

				drawCoinCountText.text = "+" + Singleton<ApplicationData>.Instance.drawCount;
				drawObj.SetActive(false);
				NativeHelper.OnShowBanner(true);
				drawCoinObj.SetActive(true);
				Init();
			};
		}
		else
		{
			drawObj.SetActive(false);
			NativeHelper.OnShowBanner(true);
			drawChanceObj.SetActive(true);
			Init();
		}
	}

	/// <summary>
	/// Starts a withdrawal chance on the server and copies its end_time into the countdown; the
	/// following Init then shows the banner if that time is positive.
	/// </summary>
	private void OnClickTixianChance()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		Dictionary<string, string> toTixianChance = new Dictionary<string, string>
		{
			{ "uid", Singleton<ApplicationData>.Instance.UID.ToString() }
		};
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "gecai/draw_tx_start", toTixianChance, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
		{
			if (isSuccess)
			{
				JSONNode data = JSON.Parse(responseText)["data"];
				time = data["end_time"];
				Init();
			}
			else
			{
				Debug.LogError("APIRquest Error");
			}
		}, null);
	}
	/// <summary>
	/// Hides the whole panel after the click sound.
	/// </summary>
	private void OnClickClose()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Destroy runs at the end of the frame, so the children stay in place while the loop walks
	/// them by index. The old rows are cleared before the request, so a failed request leaves an
	/// empty list, and the record panel opens only on success.
	/// </summary>
	private void OnClickRecord()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		for (int j = 0; j < contentTrans.childCount; j++)
		{
			Destroy(contentTrans.GetChild(j).gameObject);
		}
		Dictionary<string, string> uidWithType = new Dictionary<string, string>();
		uidWithType.Add("uid", Singleton<ApplicationData>.Instance.UID);
		uidWithType.Add("type", "1");
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tuixy/order", uidWithType, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
		{
			if (isSuccess)
			{
				JSONNode data = JSON.Parse(responseText)["data"];
				recordObj.SetActive(true);
				for (int i = 0; i < data.Count; i++)
				{
					GameObject item = Instantiate(recordItem, contentTrans);
					Text timeText = item.transform.GetChild(1).GetComponent<Text>();
					Text priceText = item.transform.GetChild(2).GetComponent<Text>();
					Text stateText = item.transform.GetChild(3).GetComponent<Text>();
					timeText.text = (string)data[i]["created_at"];
					priceText.text = (string)data[i]["tx_price"];
					// Inside the switch, continue moves on to the next row. States 1 and 2 get
					// their own text. States 3 and 4 break out to the shared rejected text below.
					// Any other state keeps the prefab's text.
					switch (data[i]["state"].AsInt)
					{
						case 1:
							{
								stateText.text = "<color=#FFFF4CFF>审核中</color>";
								continue;
							}
						case 2:
							{
								stateText.text = "<color=#6EFFA7FF>已打款</color>";
								continue;
							}
						case 3:
							break;
						case 4:
							break;
						default:
							continue;
					}
					stateText.text = "<color=#FF4E51FF>审核未通过</color>";
				}
			}
			else
			{
				Debug.LogError("APIRquest Error");
			}
		}, null);
	}

	/// <summary>
	/// Starts the native login; its callback marks the user as logged in and refreshes the panel.
	/// </summary>
	private void OnClickBing()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		NativeHelper.OnWeChatLogin();
		MonoSingleton<NativeHelperCallBack>.Instance.onWechatLoginAction = delegate
		{
			Singleton<ApplicationData>.Instance.isLogin = (int)IsLogin.YES;
			Init();
		};
	}

	/// <summary>
	/// sureCount is set before any check, so OnClickSure later withdraws this toggle amount. The
	/// checks run in order: not logged in starts the native login, cash below the amount shows a
	/// dialog, 0.3 opens the video dialog, and anything else must pass the tier check and then
	/// share_info.
	/// </summary>
	private void OnClickTixian(string isChou)
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		sureCount = selectCount;
		if (Singleton<ApplicationData>.Instance.isLogin == (int)IsLogin.NOT)
		{
			NativeHelper.OnWeChatLogin();
			MonoSingleton<NativeHelperCallBack>.Instance.onWechatLoginAction = delegate
			{
				Singleton<ApplicationData>.Instance.isLogin = (int)IsLogin.YES;
				Init();
			};
		}
		else if (cash < selectCount)
		{
			MonoSingleton<DialogPanel>.Instance.showDialog("余额不足，快去过关赚钱吧～");
		}
		else if (selectCount == 0.3f)
		{
			videoObj.SetActive(true);
			videoCountText.text = "0.3<size=30>元</size>";
			videoDesText.text = "看" + needVideoCount + "条视频发起提现 <color=#FF7842FF>(已看" + hasVideoCount + "条)</color>";
			// With enough videos watched the dialog's button withdraws at once; otherwise each tap
			// plays a video, and OnVideoCloseCall updates the count and rewires the button.
			if (hasVideoCount >= needVideoCount)
			{
				videoBtn.onClick.RemoveAllListeners();
				videoBtn.onClick.AddListener(OnClickSure);
			}
			else
			{
				videoBtn.onClick.RemoveAllListeners();
				videoBtn.onClick.AddListener(delegate
				{
					NativeHelper.OnShowRewardVideo();
					MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = OnVideoCloseCall;
				});
			}
		}
		else
		{
			// Finds the highest tier among toggles 1 to 5 that the cash balance covers. Toggle 0
			// is left out, and those five names must parse as int. Example: tiers 1, 5, 10, 20, 50
			// with cash 12.5 give maxTier 10. Choosing 5 is then rejected, and choosing 10 goes on.
			int maxTier = 0;
			for (int i = 1; i < 6; i++)
			{
				if (int.Parse(toggleTrans.GetChild(i).name) > maxTier && int.Parse(toggleTrans.GetChild(i).name) <= cash)
				{
					maxTier = int.Parse(toggleTrans.GetChild(i).name);
				}
			}
			// Only the highest tier the cash covers may be withdrawn.
			if (maxTier != selectCount)
			{
				MonoSingleton<DialogPanel>.Instance.showDialog("余额已超过当前金额，\n请发起更高的提现金额");
			}
			else
			{
				Dictionary<string, string> toShareInfo = new Dictionary<string, string>
				{
					{ "uid", Singleton<ApplicationData>.Instance.UID }
				};
				toShareInfo.Add("v", selectCount.ToString());
				toShareInfo.Add("is_chou", isChou);
				// share_info answers with a code. 301 opens the level-limit dialog with the
				// required level. 302 and 200 both open the invite dialog filled in the same way.
				// Any other success code closes nothing and shows nothing.
				APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tuixy/share_info", toShareInfo, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
				{
					if (isSuccess)
					{
						JSONNode json = JSON.Parse(responseText);
						if (json["code"].AsInt == 301)
						{
							levelObj.SetActive(true);
							levelCountText.text = selectCount + "<size=30>元</size>";
							levelDesText.text = "您的猜歌关数不足，需要猜歌到<color=#FF7842FF>" + (string)json["data"]["limit"] + "关</color> 赶紧去猜歌吧！轻轻松松能过关";
						}
						else if (json["code"].AsInt == 302)
						{
							tixianObj.SetActive(true);
							JSONNode data = json["data"];
							tixianCountText.text = selectCount + "<size=30>元</size>";
							tipsText.text = "需邀" + (string)data["share"] + "名好友助力提现 | 已邀： " + (string)data["already"] + "人";
							// When the invited count reaches the required count the button
							// withdraws through OnClickSure; otherwise it shares an invite link
							// through OnClickInvite.
							if ((int)data["already"] >= (int)data["share"])
							{
								btnTipsImage.sprite = btnTipsSprites[0];
								sureBtn.transform.GetChild(0).GetComponent<Text>().text = "立即提现";
								sureBtn.onClick.RemoveAllListeners();
								sureBtn.onClick.AddListener(OnClickSure);
							}
							else
							{
								btnTipsImage.sprite = btnTipsSprites[1];
								sureBtn.transform.GetChild(0).GetComponent<Text>().text = "邀请好友助力";
								sureBtn.onClick.RemoveAllListeners();
								sureBtn.onClick.AddListener(OnClickInvite);
							}
						}
						else
						{
							if (json["code"].AsInt != 200)
							{
								return;
							}
							tixianObj.SetActive(true);
							JSONNode data = json["data"];
							tixianCountText.text = selectCount + "<size=30>元</size>";
							tipsText.text = "需邀" + (string)data["share"] + "名好友助力提现 | 已邀： " + (string)data["already"] + "人";
							if ((int)data["already"] >= (int)data["share"])
							{
								btnTipsImage.sprite = btnTipsSprites[0];
								sureBtn.transform.GetChild(0).GetComponent<Text>().text = "立即提现";
								sureBtn.onClick.RemoveAllListeners();
								sureBtn.onClick.AddListener(OnClickSure);
							}
							else
							{
								btnTipsImage.sprite = btnTipsSprites[1];
								sureBtn.transform.GetChild(0).GetComponent<Text>().text = "邀请好友助力";
								sureBtn.onClick.RemoveAllListeners();
								sureBtn.onClick.AddListener(OnClickInvite);
							}
						}
					}
					else
					{
						Debug.LogError("APIRquest Error");
					}
				}, null);
			}
		}
	}

	/// <summary>
	/// Same routing as OnClickTixian but for the amount from the last draw, stored in
	/// ApplicationData.drawCount, and without the tier check. sureCount takes that amount so
	/// OnClickSure withdraws it.
	/// </summary>
	private void OnClickDrawTixian(string isChou)
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		sureCount = Singleton<ApplicationData>.Instance.drawCount;
		if (Singleton<ApplicationData>.Instance.isLogin == (int)IsLogin.NOT)
		{
			NativeHelper.OnWeChatLogin();
			MonoSingleton<NativeHelperCallBack>.Instance.onWechatLoginAction = delegate
			{
				Singleton<ApplicationData>.Instance.isLogin = (int)IsLogin.YES;
				Init();
			};
		}
		else if (cash < Singleton<ApplicationData>.Instance.drawCount)
		{
			MonoSingleton<DialogPanel>.Instance.showDialog("余额不足，快去过关赚钱吧～");
		}
		else if (Singleton<ApplicationData>.Instance.drawCount == 0.3f)
		{
			videoObj.SetActive(true);
			videoCountText.text = "0.3<size=30>元</size>";
			videoDesText.text = "看" + needVideoCount + "条视频发起提现 <color=#FF7842FF>(已看" + hasVideoCount + "条)</color>";
			if (hasVideoCount >= needVideoCount)
			{
				videoBtn.onClick.RemoveAllListeners();
				videoBtn.onClick.AddListener(OnClickSure);
			}
			else
			{
				videoBtn.onClick.RemoveAllListeners();
				videoBtn.onClick.AddListener(delegate
				{
					NativeHelper.OnShowRewardVideo();
					MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = OnVideoCloseCall;
				});
			}
		}
		else
		{
			Dictionary<string, string> toShareInfo = new Dictionary<string, string>
			{
				{ "uid", Singleton<ApplicationData>.Instance.UID }
			};
			toShareInfo.Add("v", Singleton<ApplicationData>.Instance.drawCount.ToString());
			toShareInfo.Add("is_chou", isChou);
			APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tuixy/share_info", toShareInfo, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
			{
				if (isSuccess)
				{
					JSONNode json = JSON.Parse(responseText);
					if (json["code"].AsInt == 301)
					{
						levelObj.SetActive(true);
						levelCountText.text = Singleton<ApplicationData>.Instance.drawCount + "<size=30>元</size>";
						levelDesText.text = "您的猜歌关数不足，需要猜歌到<color=#FF7842FF>" + (string)json["data"]["limit"] + "关</color> 赶紧去猜歌吧！轻轻松松能过关";
					}
					else if (json["code"].AsInt == 302)
					{
						tixianObj.SetActive(true);
						JSONNode data = json["data"];
						tixianCountText.text = Singleton<ApplicationData>.Instance.drawCount + "<size=30>元</size>";
						tipsText.text = "需邀" + (string)data["share"] + "名好友助力提现 | 已邀： " + (string)data["already"] + "人";
						if ((int)data["already"] >= (int)data["share"])
						{
							btnTipsImage.sprite = btnTipsSprites[0];
							sureBtn.transform.GetChild(0).GetComponent<Text>().text = "立即提现";
							sureBtn.onClick.RemoveAllListeners();
							sureBtn.onClick.AddListener(OnClickSure);
						}
						else
						{
							btnTipsImage.sprite = btnTipsSprites[1];
							sureBtn.transform.GetChild(0).GetComponent<Text>().text = "邀请好友助力";
							sureBtn.onClick.RemoveAllListeners();
							sureBtn.onClick.AddListener(OnClickInvite);
						}
					}
					else
					{
						if (json["code"].AsInt != 200)
						{
							return;
						}
						tixianObj.SetActive(true);
						JSONNode data = json["data"];
						tixianCountText.text = Singleton<ApplicationData>.Instance.drawCount + "<size=30>元</size>";
						tipsText.text = "需邀" + (string)data["share"] + "名好友助力提现 | 已邀： " + (string)data["already"] + "人";
						if ((int)data["already"] >= (int)data["share"])
						{
							btnTipsImage.sprite = btnTipsSprites[0];
							sureBtn.transform.GetChild(0).GetComponent<Text>().text = "立即提现";
							sureBtn.onClick.RemoveAllListeners();
							sureBtn.onClick.AddListener(OnClickSure);
						}
						else
						{
							btnTipsImage.sprite = btnTipsSprites[1];
							sureBtn.transform.GetChild(0).GetComponent<Text>().text = "邀请好友助力";
							sureBtn.onClick.RemoveAllListeners();
							sureBtn.onClick.AddListener(OnClickInvite);
						}
					}
				}
				else
				{
					Debug.LogError("APIRquest Error");
				}
			}, null);
		}
	}

	/// <summary>
	/// Called when a withdrawal video closes. It reports the video as type 14 and asks
	/// "tuixy/video" for progress, where "will" is the number still to watch. For example, count 3
	/// and will 1 give "watched 2". While will is above zero the button keeps playing videos and
	/// puts this method back as the close handler; at zero it withdraws.
	/// </summary>
	private void OnVideoCloseCall()
	{
		Dictionary<string, string> videoDic = new Dictionary<string, string>
		{
			{ "uid", Singleton<ApplicationData>.Instance.UID },
			{ "type", "14" },
			{ "online_time", Singleton<ApplicationData>.Instance.Time.ToString() },
			{ "kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString() }
		};
		int rand = Random.Range(10, 100);
		videoDic.Add("code", Random.Range(100000, 1000000) + UtilTools.EncryptString("sb14" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", videoDic, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
		{
			if (!isSuccess)
			{
				Debug.LogError("APIRquest Error");
			}
		}, null);

		Dictionary<string, string> toVideo = new Dictionary<string, string>
		{
			{ "uid", Singleton<ApplicationData>.Instance.UID }
		};
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tuixy/video", toVideo, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
		{
			if (isSuccess)
			{
				JSONNode data = JSON.Parse(responseText)["data"];
				videoDesText.text = "看" + (string)data["count"] + "条视频发起提现<color=#FF7842FF>(已看" + ((int)data["count"] - (int)data["will"]) + "条)</color>";
				if (data["will"].AsInt == 0)
				{
					videoBtn.onClick.RemoveAllListeners();
					videoBtn.onClick.AddListener(OnClickSure);
				}
				else
				{
					videoBtn.onClick.RemoveAllListeners();
					videoBtn.onClick.AddListener(delegate
					{
						NativeHelper.OnShowRewardVideo();
						MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = OnVideoCloseCall;
					});
				}
			}
			else
			{
				Debug.LogError("APIRquest Error");
			}
		}, null);
	}

	/// <summary>
	/// Withdraws sureCount. On success it closes both withdrawal dialogs, refreshes, and shows
	/// the server message.
	/// </summary>
	public void OnClickSure()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		Dictionary<string, string> toSuccess = new Dictionary<string, string>
		{
			{ "uid", Singleton<ApplicationData>.Instance.UID }
		};
		toSuccess.Add("num", sureCount.ToString());
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tuixy/fetch", toSuccess, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
		{
			// The response is parsed before the success check, because the failure branch also
			// shows a field from it, the code, in the dialog.
			JSONNode json = JSON.Parse(responseText);
			_ = json["data"];
			if (isSuccess)
			{
				tixianObj.SetActive(false);
				videoObj.SetActive(false);
				Init();
				MonoSingleton<DialogPanel>.Instance.showDialog((string)json["message"]);
			}
			else
			{
				MonoSingleton<DialogPanel>.Instance.showDialog((string)json["code"]);
				Debug.LogError("APIRquest Error");
			}
		}, null);
	}

	/// <summary>
	/// Sends selectCount as "from" even when the dialog was opened for a drawn amount; "qd" is 10
	/// here and 1 in the title invite. The returned url, title, description and image go straight
	/// to the native share call.
	/// </summary>
	private void OnClickInvite()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		Dictionary<string, string> inviteToUser = new Dictionary<string, string>
		{
			{ "uid", Singleton<ApplicationData>.Instance.UID }
		};
		inviteToUser.Add("from", selectCount.ToString());
		inviteToUser.Add("qd", "10");
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tuixy/url", inviteToUser, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
		{
			if (isSuccess)
			{
				JSONNode data = JSON.Parse(responseText)["data"];
				NativeHelper.OnWechatShare((string)data["url"], (string)data["share_title"], (string)data["share_desc"], (string)data["share_img"]);
			}
			else
			{
				Debug.LogError("APIRquest Error");
			}
		}, null);
	}

	/// <summary>
	/// Same request as OnClickInvite but with fixed "from" 0 and "qd" 1, for the invite button in
	/// the title bar.
	/// </summary>
	private void OnClickTitleInvite()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		Dictionary<string, string> inviteToUser = new Dictionary<string, string> {
			{ "uid", Singleton<ApplicationData>.Instance.UID },
			{ "from", "0" },
			{ "qd", "1" }
		};
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "tuixy/url", inviteToUser, delegate(APIRequest apiRequest, bool isSuccess, string responseText)
		{
			if (isSuccess)
			{
				JSONNode data = JSON.Parse(responseText)["data"];
				NativeHelper.OnWechatShare((string)data["url"], (string)data["share_title"], (string)data["share_desc"], (string)data["share_img"]);
			}
			else
			{
				Debug.LogError("APIRquest Error");
			}
		}, null);
	}

	private void OnClickRecordClose()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		recordObj.SetActive(false);
	}

	private void OnClickTixianClose()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		tixianObj.SetActive(false);
	}

	/// <summary>
	/// Splits seconds into zero-padded minutes and seconds, for example 605 becomes "10:05" and 65
	/// becomes "01:05". Minutes are not capped, so 6000 seconds gives "100:00". Update only calls
	/// it while time is positive, so the input is never negative there.
	/// </summary>
	public string FormatTwoTime(int totalSeconds)
	{
		int minute = totalSeconds / 60;
		string mm = minute < 10 ? "0" + minute : minute.ToString();
		int second = totalSeconds - minute * 60;
		string ss = second >= 10 ? second.ToString() : "0" + second;
		return string.Format("{0}:{1}", mm, ss);
	}
}
