/*
 * Wraps BestHTTP calls to the game server: URLs not starting with "http" are prefixed with the
 * instance's base URL, default or native headers are added, parameters are encrypted on the way
 * out and successful bodies deciphered on the way back, and results reach the caller through
 * delegate callbacks. Besides encrypted GET/POST-style calls there are raw POSTs, HEAD size
 * queries and streamed file downloads that append fragments to disk while reporting progress. Each
 * instance holds the current HTTPRequest, its callbacks and its download counters, so one instance
 * should serve one request. Static fields hold the base URL, the test-server switch and the native
 * header set shared by all instances.
 */
using System;
using System.Text;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;
using SimpleJSON;
using System.Web;
using System.IO;

public class APIRequest {

    /// <summary>
    /// Relative paths are appended to this with no separator, so it keeps its trailing slash.
    /// </summary>
    public static string kAPIBaseUrl = "https://api.example/game/";

static string shareChannel = null;



    public static bool bUseHttpDNS = true;






    public static bool bUseIPUrlMode = false;

    /// <summary>
    /// Set by setTestUrlPersistent and initTestUrlConfig and read by Create.
    /// </summary>
    public static bool bUseTestServer = false;


    /// <summary>
    /// The URL is stored only when non-empty, so an empty url keeps any URL saved earlier; the flag
    /// is stored and applied in memory either way.
    /// </summary>
    public static void setTestUrlPersistent(string url, bool bUseTest)
	{
        if (!string.IsNullOrEmpty(url))
		{
            PlayerPrefs.SetString(testUrlKey, url);
            PlayerPrefs.SetInt(useTestUrlKey, bUseTest?1:0);
            bUseTestServer = bUseTest;
        }
		else
		{
            bUseTestServer = bUseTest;
            PlayerPrefs.SetInt(useTestUrlKey, bUseTest ? 1 : 0);
        }
    }
    /// <summary>
    /// A flag already true in memory wins; otherwise the saved flag is read only when a saved URL
    /// exists. Example: saved URL present and use_test_url 1 gives true; no saved URL leaves the
    /// flag as it was.
    /// </summary>
    public static void initTestUrlConfig()
	{
		if (bUseTestServer) {
            bUseTestServer = true;
        }else if (!string.IsNullOrEmpty(PlayerPrefs.GetString(testUrlKey)))
		{
            bUseTestServer=PlayerPrefs.GetInt(useTestUrlKey)>0;
		}
	}
    private static string testUrlKey = "Persistent_Test_Url";
    private static string useTestUrlKey = "use_test_url";
    /// <summary>
    /// On success responseText is the deciphered body; on failure it is an error message or the raw
    /// failed body.
    /// </summary>
    public delegate void APIResponseCallback(APIRequest apiRequest, bool isSuccess, string responseText);
    public delegate void APIDownloadProgressCallback(APIRequest apiRequest, float progress);
    /// <summary>
    /// On failure the savePath argument carries an error message instead of a path.
    /// </summary>
    public delegate void APIDownloadCompleteCallback(APIRequest apiRequest, bool isSuccess, int code, string savePath);

    public const HTTPMethods kHttpMethodGET = HTTPMethods.Get;
    public const HTTPMethods kHttpMethodHEAD  = HTTPMethods.Head;
    public const HTTPMethods kHttpMethodPOST = HTTPMethods.Post;
    public const HTTPMethods kHttpMethodPatch = HTTPMethods.Patch;
    public const HTTPMethods kHttpMethodPUT = HTTPMethods.Put;
    public const HTTPMethods kHttpMethodDELETE = HTTPMethods.Delete;

    /// <summary>
    /// When it holds any entries it replaces the default os/version headers entirely;
    /// resetNativeHeaders sets it back to null.
    /// </summary>
    public static Dictionary<string, string> nativeHeadersDict;

    APIResponseCallback onResponseCallback;
    APIDownloadProgressCallback onDownloadProgressCallback;
    APIDownloadCompleteCallback onDownloadCompleteCallback;

    /// <summary>
    /// Holds only the latest request, so Cancel and url act on whatever was sent last.
    /// </summary>
    HTTPRequest request;

