/*
 * Shows the first-launch intro. The tips text shows ApplicationData's Ti value, a light image
 * spins, and the start button hides the panel, sets isFirstLogin1 to 1 and asks mainPanel for a
 * song.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class firstShowPanel : MonoBehaviour
{
    private Button startBtn;
    private Transform lightTrans;
	private Vector3 rotateVec = new Vector3(0,0,-30);

    private void Awake()
    {
        transform.Find("tips").GetComponent<Text>().text = Singleton<ApplicationData>.Instance.Ti + "首歌\n即可提现";
    }

    void Start()
    {
	    lightTrans = transform.Find("light");
        startBtn = transform.Find("start").GetComponent<Button>();
        startBtn.onClick.AddListener(OnClickStart);
    }

    private void Update() {
	    // Rotate(axis, angle) turns the light about the -Z axis at 30 degrees per second. Scaling
	    // by deltaTime keeps the speed the same at any frame rate.
	    lightTrans.Rotate(rotateVec,Time.deltaTime*30);
    }

    private void OnClickStart()
    {
	    MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
		gameObject.SetActive(false);
		Singleton<ApplicationData>.Instance.isFirstLogin1 = 1;
		mainPanel.Instance.GetSong("1");
    }
}
