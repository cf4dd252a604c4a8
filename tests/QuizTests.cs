/*
 * Plays the app end to end through Game as a player would. Each test starts a fresh run and may
 * reshape a stub server answer before the scene starts. It then clicks through panels and checks
 * texts, which panels are active, what audio plays and which requests the stub received. An answer
 * changed after launch only reaches later requests, so tests change it before the click, restart
 * or GetSong that should see it. Reward buttons stay locked for about three seconds, which is why
 * tests wait 3.2 s before clicking next.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>Launch, login and the quiz with its reward screens, driven as a player does.</summary>
public class QuizTests
{
    static string Option(Game game, int i) { return game.Text("mainPanel/main/option" + i + "/Text"); }

    [Fact]
    public void Start_logs_in_reports_the_device_sets_review_mode_and_shows_the_screens()
    {
        using var game = new Game();
        // With no saved uid, the first login sends an empty one and keeps the 10001 the server
        // returns. Ti comes from that login answer, and Check starts at 0.
        Assert.Equal("", game.Last("login/uid")["uid"]);
        Assert.Equal("10001", Game.Data.UID);
        Assert.Equal(5, Game.Data.Ti);
        Assert.Contains("reportDeviceInfo(10001)", ControlManager.Calls);
        Assert.Single(game.Sent("core/a"));
        Assert.Equal(0, Game.Data.Check);
        Assert.True(game.Active("loading"));
        Assert.True(game.Active("bottomPanel"));
        Assert.False(game.Active("mainPanel"));

        // The answers change before Restart, which reuses the data folder. The saved uid is now
        // sent, the new count becomes Ti, and the changed core/a answer sets Check to 1. This
        // second launch opens mainPanel instead of loading.
        game.Answer("core/a", "b", 3);
        game.Answer("login/uid", "five", 8);
        game.Restart();
        Assert.Equal("10001", game.Last("login/uid")["uid"]);
        Assert.Equal(8, Game.Data.Ti);
        Assert.Equal(1, Game.Data.Check);
        Assert.False(game.Active("loading"));
        Assert.True(game.Active("mainPanel"));
        Assert.True(game.Active("bottomPanel"));
    }

    [Fact]
    public void Start_with_the_server_down_still_shows_the_screens_and_logs_the_error()
    {
        // Disposing the server inside before makes the launch requests fail. The error is logged
        // twice, and isFirstLogin is still set to 1 while both screens show.
        using var game = new Game(g => g.Server.Dispose());
        Assert.True(game.Active("loading"));
        Assert.True(game.Active("bottomPanel"));
        Assert.Equal(2, Host.Logs.Count(l => l == "Error: APIRquest Error"));
        Assert.Equal(1, Game.Data.isFirstLogin);
    }

    [Fact]
    public void Login_screen_WeChat_login_gets_a_new_uid_and_opens_the_quiz()
    {
        using var game = new Game();
        game.Click("loading/xieyi");
        game.Click("loading/yinsi");
        Assert.Contains("fuwutiaokuan", Host.OpenedUrls[0]);
        Assert.Contains("app_privacy_policy", Host.OpenedUrls[1]);
        Assert.True(game.Active("loading/wxLogin"));
        // With WeChat login shown, the Login button sits at -294. Review mode hides WeChat and
        // moves the button to -400, as the next test checks.
        Assert.Equal(-294f, game.Object("loading/Login").transform.localPosition.y);

        game.Click("loading/wxLogin");
        // WeChat login calls login/uid again and gets a code from the native side. It sends that
        // code with the old uid to login/to and keeps the returned 20001 as the new uid.
        Assert.Equal(2, game.Sent("login/uid").Count);
        Assert.Contains("getWeChatCode(WECHAT_APP_ID)", ControlManager.Calls);
        Assert.StartsWith("wxcode", game.Last("login/to")["code"]);
        Assert.Equal("10001", game.Last("login/to")["uid"]);
        Assert.Equal("20001", Game.Data.UID);
        Assert.Equal(1, Game.Data.isLogin);
        Assert.Equal("登陆成功！", game.Toast);
        Assert.False(game.Active("loading"));
        Assert.True(game.Active("mainPanel"));
    }

    [Fact]
    public void Login_screen_review_mode_hides_WeChat_and_failed_logins_are_toasted()
    {
        using var game = new Game(g => g.Answer("core/a", "a", 0));
        Assert.False(game.Active("loading/wxLogin"));
        Assert.Equal(-400f, game.Object("loading/Login").transform.localPosition.y);

        // An empty code from the native callback is toasted as a failed authorisation and sends
        // nothing.
        game.Send("getWeChatCodeCallBack", "");
        Assert.Equal("微信授权失败", game.Toast);
        Assert.Empty(game.Sent("login/to"));

        game.Wait(3);
        // A login/to answer with uid 0 counts as a failed login, so the uid and isLogin stay as
        // they were.
        game.Answer("login/to", "uid", 0);
        game.Send("getWeChatCodeCallBack", "wxcode-9");
        Assert.Equal("wxcode-9", game.Last("login/to")["code"]);
        Assert.Equal("登陆失败！", game.Toast);
        Assert.Equal("10001", Game.Data.UID);
        Assert.Equal(0, Game.Data.isLogin);
    }

    [Fact]
    public void Quiz_plays_the_song_and_a_right_answer_leads_to_the_next_question_from_the_queue()
    {
        using var game = Game.AtQuiz();
        // A returning player starts at 3100 coins and asks for question 1 with add 0. The song is
        // cached under temporaryCachePath before it plays.
        Assert.Equal(3100, Game.Data.COIN);
        Assert.Equal("0", game.Last("gecai/getTi")["add"]);
        Assert.Equal("1", game.Last("gecai/getTi")["ti"]);
        Assert.Equal("第1首", game.Text("mainPanel/main/number"));
        Assert.Equal("猜对歌曲数:0", game.Text("mainPanel/main/rightcount"));
        Assert.Equal(new[] { "小幸运", "晴天", "告白气球" }, Enumerable.Range(0, 3).Select(i => Option(game, i)));
        Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "audios", "song1.mp3")));
        Assert.Contains("AudioManager: song1", Host.Playing());
        Assert.Equal(1, Game.Data.isFirstTi);

        // The first right answer sends gecai/next once, stops the song and opens firstRightPanel
        // rather than the usual reward.
        game.AnswerRight(1);
        Assert.Single(game.Sent("gecai/next"));
        Assert.True(game.Active("firstRightPanel"));
        Assert.Empty(Host.Playing());

        // Closing that panel, unlike continue, sends no gecai/rep, yet it still moves on to level
        // 2 and its song. The next right answer opens the ordinary rightPanel.
        game.Click("firstRightPanel/Image/close");
        Assert.Empty(game.Sent("gecai/rep"));
        Assert.Equal(2, Game.Data.CURRENT_LEVEL);
        Assert.Equal("2", game.Last("gecai/getTi")["ti"]);
        Assert.Equal("第2首", game.Text("mainPanel/main/number"));
        Assert.Equal(new[] { "成都", "平凡之路", "稻香" }, Enumerable.Range(0, 3).Select(i => Option(game, i)));
        Assert.Contains("AudioManager: song2", Host.Playing());
        Assert.False(game.Active("mainPanel/finger"));

        game.AnswerRight(2);
        Assert.True(game.Active("rightPanel"));
    }

    [Fact]
    public void Quiz_wrong_answer_can_be_retried_and_no_red_bag_opens_the_other_reward()
    {
        using var game = Game.AtQuizWithoutRedBag();
        // AnswerWrong(1) clicks option (1 + 1) % 3 = 2, which turns that option's sprite to
        // option_wrong and opens wrongPanel. After one wrong and one right click, only one
        // gecai/next has been sent.
        game.AnswerWrong(1);
        Assert.True(game.Active("wrongPanel"));
        Assert.Equal("option_wrong", game.Object("mainPanel/main/option2").GetComponent<Image>().sprite.name);
        game.AnswerRight(1);
        Assert.Single(game.Sent("gecai/next"));

        // again hides wrongPanel and resets the sprite. The right answer then sends a second next
        // and, with red 0, opens rightPanel1 with the bag sound.
        game.Click("wrongPanel/again");
        Assert.False(game.Active("wrongPanel"));
        Assert.Equal("option_normal", game.Object("mainPanel/main/option2").GetComponent<Image>().sprite.name);
        game.AnswerRight(1);
        Assert.Equal(2, game.Sent("gecai/next").Count);
        Assert.True(game.Active("rightPanel1"));
        Assert.False(game.Active("rightPanel"));
        Assert.Contains("[sound] once bag", Host.Logs);
    }

    [Fact]
    public void Quiz_server_can_stop_for_a_video_or_open_the_daily_bag_and_one_getTi_runs_at_a_time()
    {
        // A default_num of 0 stops at continuePanel without playing or opening the daily bag. An
        // is_one of 1 opens the daily bag and checks today once.
        using (var game = Game.AtQuiz(g => g.Answer("gecai/getTi", "default_num", 0)))
        {
            Assert.True(game.Active("continuePanel"));
            Assert.Empty(Host.Playing());
            Assert.False(game.Active("everyDayRedBagPanel"));
        }
        using (var game = Game.AtQuiz(g => g.Answer("gecai/getTi", "is_one", 1)))
        {
            Assert.True(game.Active("everyDayRedBagPanel"));
            Assert.Single(game.Sent("red_packet/check_today"));

            // Two GetSong calls before any settling send one request between them, so the count
            // goes from 1 to 2: a fetch in flight blocks the next one.
            mainPanel.Instance.GetSong();
            mainPanel.Instance.GetSong();
            game.Settle();
            Assert.Equal(2, game.Sent("gecai/getTi").Count);

            // An answer with null data still releases that block, because the GetSong after the
            // data is restored sends the fourth request. The data is cloned first so it can be
            // restored.
            var data = game.Server.Answer("gecai/getTi")["data"].DeepClone();
            game.Server.Answer("gecai/getTi")["data"] = null;
            mainPanel.Instance.GetSong();
            game.Settle();
            game.Server.Answer("gecai/getTi")["data"] = data;
            mainPanel.Instance.GetSong();
            game.Settle();
            Assert.Equal(4, game.Sent("gecai/getTi").Count);
        }
    }

    [Fact]
    public void Balance_and_progress_show_and_a_full_bag_opens_the_withdraw_tab()
    {
        using var game = Game.AtQuiz();
        Assert.Equal("1.50元", game.Text("mainPanel/cash/count"));
        Assert.Equal("5230", game.Text("mainPanel/coin/count"));
        Assert.Equal("继续猜对2首歌曲，再次提现呦~", game.Text("mainPanel/main/tips"));
        // The slider's 0.6 is the 3/5 progress shown on the bag, and the bag cannot be clicked
        // until it is full.
        Assert.Equal(0.6f, game.Object("mainPanel/main/Slider").GetComponent<Slider>().value, 3);
        Assert.Equal("3/5", game.Text("mainPanel/main/bag/Text"));
        Assert.Throws<InvalidOperationException>(() => game.Click("mainPanel/main/bag"));

        // Sending refresh fetches gold_and_cash again, so a jndu of 5 fills the bag. Clicking it
        // then switches to the withdraw tab, toggle 3, and sends gecai/five.
        game.Answer("core/gold_and_cash", "jndu", 5);
        MonoSingleton<EventManager>.Instance.Send("refresh");
        game.Settle();
        Assert.Equal("5/5", game.Text("mainPanel/main/bag/Text"));
        game.Click("mainPanel/main/bag");
        Assert.False(game.Active("mainPanel"));
        Assert.True(game.Active("tixianPanel"));
        Assert.True(game.Object("bottomPanel/3").GetComponent<Toggle>().isOn);
        Assert.Single(game.Sent("gecai/five"));
    }

    [Fact]
    public void Daily_bag_asks_for_WeChat_login_first_and_invite_opens_its_screen()
    {
        using var game = Game.AtQuiz();
        // Without a WeChat login, the first daily-bag click only logs in. The second click opens
        // the panel and stops the song.
        game.Click("mainPanel/daybag");
        Assert.Contains("getWeChatCode(WECHAT_APP_ID)", ControlManager.Calls);
        Assert.Equal(1, Game.Data.isLogin);
        Assert.False(game.Active("everyDayRedBagPanel"));
        game.Click("mainPanel/daybag");
        Assert.True(game.Active("everyDayRedBagPanel"));
        Assert.Empty(Host.Playing());

        game.Click("everyDayRedBagPanel/close");
        game.Click("mainPanel/invite");
        Assert.True(game.Active("invitePanel"));
        Assert.Single(game.Sent("share/info"));
    }

    [Fact]
    public void First_launch_intro_shows_the_songs_to_go_and_start_fetches_a_song()
    {
        using var game = new Game();
        // A first launch goes from Login to the intro without fetching a song. start records
        // isFirstLogin1, fetches with add 1 and leaves the coins at 3000.
        game.Click("loading/Login");
        Assert.False(game.Active("loading"));
        Assert.True(game.Active("firstShowPanel"));
        Assert.Equal("5首歌\n即可提现", game.Text("firstShowPanel/tips"));
        Assert.Empty(game.Sent("gecai/getTi"));

        game.Click("firstShowPanel/start");
        Assert.False(game.Active("firstShowPanel"));
        Assert.Equal(1, Game.Data.isFirstLogin1);
        Assert.Equal("1", game.Last("gecai/getTi")["add"]);
        Assert.Equal("第1首", game.Text("mainPanel/main/number"));
        Assert.Equal(3000, Game.Data.COIN);
    }

    [Fact]
    public void First_right_answer_shows_the_award_and_reports_sex_and_age_on_continue()
    {
        using var game = Game.AtQuiz();
        game.AnswerRight(1);
        Assert.Equal("获得现金奖励0.35元", game.Text("firstRightPanel/Image/count"));
        Assert.Contains("还差2首歌曲", game.Text("firstRightPanel/Image/tips"));
        // The 0.35 award is drawn as soon as the panel opens, before any button is pressed.
        Assert.Equal("0.35", game.Last("gecai/draw")["red"]);

        // The clicked toggles turn their labels white while the others keep their colour. Continue
        // reports their indexes as they are: 2 as sex and 6 as age.
        game.Click("firstRightPanel/Image/toggleTrans/2");
        game.Click("firstRightPanel/Image/toggleTrans/6");
        Assert.Equal(Color.white, game.Object("firstRightPanel/Image/toggleTrans/2/1").GetComponent<Text>().color);
        Assert.NotEqual(Color.white, game.Object("firstRightPanel/Image/toggleTrans/1/1").GetComponent<Text>().color);
        Assert.Equal(Color.white, game.Object("firstRightPanel/Image/toggleTrans/6/1").GetComponent<Text>().color);

        game.Click("firstRightPanel/Image/continue");
        Assert.Equal("2", game.Last("gecai/rep")["sex"]);
        Assert.Equal("6", game.Last("gecai/rep")["age"]);
        Assert.False(game.Active("firstRightPanel"));
        // One second after the panel closes, 20 coins fill the coin animation with the coin sound,
        // and question 2 has been fetched.
        game.Wait(1);
        Assert.Equal(20, game.Object("mainPanel/main/coinAniTrans").transform.childCount);
        Assert.Contains("[sound] once coin", Host.Logs);
        Assert.Equal("2", game.Last("gecai/getTi")["ti"]);
    }

    [Fact]
    public void Right_answer_reward_locks_next_draws_doubles_and_shows_a_full_screen_video()
    {
        using var game = Game.AtQuiz(g => Game.Data.isOpen = 1);
        game.AnswerRight(1);
        // Cash shows 1.50 + 0.35 = 1.85. next stays locked until about three seconds pass, then it
        // draws the 0.35 and fetches question 2.
        Assert.Equal("1.85元", game.Text("rightPanel/cash/count"));
        Assert.Equal("5230", game.Text("rightPanel/coin/count"));
        Assert.Equal("+0.35元", game.Text("rightPanel/count"));
        Assert.Equal("看视频奖励翻2～5倍", game.Text("rightPanel/get/Text"));
        Assert.Throws<InvalidOperationException>(() => game.Click("rightPanel/next"));
        game.Wait(3.2f);
        Assert.Equal("领取奖励，并开始下一首", game.Text("rightPanel/next"));
        game.Click("rightPanel/next");
        Assert.False(game.Active("rightPanel"));
        Assert.Equal("0.35", game.Last("gecai/draw")["red"]);
        Assert.Equal("2", game.Last("gecai/getTi")["ti"]);

        // Setting is_quanp to 1 before question 2 raises the offer to six times. get then plays
        // video type 21 and doubles with the d1001 id.
        game.Answer("gecai/getTi", "is_quanp", 1);
        game.AnswerRight(2);
        Assert.Equal("看视频翻6倍奖励", game.Text("rightPanel/get/Text"));
        game.Click("rightPanel/get");
        var video = Assert.Single(game.Videos("21"));
        // The code is six digits, then a 32-character hex digest of sb21, the last two digits and
        // the uid, then those two digits. Substring(38), where 38 = 6 + 32, therefore takes the
        // last two digits.
        Assert.Matches("^[0-9]{6}" + UtilTools.EncryptString("sb21" + video["code"].Substring(38) + "10001") + "[0-9]{2}$", video["code"]);
        Assert.Equal("d1001", game.Last("gecai/double")["double_id"]);
        Assert.Equal("已获得6倍的奖励", game.Text("ImageDialog/Text"));
        Assert.Equal("3", game.Last("gecai/getTi")["ti"]);

        // On question 3, next shows a full-screen video. gecai/draw has two calls, from questions
        // 1 and 3, because question 2 was doubled instead.
        game.AnswerRight(3);
        game.Wait(3.2f);
        game.Click("rightPanel/next");
        Assert.Contains("showFullScreenVideo()", ControlManager.Calls);
        Assert.Equal(2, game.Sent("gecai/draw").Count);
        Assert.Equal("4", game.Last("gecai/getTi")["ti"]);
    }

    [Fact]
    public void Right_answer_red_bag_closes_to_the_next_song_or_opens_after_a_video()
    {
        using var game = Game.AtQuizWithoutRedBag();
        game.AnswerRight(1);
        Assert.True(game.Active("rightPanel1"));
        Assert.Throws<InvalidOperationException>(() => game.Click("rightPanel1/next"));
        game.Wait(3.2f);
        // After the same lock, next on rightPanel1 sends gecai/succ and fetches question 2.
        game.Click("rightPanel1/next");
        Assert.False(game.Active("rightPanel1"));
        Assert.Single(game.Sent("gecai/succ"));
        Assert.Equal("2", game.Last("gecai/getTi")["ti"]);

        game.AnswerRight(2);
        // open plays video type 6 and draws 0.35. It keeps the returned double id on mainPanel and
        // replaces rightPanel1 with getCashPanel.
        game.Click("rightPanel1/open");
        Assert.Single(game.Videos("6"));
        Assert.Equal("0.35", game.Last("gecai/draw")["red"]);
        Assert.Equal("d1001", mainPanel.Instance.doubleid);
        Assert.False(game.Active("rightPanel1"));
        Assert.True(game.Active("getCashPanel"));
        Assert.Equal("+0.35元", game.Text("getCashPanel/count"));
    }

    [Fact]
    public void Reward_panel_shows_the_award_locks_next_and_doubles_after_a_video()
    {
        using var game = Game.AtQuizWithoutRedBag();
        game.AnswerRight(1);
        game.Click("rightPanel1/open");
        Assert.Equal("title_red", game.Object("getCashPanel/title").GetComponent<Image>().sprite.name);
        Assert.Equal("+0.35元", game.Text("getCashPanel/count"));
        Assert.Equal("看视频奖励翻2～5倍", game.Text("getCashPanel/get/Text"));
        Assert.Throws<InvalidOperationException>(() => game.Click("getCashPanel/next"));
        game.Wait(3.2f);
        // After the lock, next gets a new label and moves on to question 2. Later, get doubles
        // using the id kept from open, after video type 3.
        Assert.Equal("点击关闭", game.Text("getCashPanel/next"));
        game.Click("getCashPanel/next");
        Assert.False(game.Active("getCashPanel"));
        Assert.Equal("2", game.Last("gecai/getTi")["ti"]);

        game.AnswerRight(2);
        game.Click("rightPanel1/open");
        game.Click("getCashPanel/get");
        Assert.Single(game.Videos("3"));
        Assert.Equal("d1001", game.Last("gecai/double")["double_id"]);
        Assert.Equal("已获得6倍的奖励", game.Text("ImageDialog/Text"));
        Assert.False(game.Active("getCashPanel"));
        Assert.Equal("3", game.Last("gecai/getTi")["ti"]);
    }

    [Fact]
    public void Review_mode_coins_take_100_a_song_and_give_80_to_119_a_right_answer()
    {
        // A core/a answer of 0 switches on review mode. Coins start at 3000, and a right answer
        // opens getCoinPanel with a random 80 to 119 coins instead of cash.
        using var game = Game.AtQuiz(g => g.Answer("core/a", "a", 0));
        Assert.Equal(1, Game.Data.Check);
        Assert.Equal(3000, Game.Data.COIN);
        Assert.Equal("3000", game.Text("mainPanel/coin/count"));
        Assert.Equal("继续猜对2首歌曲，再次领取奖励呦~", game.Text("mainPanel/main/tips"));

        game.AnswerRight(1);
        Assert.True(game.Active("getCoinPanel"));
        Assert.False(game.Active("firstRightPanel"));
        var award = int.Parse(game.Text("getCoinPanel/count").Replace("+", "").Replace("金币", ""));
        Assert.InRange(award, 80, 119);
        Assert.Equal(3000 + award, Game.Data.COIN);

        game.Click("getCoinPanel/get");
        Assert.False(game.Active("getCoinPanel"));
        Assert.Equal("2", game.Last("gecai/getTi")["ti"]);
        // Fetching the next song costs 100 coins, so with an award of 95 the count goes 3000, then
        // 3095, then 2995.
        Assert.Equal(2900 + award, Game.Data.COIN);
        Assert.Equal((2900 + award).ToString(), game.Text("mainPanel/coin/count"));
    }

    [Fact]
    public void Continue_watches_a_video_adds_songs_and_fetches_the_next_one()
    {
        using var game = Game.AtQuiz(g => g.Answer("gecai/getTi", "default_num", 0));
        Assert.True(game.Active("continuePanel"));
        // The answer is raised back to 5 before continue, so the getTi that follows video type 1
        // and add_num plays a song. With nothing answered yet, song 1 plays again.
        game.Answer("gecai/getTi", "default_num", 5);
        game.Click("continuePanel/continue");
        Assert.Single(game.Videos("1"));
        Assert.Single(game.Sent("gecai/add_num"));
        Assert.False(game.Active("continuePanel"));
        Assert.Equal(2, game.Sent("gecai/getTi").Count);
        Assert.Equal("晴天", Option(game, 1));
        Assert.Contains("AudioManager: song1", Host.Playing());
    }

    [Fact]
    public void Tab_bar_switches_the_four_screens_both_ways()
    {
        using var game = Game.AtQuiz();
        // Leaving the quiz tab stops the song, and returning to it plays song 1 again.
        game.Click("bottomPanel/3");
        Assert.False(game.Active("mainPanel"));
        Assert.True(game.Active("tixianPanel"));
        Assert.Empty(Host.Playing());
        game.Click("bottomPanel/0");
        Assert.True(game.Active("mainPanel"));
        Assert.False(game.Active("tixianPanel"));
        Assert.Contains("AudioManager: song1", Host.Playing());

        // GotoOtherPanel(2) opens taskPanel but switches on toggle 1, so panel indexes and tab
        // toggles do not share numbers.
        MonoSingleton<bottomPanel>.Instance.GotoOtherPanel(2);
        game.Settle();
        Assert.True(game.Active("taskPanel"));
        Assert.False(game.Active("mainPanel"));
        Assert.True(game.Object("bottomPanel/1").GetComponent<Toggle>().isOn);
        Assert.False(game.Object("bottomPanel/0").GetComponent<Toggle>().isOn);
        Assert.Empty(Host.Playing());
    }
}