    string _baseURL;
    string downloadSavePath;

    /// <summary>
    /// -1 means the content-length header has not been read yet; nothing here resets these
    /// counters, so they describe one download per instance.
    /// </summary>
    int downloadContentLength = -1;
    int downloadedLength = 0;
    float downloadProgress = 0.0f;


    public APIRequest(string baseURL)
    {
        _baseURL = baseURL;
    }

    /// <summary>
    /// Returns an empty string until a request has been built.
    /// </summary>
    public  string url
    {
        get
        {
            if (request != null)
            {
                return request.Uri.AbsoluteUri;
            }
            return "";
        }
    }
    /// <summary>
    /// Applied only by Send; SendRawData, RequestContentSize and DownloadFile keep the library's
    /// own timeout.
    /// </summary>
    double requestTimeOut = 60.0d;

    /// <summary>
    /// A null or empty baseURL becomes kAPIBaseUrl; each of the branches below assigns that same
    /// value.
    /// </summary>
    public static APIRequest Create(string baseURL = "")
    {
        if (baseURL == null ||baseURL=="")
        {
            
             baseURL = APIRequest.kAPIBaseUrl;
            if (bUseIPUrlMode)
            {
                baseURL = APIRequest.kAPIBaseUrl;
            }
			else if (bUseTestServer)
			{
                baseURL = APIRequest.kAPIBaseUrl;
            }

        }
        return new APIRequest(baseURL);
    }
    public static void resetNativeHeaders()
	{
        nativeHeadersDict = null;
        Debug.Log("resetNativeHeaders ");

    }
    /// <summary>
    /// Adds either every native header except User-Agent or the os/version pair, never both;
    /// version comes from ApplicationData.Vision.
    /// </summary>
    void _setRequestHeaders(HTTPRequest request)
    {

        if(nativeHeadersDict!=null && nativeHeadersDict.Keys.Count>0)
        {
            foreach (var pair in nativeHeadersDict)
            {
                if (pair.Key != "User-Agent")
                {
                    request.SetHeader(pair.Key, pair.Value);
                }

            }
        }
        else {
            request.SetHeader("os", "andriod");
            request.SetHeader("version", ApplicationData.Instance.Vision);
        }
        

    }


    /// <summary>
    /// Does nothing when no request has been built yet.
    /// </summary>
    public void Cancel()
    {
        if (request == null) return;
        request.Abort();
        request.Dispose();
    }

    /// <summary>
    /// The body is sent as plain UTF-8 with no encryption, no reachability check and no custom
    /// timeout, yet the reply still goes through OnRequestFinished and is deciphered on success.
    /// </summary>
    public void SendRawData(string url, string rawData, APIResponseCallback callback)
    {
        this.onResponseCallback = callback;
        if (!url.StartsWith("http"))
        {
            url = this._baseURL + url;
        }
        this.request = new HTTPRequest(new Uri(url), kHttpMethodPOST, this.OnRequestFinished);
        this.request.DisableCache = true;
        this._setRequestHeaders(this.request);
        this.request.RawData = Encoding.UTF8.GetBytes(rawData);
        string nsLog = "Request " + this.request.MethodType.ToString() + " " + this.request.Uri.AbsoluteUri;
        nsLog = nsLog + " \n rawData: " + rawData;
        Debug.Log(string.Format("<color=#ffff00>{0}</color>", nsLog));
        this.request.Send();
    }
    /// <summary>
    /// Returns this so it chains before Send, as in Create().SetTimeOut(10).Send(...); it has no
    /// effect on a request already sent.
    /// </summary>
    public APIRequest SetTimeOut(double time)
    {
        requestTimeOut = time;
        return this;
    }

