using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>UI helpers and utilities.</summary>
public class HelpersTests
{
    [Fact]
    public void UIAdaptive_matches_height_on_wide_screens_and_width_on_narrow_ones()
    {
        // The resolution is set in the before callback so it is already in place when the scene is
        // built and UIAdaptive first runs. At 2340×1080 the height is matched (1), so y stays 750
        // and x becomes 750 × 2340 / 1080 = 1625. At 1024×768 the width is matched (0), so x stays
        // 1334 and y becomes 1334 × 768 / 1024 = 1000.5.
        using (var game = new Game(g => Screen.SetResolution(2340, 1080, true)))
        {
            var adaptive = Scene.Canvas.GetComponent<UIAdaptive>();
            Assert.Equal(1f, Scene.Canvas.GetComponent<CanvasScaler>().matchWidthOrHeight);
            Assert.Equal(1625f, adaptive.GetRealScaleResolution().x, 0);
            Assert.Equal(750f, adaptive.GetRealScaleResolution().y);
        }
        using (var game = new Game(g => Screen.SetResolution(1024, 768, true)))
        {
            var adaptive = Scene.Canvas.GetComponent<UIAdaptive>();
            Assert.Equal(0f, Scene.Canvas.GetComponent<CanvasScaler>().matchWidthOrHeight);
            Assert.Equal(1334f, adaptive.GetRealScaleResolution().x);
            Assert.Equal(1000.5f, adaptive.GetRealScaleResolution().y, 1);
            // A manual match value holds only until Adaptive runs again. Adaptive reads the
            // current screen, so after the switch to the wide resolution it sets the match back to
            // 1.
            adaptive.SetCanvasMatchModel(0.5f);
            Assert.Equal(0.5f, Scene.Canvas.GetComponent<CanvasScaler>().matchWidthOrHeight);
            Screen.SetResolution(2340, 1080, true);
            adaptive.Adaptive();
            Assert.Equal(1f, Scene.Canvas.GetComponent<CanvasScaler>().matchWidthOrHeight);
        }
    }

    [Fact]
    public void UIManager_CircleImage_loading_tips_and_the_flying_coin()
    {
        using var game = Game.AtQuiz();
        // Switching to tab 3 first makes tixianPanel the shown panel. UIManager, created
        // afterwards, finds it but returns null for mainPanel, which the switch has hidden.
        game.Click("bottomPanel/3");
        var ui = new GameObject("UIManager").AddComponent<UIManager>();
        Assert.Equal("tixianPanel", ui.GetPanel("tixianPanel").name);
        Assert.Null(ui.GetPanel("mainPanel"));
        // GetUIByName reaches a control nested several levels inside the panel, and an unknown
        // panel name throws KeyNotFoundException rather than returning null.
        Assert.Equal("Canvas/tixianPanel/record/Image/close", Host.PathOf(ui.GetUIByName("tixianPanel", "close")));
        Assert.Throws<KeyNotFoundException>(() => ui.GetUIByName("unknown", "close"));

        var circle = new GameObject("circle").AddComponent<CircleImage>();
        // A full circle gives 61 vertices and 180 = 60 × 3 indices. At fillPercent 0.5 it gives 31
        // vertices and 87 = 29 × 3 indices, one triangle fewer than half of the full circle.
        Assert.Equal(61, Host.BuildMesh(circle).currentVertCount);
        Assert.Equal(180, Host.BuildMesh(circle).currentIndexCount);
        circle.fillPercent = 0.5f;
        Assert.Equal(31, Host.BuildMesh(circle).currentVertCount);
        Assert.Equal(87, Host.BuildMesh(circle).currentIndexCount);

        var loading = Host.FindPath("Canvas/loading");
        loading.SetActive(true);
        game.Settle();
        loading.SendMessage("ChangeTips");
        Assert.Contains(game.Text("loading/Text"), loading.GetComponent<AnimationEvent>().TipsStrArray);

        game.Click("bottomPanel/0");
        var main = game.Object("mainPanel/main").transform;
        // The lambda re-scans on every call because coinItem objects appear over time. The loop
        // waits at most 100 frames of 0.05 s for a new one, then follows the newest.
        Func<Transform[]> coins = () => Host.Below(main).Where(t => t.GetComponents<coinItem>().Length > 0).ToArray();
        int before = coins().Length;
        for (int i = 0; i < 100 && coins().Length == before; i++) Host.Frame(0.05f);
        var coin = coins().Last();
        Host.Wait(1.5f);
        // 1.5 s after spawning, the coin has faded slightly and risen 30 to 60 units. After a
        // further 4.6 s it has been destroyed, which Unity's overloaded == reports as equal to
        // null.
        Assert.InRange(coin.GetComponent<Image>().color.a, 0.85f, 0.95f);
        Assert.InRange(coin.localPosition.y, 30, 60);
        Host.Wait(4.6f);
        Assert.True(coin == null);
    }

