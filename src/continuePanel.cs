/*
 * Offers the player a chance to continue by watching a reward video. OnEnable shows the banner.
 * The continue button starts a video and sets onVideoCloseAction. When the video closes, the
 * callback reports it to video/in with type 1 and calls gecai/add_num for this UID. Only when that
 * call succeeds does it hide the banner and the panel and request song 1 from mainPanel.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;

public class continuePanel : MonoBehaviour
{
    private Button continueBtn;

    private void Start()
    {
        continueBtn = transform.Find("continue").GetComponent<Button>();
        // The listener is added once in Start, so it is not repeated when the panel is re-enabled.
        continueBtn.onClick.AddListener(OnClickContinue);
    }

    private void OnEnable()
    {
        NativeHelper.OnShowBanner(true);
    }

    private void OnClickContinue()
    {
        MonoSingleton<AudioCtrl>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowRewardVideo();
        // Assigning replaces any earlier callback, so only this panel's action runs when the video
        // closes.
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () =>
        {
            Dictionary<string, string> videoDic = new Dictionary<string, string>();
            videoDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
            videoDic.Add("type", "1");
            videoDic.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            videoDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            int rand = UnityEngine.Random.Range(10, 100);
            // The code is built the same way as in the reward popup: a six-digit random number,
            // the EncryptString result, then the two-digit rand.
            videoDic.Add("code", UnityEngine.Random.Range(100000, 1000000).ToString() + UtilTools.EncryptString("sb1" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
            APIRequest.Create("").Send(HTTPMethods.Get, "video/in", videoDic, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });


            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("uid", Singleton<ApplicationData>.Instance.UID.ToString());
            // Sent right after video/in, without waiting for its reply.
            APIRequest.Create("").Send(HTTPMethods.Get, "gecai/add_num", para, (apiRequest, isSuccess, responseText) =>
            {
                // On failure the panel and banner stay up, so the player can press continue again.
                if (isSuccess)
                {
                    NativeHelper.OnShowBanner(false);
                    gameObject.SetActive(false);
                    mainPanel.Instance.GetSong("1");
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });
        };
    }
}