    /// <summary>
    /// Parameters become a query string, are encrypted and then URL-encoded; GET carries them in a
    /// "code" query parameter, other methods in a form field named "data". When the device is
    /// offline the callback runs at once with false, no request is built and this.request keeps its
    /// previous value.
    /// </summary>
    public APIRequest Send(HTTPMethods method, string url, Dictionary<string, string> paramsDict, APIResponseCallback callback
                           , string uploadImagePath = null)
    {
        this.onResponseCallback = callback;
        if (!url.StartsWith("http"))
        {
            url = this._baseURL + url;
        }

        if (paramsDict != null)
        {
            Debug.Log(ParamsUrlFromDict(paramsDict));
        }
        if (paramsDict != null)
        {
            if (method == HTTPMethods.Get)
            {
                // The leading "?" from ParamsUrlFromDict is part of the encrypted text, e.g.
                // {a:"1"} encrypts "?a=1".
                url = url + "?code=" + HttpUtility.UrlEncode( EncryptDecipherTool.Encrypt(ParamsUrlFromDict(paramsDict)));
            }
        }

        // Placed after the GET URL is built, so the offline log shows the full URL including the
        // code parameter.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogFormat("[{0}] NetworkReachability NotReachable ", url);
            if (this.onResponseCallback != null)
            {
                this.onResponseCallback(this, false, "NetworkReachability NotReachable");
            }
            return this;

        }

        this.request = new HTTPRequest(new Uri(url), method, OnRequestFinished);
        this.request.DisableCache = true;
        this._setRequestHeaders(this.request);
        if (paramsDict != null)
        {
            if (method != HTTPMethods.Get)
            {
                request.AddField("data", HttpUtility.UrlEncode( EncryptDecipherTool.Encrypt(ParamsUrlFromDict(paramsDict))));
            }
        }
        // A path that does not exist is skipped without any error, and the request goes out
        // without the file.
        if (!string.IsNullOrEmpty(uploadImagePath))
        {
            if (System.IO.File.Exists(uploadImagePath))
            {

                byte[] imageData = System.IO.File.ReadAllBytes(uploadImagePath);
                request.AddBinaryData("avatar_file", imageData, "avatar.jpg", "image/jpeg");
            }
        }