    [Fact]
    public void Utilities_hash_convert_colours_arrays_versions_and_paths()
    {
        // EncryptString returns a lowercase hex MD5 digest and agrees with md5String on non-ASCII
        // text, and base64String encodes the text's bytes.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", UtilTools.EncryptString("abc"));
        Assert.Equal(UtilTools.md5String("猜歌"), UtilTools.EncryptString("猜歌"));
        Assert.Equal("YWJj", UtilTools.base64String("abc"));

        // hexToColor accepts a # or 0x prefix. Six digits give an opaque colour, and eight are
        // read as red, green, blue, alpha. getColor narrows each channel to a byte, so 300 wraps
        // to 44, before dividing by 255.
        Assert.Equal(new Color(1, 128 / 255f, 0, 1), UtilTools.hexToColor("#FF8000"));
        Assert.Equal(new Color(17 / 255f, 34 / 255f, 51 / 255f, 68 / 255f), UtilTools.hexToColor("0x11223344"));
        Assert.Equal(new Color(44 / 255f, 1, 0, 1), UtilTools.getColor(300, 255, 0, 255));

        // Int and float arrays survive a round trip through bytes, including negatives and 70000,
        // which needs more than two bytes. The two extra trailing bytes, too few for another
        // float, are dropped.
        Assert.Equal(new[] { 70000, -5, 1 }, UtilTools.byteArr2IntArr(UtilTools.intArr2ByteArr(new[] { 70000, -5, 1 })));
        Assert.Equal(new[] { 1.5f, -2f }, UtilTools.byteArr2FloatArr(UtilTools.floatArr2ByteArr(new[] { 1.5f, -2f }).Concat(new byte[2]).ToArray()));
        Assert.Equal(new byte[] { 44, 255 }, UtilTools.intArrToByteArr(new[] { 300, -1 }));
        Assert.Equal(new[] { 44, 255 }, UtilTools.byteArrToIntArr(new byte[] { 44, 255 }));
        Assert.Equal(new sbyte[] { -56, -128 }, UtilTools.intArrToSByteArr(new[] { 200, 128 }));
        Assert.Equal(new[] { -56, -128 }, UtilTools.sbyteArrToIntArr(new sbyte[] { -56, -128 }));
        Assert.Single(UtilTools.shortArr2ByteArr(new short[0]));
        // SplitArray takes both indexes inclusively, so positions 1 to 2 of {1,2,3,4} give {2,3}.
        // An end past the array throws a plain Exception, which Assert.Throws matches exactly.
        Assert.Equal(new short[] { 2, 3 }, UtilTools.SplitArray(new short[] { 1, 2, 3, 4 }, 1, 2));
        Assert.Throws<Exception>(() => UtilTools.SplitArray(new short[] { 1 }, 0, 3));
        // convert32to16k keeps the samples at even indexes, so an odd-length input keeps its last
        // sample.
        Assert.Equal(new[] { 1f, 3f }, UtilTools.convert32to16k(new[] { 1f, 2f, 3f, 4f }));
        Assert.Equal(new[] { 1f, 3f, 5f }, UtilTools.convert32to16k(new[] { 1f, 2f, 3f, 4f, 5f }));
        Assert.Equal("[1,2,]", UtilTools.listToString(new List<int> { 1, 2 }));
        Assert.Equal("[]", UtilTools.arrToString(new int[0]));

        Assert.True(UtilTools.checkDen(8));
        Assert.False(UtilTools.checkDen(6));
        Assert.False(UtilTools.checkDen(0));
        // compareVersion compares the dot-separated parts as numbers, so 10 beats 9, and it
        // returns -1, 0 or 1. Part counts that differ throw.
        Assert.Equal(1, UtilTools.compareVersion("1.10", "1.9"));
        Assert.Equal(0, UtilTools.compareVersion("1.2", "1.2"));
        Assert.Equal(-1, UtilTools.compareVersion("1.2", "1.3"));
        Assert.ThrowsAny<Exception>(() => UtilTools.compareVersion("1", "1.0"));

        // getLastPath drops the query string and keeps what follows the last slash, which is empty
        // when the path ends in a slash.
        Assert.Equal("c.mp3", UtilTools.getLastPath("http://a/b/c.mp3?t=1"));
        Assert.Equal("", UtilTools.getLastPath("http://a/b/"));
        Assert.Equal(new[] { 1, 2, 3, 4, 5, -1 }, new[] { "a.MP4", "b.wav", "c.PNG", "d.bgt", "e.srt", "f.txt" }.Select(UtilTools.isMediaLink));
        Assert.True(UtilTools.isHttpLink("WWW.x.com"));
        Assert.False(UtilTools.isHttpLink("ftp://x"));
    }

