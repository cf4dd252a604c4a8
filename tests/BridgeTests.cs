/*
 * Exercises the phone bridge, the toast dialogs, the audio controllers, the HTTP API client and
 * the image loader against the local test server of each Game fixture. Each test creates a Game in
 * a using statement and drives the game code. Before asserting, it lets pending callbacks and
 * requests finish with game.Settle, Host.RunUntilIdle or Host.Wait. Checks read the native calls
 * recorded in ControlManager.Calls, the requests the server received (Last, Sent, Requests) and
 * the state of components and static data. Several tests dispose the server partway, so later
 * steps can only succeed from caches or must fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>Phone bridge, toasts, sound, API client and image loading, as the game uses them.</summary>
public class BridgeTests
{
    [Fact]
    public void Phone_bridge_calls_reach_the_phone_and_its_answers_do_their_part()
    {
        // Marking the player logged in lets OnWechatShare below reach shareToChat; the next test
        // shows a share without login asking for a WeChat code instead.
        using var game = Game.AtQuiz(g => Game.Data.isLogin = 1);
        int videos = 0, tenSeconds = 0;
        // The two counters show that the answers to showRewardVideo and showTenSecondsDialog come
        // back through the NativeHelperCallBack actions exactly once each.
        var callback = MonoSingleton<NativeHelperCallBack>.Instance;
        callback.onVideoCloseAction = () => videos++;
        callback.onTenSecondsAction = () => tenSeconds++;
        NativeHelper.OnShowRewardVideo();
        NativeHelper.OnShowTenSecondsDialog(10, 5, 1);
        NativeHelper.OnShowBanner(true);
        NativeHelper.OnRequestPermission();
        NativeHelper.OnRequestAdInit();
        NativeHelper.OnShowInsertVideo();
        NativeHelper.OnGetDeviceInfo();
        NativeHelper.OnWechatShare("http://share", "t", "c", "i");
        NativeHelper.OnShowInteractiveAD(1);
        game.Settle();
        Assert.Equal(1, videos);
        Assert.Equal(1, tenSeconds);
        // A recorded call is the method name with its arguments joined by comma and space; a bool
        // prints through its ToString, so OnShowBanner(true) is expected as showBanner(True).
        foreach (var call in new[] { "showRewardVideo()", "showTenSecondsDialog(10, 5, 1)", "showBanner(True)", "requestPermission()",
                                     "requestAdInit()", "showInsertVideo()", "getDeviceInfo()", "shareToChat(http://share, t, c, i)" })
            Assert.Contains(call, ControlManager.Calls);
        // The device info is expected to reach the server as fields of the last monitor/Activate
        // request.
        Assert.Equal("a1b2c3d4e5f60718", game.Last("monitor/Activate")["andriodid"]);
        Assert.Equal("860000000000001", game.Last("monitor/Activate")["imei"]);
        Assert.Single(game.Sent("abc/hudong"));
        string server = "http://127.0.0.1:" + game.Server.Port + "/";
        Assert.Contains("showInteractiveAD(" + server + "files/avatar2.png, " + server + "ad/2)", ControlManager.Calls);

        // game.Send delivers a message by name as if the phone had sent it; the city goes to
        // abc/is_p, and with that endpoint's default answer ShowManyRedBag becomes 1.
        game.Send("reportAddressCallBack", "深圳");
        Assert.Equal("深圳", game.Last("abc/is_p")["city"]);
        Assert.Equal(1, Game.Data.ShowManyRedBag);
    }

    [Fact]
    public void Phone_bridge_failed_video_share_before_login_and_closed_address()
    {
        // The abc/is_p answer is given is_open 0, which the end of this test expects to clear
        // ShowManyRedBag; no login is set here.
        using var game = Game.AtQuiz(g => g.Answer("abc/is_p", "is_open", 0));
        int videos = 0;
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = () => videos++;
        // A showVideoCallBack carrying a failure text must not count as a closed video; the text
        // is shown as a toast instead.
        game.Send("showVideoCallBack", "广告加载失败");
        Assert.Equal(0, videos);
        Assert.Equal("广告加载失败", game.Toast);

        // Without a login, sharing is expected to ask the phone for a WeChat code, make no
        // shareToChat call and leave the player logged in after Settle.
        NativeHelper.OnWechatShare("http://share", "t", "c", "i");
        game.Settle();
        Assert.DoesNotContain(ControlManager.Calls, c => c.StartsWith("shareToChat"));
        Assert.Contains("getWeChatCode(WECHAT_APP_ID)", ControlManager.Calls);
        Assert.Equal((int)IsLogin.YES, Game.Data.isLogin);

        // Starting from 1 shows that the closed answer resets the flag rather than leaving it as
        // it was.
        Game.Data.ShowManyRedBag = 1;
        game.Send("reportAddressCallBack", "北京");
        Assert.Equal(0, Game.Data.ShowManyRedBag);
    }

    [Fact]
    public void Toasts_fade_in_and_out_and_a_toast_is_ignored_while_showing()
    {
        using var game = Game.AtQuiz();
        var image = game.Object("DialogPanel").GetComponent<Image>();
        var text = game.Object("DialogPanel/Text").GetComponent<Text>();
        MonoSingleton<DialogPanel>.Instance.showDialog("第一条");
        // Half a second of Host.Wait is expected to bring both the panel image and its text to
        // full alpha.
        Host.Wait(0.5f);
        Assert.Equal(1f, image.color.a);
        Assert.Equal(1f, text.color.a);
        // A second toast while the first is visible is dropped, not queued, so the text keeps the
        // first message.
        MonoSingleton<DialogPanel>.Instance.showDialog("第二条");
        Assert.Equal("第一条", text.text);
        // Two more seconds take both alphas back to zero; after that a new toast is accepted at
        // once, with no wait before its text is checked.
        Host.Wait(2);
        Assert.Equal(0f, image.color.a);
        Assert.Equal(0f, text.color.a);
        MonoSingleton<DialogPanel>.Instance.showDialog("第三条");
        Assert.Equal("第三条", text.text);

        MonoSingleton<ImageDialog>.Instance.Show("已获得6倍的奖励");
        Host.Wait(0.5f);
        Assert.Equal("已获得6倍的奖励", game.Text("ImageDialog/Text"));
        Assert.Equal(1f, game.Object("ImageDialog").GetComponent<Image>().color.a);
        Host.Wait(2);
        Assert.Equal(0f, game.Object("ImageDialog/Text").GetComponent<Text>().color.a);
    }

    [Fact]
    public void Sound_plays_effects_and_music_and_caches_the_downloaded_song()
    {
        using var game = new Game();
        var ctrl = MonoSingleton<AudioCtrl>.Instance;
        var sources = ctrl.GetComponents<AudioSource>();
        ctrl.PlayEffectAudio("coin");
        Assert.Contains("[sound] once coin", Host.Logs);
        // A second PlayBgAudio while a track is playing is expected to leave the first clip in
        // place.
        ctrl.PlayBgAudio("six");
        ctrl.PlayBgAudio("five");
        Assert.True(sources[0].isPlaying);
        Assert.Equal("six", sources[0].clip.name);
        // SetBgVolum sets only the first source to 0.5, and OnVoiceOpen then brings every source
        // to 1 rather than back to 0.5.
        ctrl.SetBgVolum(0.5f);
        Assert.Equal(0.5f, sources[0].volume);
        ctrl.OnVoiceClose();
        Assert.All(sources, s => Assert.Equal(0f, s.volume));
        ctrl.OnVoiceOpen();
        Assert.All(sources, s => Assert.Equal(1f, s.volume));
        ctrl.IsPlayBgAudio(false);
        Assert.False(sources[0].isPlaying);

        var audio = MonoSingleton<AudioManager>.Instance;
        string song = "http://127.0.0.1:" + game.Server.Port + "/files/song7.mp3";
        AudioClip played = null;
        audio.OnMp3PlayCall = clip => played = clip;
        // PlayMp3 is expected to download the song, cache it as audios/song7.mp3 under the
        // temporary cache path and hand the clip to OnMp3PlayCall after Settle; the cached file
        // holds the 10 served bytes.
        audio.PlayMp3(song);
        game.Settle();
        Assert.Equal("song7", played.name);
        Assert.True(audio._audioSource.isPlaying);
        Assert.Equal(10, new FileInfo(Path.Combine(Application.temporaryCachePath, "audios", "song7.mp3")).Length);
        audio.StopMp3(song);
        Assert.False(audio._audioSource.isPlaying);
        // Stopping song8 before Settle is expected to keep it from playing once its download
        // completes.
        string other = song.Replace("song7", "song8");
        audio.PlayMp3(other);
        audio.StopMp3(other);
        game.Settle();
        Assert.False(audio._audioSource.isPlaying);

        // With the server gone, song7 can only come from the file cached above, so this checks
        // that the cache is read.
        game.Server.Dispose();
        audio.PlayMp3(song);
        game.Settle();
        Assert.Equal("song7", audio._audioSource.clip.name);
        audio.StopMp3(song);

        // The opening and right sounds play through the same source as the mp3s, and the opening
        // sound does not loop.
        audio.PlayOpenSound();
        game.Settle();
        Assert.Equal("Open", audio._audioSource.clip.name);
        Assert.False(audio._audioSource.loop);
        audio.StopMp3(song);
        audio.PlayRightSound();
        game.Settle();
        Assert.Equal("Right", audio._audioSource.clip.name);
        Assert.True(audio._audioSource.isPlaying);
        // After an mp3 has played and stopped, PlayRightSound is expected to log a one-shot Right
        // at once, with no Settle.
        audio.PlayMp3(song);
        game.Settle();
        audio.StopMp3(song);
        audio.PlayRightSound();
        Assert.Equal("[sound] once Right", Host.Logs.Last());
    }

    /// <summary>
    /// Runs a request whose callback stores ok and text, requires Host.RunUntilIdle to return true,
    /// then returns what the callback stored, or (false, null) if it never ran. The object that
    /// send returns is ignored, so lambdas around void methods return null.
    /// </summary>
    static (bool ok, string text) Call(Func<APIRequest.APIResponseCallback, object> send)
    {
        (bool, string) result = (false, null);
        send((request, ok, text) => result = (ok, text));
        Assert.True(Host.RunUntilIdle());
        return result;
    }

    [Fact]
    public void API_client_sends_enciphered_GET_and_POST_raw_data_and_native_headers()
    {
        using var game = new Game();
        // The parameters and the os and version headers are expected to reach the server with
        // their plain values, and the answer JSON carries data.b = 2.
        var got = Call(cb => APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "core/a", new Dictionary<string, string> { { "uid", "7" }, { "lv", "3" } }, cb));
        Assert.True(got.ok);
        Assert.Equal(2, SimpleJSON.JSON.Parse(got.text)["data"]["b"].AsInt);
        Assert.Equal("7", game.Last("core/a")["uid"]);
        Assert.Equal("3", game.Last("core/a")["lv"]);
        Assert.Equal("andriod", game.Server.Requests("core/a").Last().Headers["os"]);
        Assert.Equal("101", game.Server.Requests("core/a").Last().Headers["version"]);

        // +, / and = have their own meaning in form encoding and Base64, so a uid made of them
        // must come through the POST unchanged.
        got = Call(cb => APIRequest.Create().Send(BestHTTP.HTTPMethods.Post, "login/uid", new Dictionary<string, string> { { "uid", "a+b/c=" } }, cb));
        Assert.True(got.ok);
        Assert.Equal("a+b/c=", game.Last("login/uid")["uid"]);

        // nativeHeadersDict is static, so it is reset right after the request, before an assertion
        // could fail and leave it set. With it set, os is replaced, channel is added, version is
        // not sent and the dictionary's User-Agent is not used.
        APIRequest.nativeHeadersDict = new Dictionary<string, string> { { "os", "android-native" }, { "channel", "store" }, { "User-Agent", "native" } };
        got = Call(cb => { APIRequest.Create().SendRawData("video/in", "raw", cb); return null; });
        APIRequest.resetNativeHeaders();
        Assert.True(got.ok);
        var raw = game.Server.Requests("video/in").Last();
        Assert.Equal("android-native", raw.Headers["os"]);
        Assert.Equal("store", raw.Headers["channel"]);
        Assert.False(raw.Headers.ContainsKey("version"));
        Assert.NotEqual("native", raw.Headers.GetValueOrDefault("user-agent"));

        string file = "http://127.0.0.1:" + game.Server.Port + "/files/song3.mp3";
        // RequestContentSize is expected to report the size as text: "10" for the 10-byte song.
        got = Call(cb => { APIRequest.Create().RequestContentSize(file, null, cb); return null; });
        Assert.Equal((true, "10"), got);

        // The saved test URL is what initTestUrlConfig turns bUseTestServer back on from; saving
        // an empty URL with false turns it off again and undoes the saved setting.
        APIRequest.setTestUrlPersistent("http://test.example/game/", true);
        APIRequest.bUseTestServer = false;
        APIRequest.initTestUrlConfig();
        Assert.True(APIRequest.bUseTestServer);
        APIRequest.setTestUrlPersistent("", false);
        Assert.False(APIRequest.bUseTestServer);
    }

    [Fact]
    public void API_client_downloads_to_a_file_and_keeps_an_existing_one()
    {
        using var game = new Game();
        string url = "http://127.0.0.1:" + game.Server.Port + "/files/song4.mp3";
        string path = Path.Combine(Application.temporaryCachePath, "song4.mp3");
        var progress = new List<float>();
        (bool ok, int code, string path) done = default;
        // Progress values are collected to check that the last one reported is 1 once the 10-byte
        // file is written.
        APIRequest.Create().DownloadFile(url, path, (r, p) => progress.Add(p), (r, ok, code, p) => done = (ok, code, p));
        Assert.True(Host.RunUntilIdle());
        Assert.Equal((true, 200, path), done);
        Assert.Equal(1f, progress.Last());
        Assert.Equal(new byte[] { (byte)'I', (byte)'D', (byte)'3', 3, 0, 0, 0, 0, 0, 0 }, File.ReadAllBytes(path));
        // The true argument forces a new download over the existing file: once the server is gone
        // below, the forced call fails, while the call without it still succeeds.
        APIRequest.Create().DownloadFile(url, path, null, (r, ok, code, p) => done = (ok, code, p), true);
        Assert.True(Host.RunUntilIdle());
        Assert.Equal(10, new FileInfo(path).Length);

        string missing = Path.Combine(Application.temporaryCachePath, "none.mp3");
        // A 404 answer is expected to report failure with that code and leave no file at the
        // target.
        APIRequest.Create().DownloadFile(url.Replace("song4", "none"), missing, null, (r, ok, code, p) => done = (ok, code, p));
        Assert.True(Host.RunUntilIdle());
        Assert.Equal((false, 404), (done.ok, done.code));
        Assert.False(File.Exists(missing));

        // An existing target whose name ends in .part.tmp is not kept: its 5 bytes of stale text
        // are replaced by the 10 served bytes.
        string tmp = path + ".part.tmp";
        File.WriteAllText(tmp, "stale");
        APIRequest.Create().DownloadFile(url, tmp, null, (r, ok, code, p) => done = (ok, code, p));
        Assert.True(Host.RunUntilIdle());
        Assert.Equal((true, 200, tmp), done);
        Assert.Equal(10, new FileInfo(tmp).Length);

        game.Server.Dispose();
        done = default;
        // Without the force flag an existing file is reported at once as a 200 success, with no
        // request made and no RunUntilIdle needed.
        APIRequest.Create().DownloadFile(url, path, null, (r, ok, code, p) => done = (ok, code, p));
        Assert.Equal((true, 200, path), done);
        // Forcing with no server gives code -1 and an error text starting with "Error:" in place
        // of the path.
        APIRequest.Create().DownloadFile(url, path, null, (r, ok, code, p) => done = (ok, code, p), true);
        Assert.True(Host.RunUntilIdle());
        Assert.Equal((false, -1), (done.ok, done.code));
        Assert.StartsWith("Error:", done.path);
    }

    [Fact]
    public void API_client_no_network_error_40001_time_out_and_refused_connection()
    {
        using var game = new Game();
        int before = game.Server.Requests().Count;
        // With no network the callback fires at once with the reachability text, and no request
        // reaches the server.
        Host.Reachability = NetworkReachability.NotReachable;
        (bool ok, string text) got = (true, null);
        APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "core/a", new Dictionary<string, string>(), (r, ok, text) => got = (ok, text));
        Assert.Equal((false, "NetworkReachability NotReachable"), got);
        Assert.True(Host.RunUntilIdle());
        Assert.Equal(before, game.Server.Requests().Count);
        Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        // Error 40001 still counts as a successful call, but raises RefreshLoginStatus with the
        // server's msg as its first parameter.
        game.Server.Answer("core/a")["error"] = 40001;
        game.Server.Answer("core/a")["msg"] = "登录已失效";
        object[] refresh = null;
        MonoSingleton<EventManager>.Instance.Register("RefreshLoginStatus", p => refresh = p);
        got = Call(cb => APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "core/a", new Dictionary<string, string>(), cb));
        Assert.True(got.ok);
        Assert.Equal("登录已失效", refresh[0].ToString());

        // This listener accepts connections but never answers, so a request with a 0.3 second
        // time-out must end with "Time Out!".
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        string silentBase = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/game/";
        got = Call(cb => APIRequest.Create(silentBase).SetTimeOut(0.3).Send(BestHTTP.HTTPMethods.Get, "core/a", new Dictionary<string, string>(), cb));
        Assert.Equal((false, "Time Out!"), got);
        silent.Stop();
        // An HttpListener on the same port closes its first response without a body; the client is
        // expected to report that as a failure with empty text.
        var empty = new HttpListener();
        empty.Prefixes.Add(silentBase.Replace("game/", ""));
        empty.Start();
        empty.GetContextAsync().ContinueWith(t => t.Result.Response.Close());
        got = Call(cb => APIRequest.Create(silentBase).Send(BestHTTP.HTTPMethods.Get, "core/a", new Dictionary<string, string>(), cb));
        empty.Stop();
        Assert.Equal((false, ""), got);

        got = Call(cb => APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "none", new Dictionary<string, string>(), cb));
        Assert.Equal((false, "not found"), got);

        // With the server disposed, the connection is refused and the error text says so.
        game.Server.Dispose();
        got = Call(cb => APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "core/a", new Dictionary<string, string>(), cb));
        Assert.False(got.ok);
        Assert.Contains("refused", got.text);
    }

    [Fact]
    public void Image_loader_sets_sprites_caches_in_memory_and_on_disk()
    {
        using var game = new Game();
        string root = "http://127.0.0.1:" + game.Server.Port + "/files/";
        // The first load is asynchronous; the second load of the same URL gets the same sprite
        // with no RunUntilIdle, from memory.
        var first = new GameObject("a").AddComponent<Image>();
        ImageLoader.Instance.LoadImage(root + "avatar5.png", first);
        Assert.True(Host.RunUntilIdle());
        Assert.Equal(64, first.sprite.texture.height);
        var second = new GameObject("b").AddComponent<Image>();
        ImageLoader.Instance.LoadImage(root + "avatar5.png", second);
        Assert.Same(first.sprite, second.sprite);
        var avatar5 = first.sprite;

        // FetchImage loads without a target image; the avatar6 load after the server is gone
        // relies on it.
        ImageLoader.Instance.FetchImage(root + "avatar6.png");
        Assert.True(Host.RunUntilIdle());
        // The disk cache file is named by md5String of the URL without its query, so ?v=1 and the
        // later versions share one file.
        ImageLoader.Instance.LoadImage(root + "avatar7.png?v=1", first);
        Assert.True(Host.RunUntilIdle());
        var missing = new GameObject("f").AddComponent<Image>();
        // A URL under a path the server does not serve leaves the sprite null.
        ImageLoader.Instance.LoadImage(root.Replace("files", "gone") + "avatar7.png?v=1", missing);
        Assert.True(Host.RunUntilIdle());
        Assert.Null(missing.sprite);
        string avatar7 = Path.Combine(Application.persistentDataPath, "imgs", UtilTools.md5String(root + "avatar7.png"));
        Assert.True(File.Exists(avatar7));

        game.Server.Dispose();
        ImageLoader.Instance.LoadImage(root + "avatar6.png", second);
        Assert.Equal(64, second.sprite.texture.width);
        var third = new GameObject("c").AddComponent<Image>();
        ImageLoader.Instance.LoadImage(root + "avatar7.png?v=2", third);
        Assert.Equal(64, third.sprite.texture.width);

        // A different query string still hits the cached avatar7 sprite. After clearMemoryCache,
        // avatar7 comes back from disk as a new sprite, while avatar5 is expected to keep its old
        // sprite.
        var fourth = new GameObject("d").AddComponent<Image>();
        ImageLoader.Instance.LoadImage(root + "avatar7.png?v=3", fourth);
        Assert.Same(third.sprite, fourth.sprite);
        ImageLoader.Instance.clearMemoryCache();
        ImageLoader.Instance.LoadImage(root + "avatar7.png?v=4", fourth);
        Assert.NotSame(third.sprite, fourth.sprite);
        ImageLoader.Instance.LoadImage(root + "avatar5.png", fourth);
        Assert.Same(avatar5, fourth.sprite);
        // With the disk file deleted and the server down, nothing can supply avatar7, so the
        // sprite stays null.
        File.Delete(avatar7);
        fourth = new GameObject("e").AddComponent<Image>();
        ImageLoader.Instance.LoadImage(root + "avatar7.png?v=5", fourth);
        Assert.True(Host.RunUntilIdle());
        Assert.Null(fourth.sprite);
    }
}