        string nsLog = "Request " + this.request.MethodType.ToString() + " " + this.request.Uri.AbsoluteUri;
        if (paramsDict != null)
        {
            if (method != HTTPMethods.Get)
            {
                string parmString = ParamsUrlFromDict(paramsDict);
                nsLog = nsLog + " params:[" + parmString + "]";
            }
        }
        Debug.Log(string.Format("<color=#ffff00>{0}</color>", nsLog));
        // Set just before Send so a SetTimeOut call made earlier in a chain is applied.
        this.request.Timeout = TimeSpan.FromSeconds(requestTimeOut);
        this.request.Send();
        return this;

    }

    /// <summary>
    /// Success holds only when the request reached Finished and the response reports IsSuccess;
    /// every other state leaves success false and turns text into a message: the exception text,
    /// "Time Out!" or the state name.
    /// </summary>
    void OnRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        int statusCode = 0;
        string text = "";
        bool success = false;
        if (request.State == HTTPRequestStates.Finished)
        {
            success = response.IsSuccess;
            text =response.DataAsText;
            statusCode = response.StatusCode;
        }
        else if (request.State == HTTPRequestStates.Error)
        {
            if (request.Exception != null)
            {
                text = request.Exception.Message;
            }
            else
            {
                text = "Error without Exception";
            }
        }
        else if (request.State == HTTPRequestStates.TimedOut || request.State == HTTPRequestStates.ConnectionTimedOut)
        {
            text = "Time Out!";
        }
        else
        {
            text = request.State.ToString();

        }


        // Empty text can't be deciphered or parsed, so the callback hears of it as a failure.
        if (string.IsNullOrEmpty(text))
        {
            success = false;
        }


        // This reverses the steps in Send: URL-decode first, then decipher. Local error messages
        // and the bodies of failed statuses are plain text and stay as they are.
        if (success)
        {
            text = (HttpUtility.UrlDecode(text));
            text = EncryptDecipherTool.Decipher(text);
        }

        string nsLog = "Response:  " + request.Uri.AbsoluteUri + "  " + text;
        Debug.Log(string.Format("<color=#34F91A>{0}</color>", nsLog));
        if (success)
        {
            // Error code 40001 in a deciphered body raises RefreshLoginStatus with the server's
            // msg, and the callback below still runs with success true.
            JSONNode jsonData = JSON.Parse(text);
            if (jsonData!=null && jsonData["error"]!=null &&jsonData["error"].AsInt == 40001)
            {
                Debug.LogError(jsonData["msg"]);
                MonoSingleton<EventManager>.Instance.Send("RefreshLoginStatus", jsonData["msg"]);
 

            }

        }

        if (this.onResponseCallback != null)
        {
            
            this.onResponseCallback(this, success, text);
        }
    }

    /// <summary>
    /// Reports the Content-Length as text through the response callback: "0" when the header is
    /// missing or the request did not finish, with success taken from IsSuccess. A header that is
    /// not a number, or one above int.MaxValue, makes int.Parse throw.
    /// </summary>
    public void RequestContentSize(string url, MonoBehaviour mono,APIResponseCallback callback)
    {
        this.onResponseCallback = callback;
        if (!url.StartsWith("http"))
        {
            url = this._baseURL + url;
        }
        this.request = new HTTPRequest(new Uri(url), kHttpMethodHEAD, (request, response) =>
        {
            if (response != null && request.State == HTTPRequestStates.Finished)
            {
                string length = response.GetFirstHeaderValue("content-length");
                int len = 0;
                if (!string.IsNullOrEmpty(length))
                {
                    len = int.Parse(length);
                    Debug.LogFormat("RequestContentSize [{0}] {1} , Content-Length = {2}", response.StatusCode, request.Uri.AbsoluteUri, len);
                }


                if (this.onResponseCallback != null)
                {
                    this.onResponseCallback(this, response.IsSuccess, len.ToString());

                }
            }
            else
            {
                if (this.onResponseCallback != null)
                {
                    this.onResponseCallback(this, false, "0");
                }
            }
            request.Dispose();
           
        });

        this.request.Send();
    }

    /// <summary>
    /// Without forceDownload an existing final file is reported as a 200 success with no request;
    /// an existing .tmp file is deleted and fetched again. For a missing .tmp path whose name
    /// without ".tmp" exists, success is reported with the .tmp path itself, e.g. "a.bin.tmp" when
    /// "a.bin" exists. Replace strips every ".tmp" in the path, not only the ending.
    /// </summary>
    public void DownloadFile(string url, string savePath,
                             APIDownloadProgressCallback progressCallback,
                             APIDownloadCompleteCallback completeCallback, bool forceDownload = false)
    {
        this.downloadSavePath = savePath;
        this.onDownloadProgressCallback = progressCallback;
        this.onDownloadCompleteCallback = completeCallback;
        if (!url.StartsWith("http"))
        {
            url = this._baseURL + url;
        }


        if (!forceDownload)
        {
            if (File.Exists(savePath))
            {
                Debug.Log("DownloadFile exists " + downloadSavePath);

                if (savePath.EndsWith(".tmp"))
                {
                    File.Delete(savePath);
                    Debug.Log("Delete exists File " + downloadSavePath);
                }
                else
                {
                    if (this.onDownloadCompleteCallback != null)
                    {
                        onDownloadCompleteCallback(this, true, 200, downloadSavePath);
                    }
                    return;
                }
            }
            else if (savePath.EndsWith(".tmp"))
            {
                if (File.Exists(savePath.Replace(".tmp", "")))
                {

                    if (this.onDownloadCompleteCallback != null)
                    {
                        onDownloadCompleteCallback(this, true, 200, downloadSavePath);
                    }
                    return;
                }
            }
        }
        else if (File.Exists(savePath))
        {
            // Fragments are appended, so the old file goes first.
            File.Delete(savePath);
        }


        // Streaming makes BestHTTP call OnDownloadingCallback repeatedly while Processing and once
        // more when the request ends.
        this.request = new HTTPRequest(new Uri(url), OnDownloadingCallback);
        this.request.UseStreaming = true;
        this.request.StreamFragmentSize = 512 * 1024; // 512K
        this.request.DisableCache = true;
        Debug.Log("DownloadFile " + request.Uri.AbsoluteUri + " to " + downloadSavePath);
        this.request.Send();
    }
    /// <summary>
    /// Each Processing call appends new fragments and reports downloaded/length, e.g. 1,048,576 of
    /// 4,194,304 bytes gives 0.25. Without a content-length header the length stays -1, so progress
    /// comes out negative. Error, abort and timeout states report code -1 and leave any partial
    /// file on disk, which a later non-forced call to a .tmp path deletes before starting again.
    /// </summary>
    void OnDownloadingCallback(HTTPRequest request, HTTPResponse response)
    {
        if (request.State == HTTPRequestStates.Processing)
        {
            if (downloadContentLength == -1)
            {
                string length = response.GetFirstHeaderValue("content-length");
                if (!string.IsNullOrEmpty(length))
                {
                    this.downloadContentLength = int.Parse(length);
                    Debug.Log("GetFirstHeaderValue content-length = " + this.downloadContentLength);
                }
            }

            ProcessFragments(response.GetStreamedFragments());
            this.downloadProgress = (float)(downloadedLength) / this.downloadContentLength;
            if (this.onDownloadProgressCallback != null)
            {
                this.onDownloadProgressCallback(this, this.downloadProgress);
            }
        }
        else if (request.State == HTTPRequestStates.Finished)
        {
            if (response.IsSuccess)
            {
                // Fragments that arrived after the last Processing call are written here, before
                // completion is reported.
                ProcessFragments(response.GetStreamedFragments());

                if (response.IsStreamingFinished)
                {

                    if (this.onDownloadProgressCallback != null)
                    {
                        this.onDownloadProgressCallback(this, 1.0f);
                    }
                    Debug.LogFormat("Download Complete [{0}] {1} to {2} , data = {3} bytes", response.StatusCode, request.Uri.AbsoluteUri, downloadSavePath, downloadedLength);
                    if (this.onDownloadCompleteCallback != null)
                    {
                        this.onDownloadCompleteCallback(this, true, response.StatusCode, this.downloadSavePath);
                    }

                }
                else
                {
                    if (this.onDownloadCompleteCallback != null)
                    {
                        this.onDownloadCompleteCallback(this, false, response.StatusCode, "Finished but Is not StreamingFinished");
                    }
                }
            }
            else
            {
                // The error body was written as it streamed in; it is no download.
                if (File.Exists(this.downloadSavePath))
                {
                    File.Delete(this.downloadSavePath);
                }
                if (this.onDownloadCompleteCallback != null)
                {
                    this.onDownloadCompleteCallback(this, false, response.StatusCode, "Finished but Is not Success");
                }
            }
        }
        else
        {
            string nsError = request.State.ToString();
            if (request.State == HTTPRequestStates.Error && request.Exception != null)
            {
                nsError = nsError + ":" + request.Exception.Message;
            }
            if (this.onDownloadCompleteCallback != null)
            {
                this.onDownloadCompleteCallback(this, false, -1, nsError);
            }
        }
    }

    /// <summary>
    /// Opens the file in Append mode on every call, creating it if absent, so fragments written
    /// across calls add up in order.
    /// </summary>
    void ProcessFragments(List<byte[]> fragments)
    {
        if (fragments != null && fragments.Count > 0)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(this.downloadSavePath, System.IO.FileMode.Append))
            {
                foreach (var buff in fragments)
                {
                    fs.Write(buff, 0, buff.Length);
                    downloadedLength += buff.Length;

                }
            }
        }
    }



    /// <summary>
    /// Builds "?" plus key=value pairs joined by "&amp;" with no escaping, e.g. {a:"1", b:"2"}
    /// gives "?a=1&amp;b=2". The final Remove drops the trailing "&amp;"; for an empty dictionary
    /// it drops the "?" and returns "".
    /// </summary>
    public static string ParamsUrlFromDict(Dictionary<string, string> dict)
    {
        string ret = "?";
        foreach (var pair in dict)
        {
            ret = ret + pair.Key + "=" + pair.Value + "&";
        }

        ret=ret.Remove(ret.Length-1);

        return ret;

    }
}
