/*
 * Shows a reward panel. It fetches the user's cash reward from gecai/succ, shows it, stores it on
 * mainPanel and then reports it through gecai/draw. Two toggle groups record a sex and an age
 * choice by parsing the chosen toggle's object name as an int. Both buttons hide the panel, play
 * the coin animation, raise CURRENT_LEVEL and request the next song; only continue also sends the
 * choices to gecai/rep.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class firstRightPanel : MonoBehaviour
{
	public Sprite btnSprite;
	private Text countText;
	private Text tipsText;

	private Button closeBtn;
	private Button continueBtn;
	private Image continueImage;

	private Transform toggleTrans;

	/// <summary>
	/// -1 means nothing was chosen. It is sent as -1 if the user presses continue without picking.
	/// </summary>
	private int sexSelectIndex = -1;
	private int ageSelectIndex = -1;

	private Color normalColor = new Color(101 / 255f, 164 / 255f, 255 / 255f, 1);
	private Color selectColor = Color.white;

	void Start()
	{
		closeBtn = transform.Find("Image/close").GetComponent<Button>();
		continueBtn = transform.Find("Image/continue").GetComponent<Button>();
		continueImage = transform.Find("Image/continue").GetComponent<Image>();
		countText = transform.Find("Image/count").GetComponent<Text>();
		tipsText = transform.Find("Image/tips").GetComponent<Text>();
		toggleTrans = transform.Find("Image/toggleTrans");

		closeBtn.onClick.AddListener(OnClickCloseBtn);

		// Children 1–2 are the sex toggles and children 4–8 are the age toggles. Children 0 and 3
		// get no handler.
		for (int i = 1; i < 3; i++)
		{
			Toggle tog = toggleTrans.GetChild(i).GetComponent<Toggle>();

			// tog is declared inside the loop, so each closure captures its own toggle rather than
			// the last one.
			tog.onValueChanged.AddListener((isOn) => { OnSexValueChange(tog, isOn); });
		}
		for (int i = 4; i < 9; i++)
		{
			Toggle tog = toggleTrans.GetChild(i).GetComponent<Toggle>();

			tog.onValueChanged.AddListener((isOn) => { OnAgeValueChange(tog, isOn); });
		}

		continueBtn.onClick.AddListener(OnClickContinueBtn);

		InitApi();
	}

	private void InitApi()
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("uid", Singleton<ApplicationData>.Instance.UID + "");

		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "gecai/succ", dic, (apiRequest, isSuccess, responseText) =>
		{
			if (isSuccess)
			{
				JSONNode json = JSON.Parse(responseText);
				JSONNode data = json["data"];
				countText.text = "获得现金奖励" + data["red"] + "元";
				mainPanel.Instance.awardCount = data["red"];

				tipsText.text = "距离下次提现机会，<color=#3887F9FF>还差" + mainPanel.Instance.tipsCount + "首歌曲</color>";

				// The draw request is sent only after succ succeeds, and it carries the awardCount
				// just stored.
				Dictionary<string, string> drawDic = new Dictionary<string, string>();
				drawDic.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
				drawDic.Add("red", mainPanel.Instance.awardCount + "");
				APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get,
					"gecai/draw", drawDic, (apiRequest1, isSuccess1, responseText1) =>
					{
						if (!isSuccess1)
						{
							Debug.LogError("APIRquest Error");
						}
					});
			}
			else
			{
				Debug.LogError("APIRquest Error");
			}
		});
	}

	private void OnSexValueChange(Toggle tog, bool ison)
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		// ison is ignored. Every value change, including a toggle turning off, resets all sex
		// labels and highlights tog, so the last event fired decides both the highlight and the
		// index.
		for (int i = 1; i < 3; i++)
		{
			toggleTrans.GetChild(i).GetChild(1).GetComponent<Text>().color = normalColor;
		}

		tog.transform.GetChild(1).GetComponent<Text>().color = selectColor;
		// The toggle's object name must be numeric, or int.Parse throws a FormatException.
		sexSelectIndex = int.Parse(tog.gameObject.name);
	}

	private void OnAgeValueChange(Toggle tog, bool ison)
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		for (int i = 4; i < 9; i++)
		{
			toggleTrans.GetChild(i).GetChild(1).GetComponent<Text>().color = normalColor;
		}

		tog.transform.GetChild(1).GetComponent<Text>().color = selectColor;
		ageSelectIndex = int.Parse(tog.gameObject.name);
	}

	private void OnClickContinueBtn()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		gameObject.SetActive(false);
		mainPanel.Instance.PlayCoinAni();
		// The level is raised before GetSong runs; OnClickCloseBtn does the same steps except for
		// the gecai/rep report.
		Singleton<ApplicationData>.Instance.CURRENT_LEVEL++;
		mainPanel.Instance.GetSong("1");

		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("uid", Singleton<ApplicationData>.Instance.UID + "");
		dic.Add("age", ageSelectIndex + "");
		dic.Add("sex", sexSelectIndex + "");

		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get,
			"gecai/rep", dic, (apiRequest, isSuccess, responseText) =>
			{
				if (!isSuccess)
				{
					Debug.LogError("APIRquest Error");
				}
			});
	}

	private void OnClickCloseBtn()
	{
		MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		gameObject.SetActive(false);
		mainPanel.Instance.PlayCoinAni();
		Singleton<ApplicationData>.Instance.CURRENT_LEVEL++;
		mainPanel.Instance.GetSong("1");
	}
}
