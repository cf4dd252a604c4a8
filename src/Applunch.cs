/*
 * Runs the startup handshake with the server. Start sends the stored UID as a header to login/uid.
 * On success it stores the returned Ti and UID in the shared ApplicationData and reports device
 * info, and in either case it then calls Check. Check queries core/a, sets ApplicationData.Check
 * from the reply and reveals the first child panels. Because Check is called inside the login
 * callback, it runs only after the login reply arrives.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class Applunch : MonoBehaviour
{
    private void Start()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "login/uid", headers, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                // On success the stored UID is overwritten with the server's uid, so every later
                // request in the app sends the value returned here.
                JSONNode result = JSONNode.Parse(responseText);
                JSONNode datanode = result["data"];
                Singleton<ApplicationData>.Instance.Ti = datanode["five"].AsInt;
                Singleton<ApplicationData>.Instance.UID = datanode["uid"];
                NativeHelper.OnReportDeviceInfo();
                Check();
            }
            else
            {
                Debug.LogError("APIRquest Error");
                // Check still runs after a failed login, so the panels are still shown when the
                // server cannot be reached.
                Check();
            }
        });
    }

    private void Check()
    {
        Dictionary<string, string> para = new Dictionary<string, string>();
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "core/a", para, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                JSONNode result = JSONNode.Parse(responseText);
                JSONNode datanode = result["data"];
                // Check becomes 0 only when a is 1 and b is 2 at the same time; any other
                // combination, for example a=1 and b=3, gives 1.
                if (datanode["a"].AsInt == 1 && datanode["b"].AsInt == 2)
                {
                    Singleton<ApplicationData>.Instance.Check = 0;
                }
                else
                {
                    Singleton<ApplicationData>.Instance.Check = 1;
                }
                // isFirstLogin 0 shows the loading view once and sets the flag to 1, so any later
                // Check in the same session opens mainPanel instead.
                if (Singleton<ApplicationData>.Instance.isFirstLogin == 0)
                {
                    transform.Find("loading").gameObject.SetActive(true);
                    Singleton<ApplicationData>.Instance.isFirstLogin = 1;
                }
                else
                {
                    transform.Find("mainPanel").gameObject.SetActive(true);
                }
                transform.Find("bottomPanel").gameObject.SetActive(true);
            }
            else
            {
                // The failure branch opens the same panels as the success branch but leaves
                // ApplicationData.Check at whatever value it already had.
                if (Singleton<ApplicationData>.Instance.isFirstLogin == 0)
                {
                    transform.Find("loading").gameObject.SetActive(true);
                    Singleton<ApplicationData>.Instance.isFirstLogin = 1;
                }
                else
                {
                    transform.Find("mainPanel").gameObject.SetActive(true);
                }
                transform.Find("bottomPanel").gameObject.SetActive(true);
                Debug.LogError("APIRquest Error");
            }
        });
    }

}