    [Fact]
    public void Utilities_dates_files_text_size_screenshot_flash_and_platform()
    {
        // No Game is built here, so the host is reset onto a fresh folder directly to give
        // persistentDataPath and the saved files an empty home.
        Host.Reset(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        // begin counts seconds from the epoch taken in local time, so the formatted results hold
        // in any time zone. end is exactly 31 days later.
        long begin = (long)(new DateTime(2026, 3, 4, 5, 6, 7) - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds;
        long end = begin + 86400 * 31;
        Assert.Equal("2026年03月04日 - 2026年04月04日", UtilTools.calDiplomaTime(begin, end));
        // The third argument picks the format. The default and 1 show both ends, while 2 to 5 show
        // only the start: with the year, as a time with seconds, with a two-digit year, or as hour
        // and minute.
        Assert.Equal("03/04 05:06 - 04/04 05:06", UtilTools.calDiplomaTime(begin, end, 1));
        Assert.Equal("2026/03/04 05:06", UtilTools.calDiplomaTime(begin, end, 2));
        Assert.Equal("05:06:07", UtilTools.calDiplomaTime(begin, end, 3));
        Assert.Equal("26/03/04 05:06", UtilTools.calDiplomaTime(begin, end, 4));
        Assert.Equal("05:06", UtilTools.calDiplomaTime(begin, end, 5));
        Assert.EndsWith(DateTime.Now.ToString("yyyy年MM月dd日"), UtilTools.calDiplomaTime(begin, 0, 0));
        // The number is 10, then the end day as yyyyMMdd, then end % 601 padded to three digits.
        // The first argument does not appear in it.
        Assert.Equal("1020260404" + (end % 601).ToString("D3"), UtilTools.getDiplomaNumber("x", end));

        UtilTools.saveStringFile("你好", "note.txt");
        Assert.Equal("你好", UtilTools.getSavedString("note.txt"));
        Assert.Equal("", UtilTools.getSavedString("none.txt"));
        string note = Path.Combine(Application.persistentDataPath, "note.txt");
        // The two CJK characters take 6 bytes in UTF-8, and md5file matching md5String shows the
        // file holds exactly those bytes. A missing file reports -1.
        Assert.Equal(6, UtilTools.getFileSize(note));
        Assert.Equal(-1, UtilTools.getFileSize(note + "x"));
        Assert.Equal(UtilTools.md5String("你好"), UtilTools.md5file(note));
        UtilTools.CreateDirIfNotExists(Application.persistentDataPath + "/sub");
        File.WriteAllText(Application.persistentDataPath + "/sub/a", "1234");
        Assert.True(UtilTools.getDirectorySize(Application.persistentDataPath) >= 6);
        Assert.Equal(4, UtilTools.getDirectorySize(Application.persistentDataPath + "/sub"));
        // findBgtPath returns an existing full path as given and looks a bare name up in
        // persistentDataPath. When neither exists, it falls back to bgt/demo.bgt there.
        Assert.Equal(note, UtilTools.findBgtPath(note));
        File.WriteAllText(Application.persistentDataPath + "/song.bgt", "");
        Assert.Equal(Application.persistentDataPath + "/song.bgt", UtilTools.findBgtPath("song.bgt"));
        Assert.Equal(Application.persistentDataPath + "/bgt/demo.bgt", UtilTools.findBgtPath("none.bgt"));
        UtilTools.deleteFile(note);
        Assert.False(File.Exists(note));

        // localVersion is Application.version until the asset-bundle flag file exists; after that,
        // the file's first line is used.
        Assert.Equal(Application.version, UtilTools.localVersion());
        Directory.CreateDirectory(UtilTools.AssetBundleLocalExtractPath);
        File.WriteAllText(UtilTools.assetBundleFlagFilePath, "2.3.4\nx");
        Assert.Equal("2.3.4", UtilTools.localVersion());

        var label = new GameObject("label").AddComponent<Text>();
        label.fontSize = 20;
        // GetTextLength measures the string passed in, not label.text, which is still empty at
        // this point.
        Assert.Equal(40, UtilTools.GetTextLength("ab猜", label));
        label.text = "ab猜";
        var fitter = label.gameObject.AddComponent<ContentSizeFitter>();
        fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        fitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
        Assert.Equal(new Vector2(40, 0), UtilTools.GetPreferredSize(label.gameObject));

        var shot = UtilTools.CaptureCamera(new GameObject("cam").AddComponent<Camera>(), new Rect(0, 0, 40, 30));
        string png = Path.Combine(Application.persistentDataPath, "shot.png");
        UtilTools.SavePNG(shot, png);
        var back = new Texture2D(0, 0);
        Assert.True(back.LoadImage(File.ReadAllBytes(png)));
        Assert.Equal((40, 30), (back.width, back.height));

        // initFlashLight reports false here, yet startFlash and stopFlash still switch the flash
        // mode between torch and off, and isFlashLightOn follows it.
        Assert.False(UtilTools.initFlashLight());
        UtilTools.startFlash();
        Assert.True(UtilTools.isFlashLightOn());
        Assert.Equal("torch", CameraDevice.AppliedFlashMode);
        UtilTools.stopFlash();
        Assert.False(UtilTools.isFlashLightOn());
        Assert.Equal("off", CameraDevice.AppliedFlashMode);
        UtilTools.releaseAndroidCamera();
        Assert.False(UtilTools.isFlashLightOn());

        Assert.True(PlatformUtil.isAndroid());
        Assert.True(PlatformUtil.isAndroidOrEditorSimulate());
        Assert.False(PlatformUtil.isWin() || PlatformUtil.isIOS() || PlatformUtil.isEditor() || PlatformUtil.isIpad());
    }
}
