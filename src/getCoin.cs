/*
 * Grants a random coin reward each time the panel is enabled. On close it fires refresh and, when
 * mainPanel.isNext is set, moves on to the next level and song.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class getCoin : MonoBehaviour
{
    private Text countText;
    private Button closeBtn;

    private void Awake()
    {
        countText = transform.Find("count").GetComponent<Text>();
        closeBtn = transform.Find("get").GetComponent<Button>();

        closeBtn.onClick.AddListener(OnClickClose);
    }

    private void OnEnable() {
	    // Random.Range with ints excludes the maximum, so the reward is 80–119.
	    int awardCoin = UnityEngine.Random.Range(80, 120);
	    countText.text =  "+" + awardCoin+ "金币";
	    // COIN is added on enable, not on the button, so every re-enable of the panel grants
	    // another reward.
	    Singleton<ApplicationData>.Instance.COIN += awardCoin;
    }

    private void OnClickClose()
    {
	    MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		gameObject.SetActive(false);
		MonoSingleton<EventManager>.Instance.Send("refresh");
		// Without isNext the panel only closes, and the level and song stay as they were.
		if (mainPanel.Instance.isNext)
		{
			mainPanel.Instance.PlayCoinAni();
			Singleton<ApplicationData>.Instance.CURRENT_LEVEL++;
			mainPanel.Instance.GetSong("1");
		}
	    
    }
}
