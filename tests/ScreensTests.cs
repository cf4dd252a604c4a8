/*
 * Drives the game's reward and withdraw screens through the Game harness, one scenario per test,
 * and checks what each screen shows, which requests it sends and which rewarded videos it plays.
 * Each test builds a game parked at the quiz with Game.AtQuiz, optionally overriding server
 * answers or Game.Data fields in the setup callback before anything loads. It then clicks scene
 * paths, and it can change answers mid-test with Answer or Server.Answer so that later requests
 * see new values. Checks read back sent requests (Sent, Last), video plays by id (Videos), toasts,
 * object activity and text, and host calls recorded in ControlManager.Calls. Several tests open
 * two games in sequence to compare the default answers with review-mode answers.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>Tasks, daily red bag, bag wall, ten-yuan help, withdraw and invite.</summary>
public class ScreensTests
{
    /// <summary>
    /// Scene path prefixes shared by the tests; numeric segments appended to them pick children by
    /// name, and each prefix must match the scene names exactly, including the trailing space after
    /// "Scroll View" in the bag wall path.
    /// </summary>
    const string Sign = "taskPanel/Image/everyday/Viewport/Content/signItem";
    const string Fuli = "taskPanel/Image/fuli/Viewport/Content";
    const string Bags = "ManyBagPanel/main/Scroll View /Viewport/Content";
    const string Ten = "tenRedBag/mainObj/Viewport/Content/main";
    const string Tx = "tixianPanel/Scroll View/Viewport/Content";
    const string Inv = "invitePanel/Scroll View/Viewport/Content";

    /// <summary>
    /// Reads the color of the Text on the object at the path, so tests can compare states by color
    /// without pinning exact color values.
    /// </summary>
    static Color TextColor(Game game, string path) { return game.Object(path).GetComponent<Text>().color; }

    [Fact]
    public void Tasks_fill_sign_in_and_daily_list_and_claims_open_the_reward_panel()
    {
        using var game = Game.AtQuiz();
        game.Click("bottomPanel/1");
        // Opening the task tab sends two tsk/info requests, one with is_fu "0" and one with "1";
        // sorting the flags makes the check independent of the order they are sent in.
        Assert.Equal(new[] { "0", "1" }, game.Sent("tsk/info").Take(2).Select(r => r.Params["is_fu"]).OrderBy(f => f));
        Assert.Equal("1.50元", game.Text("taskPanel/cash/count"));
        // The five sign-in slots under row 3 carry their state labels in child 2, in slot order:
        // two past slots, then three upcoming hours.
        Assert.Equal(new[] { "已领取", "已过期", "16点领奖", "20点领奖", "22点领奖" }, Enumerable.Range(0, 5).Select(i => game.Text(Sign + "/3/" + i + "/2")));
        Assert.Equal("+200", game.Text(Sign + "/3/2/1"));
        Assert.Equal("领取奖励", game.Text(Sign + "/2/0"));
        // The daily list holds three rows, with the task name in child 0 and the button label
        // under child 5, so a claimable task and an unfinished task can be told apart by that
        // label.
        var rows = game.Object("taskPanel/Image/everyday/Viewport/Content").transform;
        Assert.Equal(3, rows.childCount);
        Assert.Equal("猜对10首歌", rows.GetChild(1).GetChild(0).GetComponent<Text>().text);
        Assert.Equal("领取奖励", rows.GetChild(1).GetChild(5).GetChild(0).GetComponent<Text>().text);
        Assert.Equal("去完成", rows.GetChild(2).GetChild(5).GetChild(0).GetComponent<Text>().text);

        // Counts info requests before the claim, so the check below can show that a claim triggers
        // exactly one more info refresh.
        int infos = game.Sent("tsk/info").Count;
        // Claiming the sign-in slot plays video "17", sends tsk/draw_hour, and opens the reward
        // panel with the day title and the slot's +200 coins.
        game.Click(Sign + "/2");
        Assert.Single(game.Videos("17"));
        Assert.Single(game.Sent("tsk/draw_hour"));
        Assert.True(game.Active("getCashPanel"));
        Assert.Equal("title_day", game.Object("getCashPanel/title").GetComponent<Image>().sprite.name);
        Assert.Equal("+200金币", game.Text("getCashPanel/count"));
        Assert.Equal(infos + 1, game.Sent("tsk/info").Count);

        // Doubling from the reward panel plays video "4" and sends the double_id that the draw
        // answer handed back, then shows the dialog text.
        game.Click("getCashPanel/get");
        Assert.Single(game.Videos("4"));
        Assert.Equal("h2001", game.Last("tsk/double_hour")["double_id"]);
        Assert.Equal("已获得2～5倍的奖励", game.Text("ImageDialog/Text"));

        // Button child 5 of dayItem claims a daily task; it plays video "18", sends type "t1", and
        // reuses the same reward panel for +100 coins.
        game.Click("taskPanel/Image/everyday/Viewport/Content/dayItem/5");
        Assert.Single(game.Videos("18"));
        Assert.Equal("t1", game.Last("tsk/draw_today")["type"]);
        Assert.Equal("+100金币", game.Text("getCashPanel/count"));
    }

    [Fact]
    public void Tasks_sign_in_states_welfare_tab_and_review_mode_claims()
    {
        // sign_next_time 3725 means 1 h 2 min 5 s until the next slot, so the countdown label
        // starts with "01:02:0" whether it reads :05 or has already ticked to :04.
        using (var game = Game.AtQuiz(g => g.Answer("tsk/info", "sign_next_time", 3725)))
        {
            game.Click("bottomPanel/1");
            // The two past slots share one text color, while the current slot differs in color
            // from the next one; the marker in child 0 is shown only on past slots.
            Assert.Equal(TextColor(game, Sign + "/3/0/2"), TextColor(game, Sign + "/3/1/2"));
            Assert.NotEqual(TextColor(game, Sign + "/3/2/2"), TextColor(game, Sign + "/3/3/2"));
            Assert.True(game.Active(Sign + "/3/0/0"));
            Assert.True(game.Active(Sign + "/3/1/0"));
            Assert.False(game.Active(Sign + "/3/2/0"));
            Assert.StartsWith("01:02:0", game.Text(Sign + "/2/0"));
            // The test expects Game.Click to throw InvalidOperationException on the sign-in item
            // while that item shows a countdown instead of a claim label.
            Assert.Throws<InvalidOperationException>(() => game.Click(Sign + "/2"));

            // Tab child 1 swaps the everyday list for the welfare list; the welfare header shows
            // the songs still needed and a 0.6 progress slider.
            game.Click("taskPanel/Image/1");
            Assert.True(game.Active(Fuli));
            Assert.False(game.Active("taskPanel/Image/everyday"));
            Assert.Equal("距离下次提现还差2首歌", game.Text(Fuli + "/0/0"));
            Assert.Equal(0.6f, game.Object(Fuli + "/0/2").GetComponent<Slider>().value, 3);
            Assert.Equal("20/100", game.Text(Fuli + "/1/6"));
            Assert.Equal("+0.5元", game.Text(Fuli + "/fuliItem/2"));
            Assert.True(game.Active(Fuli + "/fuliItem/6"));

            // Welfare claims follow the same path as daily claims, but with video "19", draw type
            // "f1", the welfare title, a cash amount, and doubling through video "5" with id
            // "f2001".
            game.Click(Fuli + "/fuliItem/5");
            Assert.Single(game.Videos("19"));
            Assert.Equal("f1", game.Last("tsk/draw_fuli")["type"]);
            Assert.Equal("title_fuli", game.Object("getCashPanel/title").GetComponent<Image>().sprite.name);
            Assert.Equal("+0.5元", game.Text("getCashPanel/count"));
            game.Click("getCashPanel/get");
            Assert.Single(game.Videos("5"));
            Assert.Equal("f2001", game.Last("tsk/double_fuli")["double_id"]);
        }
        // With core/a answering a = 0, the test expects review mode: the cash and ten-yuan entries
        // and the welfare header are hidden, and a sign-in claim credits 200 coins straight to
        // Game.Data.COIN, with no video request and no reward panel.
        using (var game = Game.AtQuiz(g => g.Answer("core/a", "a", 0)))
        {
            game.Click("bottomPanel/1");
            Assert.False(game.Active("taskPanel/cash"));
            Assert.False(game.Active("taskPanel/ten"));
            Assert.False(game.Active(Fuli + "/0"));
            int coins = Game.Data.COIN;
            game.Click(Sign + "/2");
            Assert.Empty(game.Sent("video/in"));
            Assert.Equal(coins + 200, Game.Data.COIN);
            Assert.False(game.Active("getCashPanel"));
        }
    }

    [Fact]
    public void Daily_red_bag_opens_today_then_the_four_bags_get_and_double()
    {
        // isLogin is set in the setup callback, so the panel is already logged in when it first
        // loads and no login call is needed.
        using var game = Game.AtQuiz(g => Game.Data.isLogin = 1);
        game.Click("mainPanel/daybag");
        Assert.Single(game.Sent("red_packet/check_today"));
        // A fresh day shows only the unopened bag; no audio is playing while this panel is up, and
        // closing it later resumes "song1".
        Assert.True(game.Active("everyDayRedBagPanel/unopen"));
        Assert.False(game.Active("everyDayRedBagPanel/four"));
        Assert.False(game.Active("everyDayRedBagPanel/firstBag"));
        Assert.Empty(Host.Playing());

        // Opening sends red_packet/today and shows 0.88 with the unit in a size tag; the button
        // under Image then moves on to the four-bag view.
        game.Click("everyDayRedBagPanel/unopen");
        Assert.Single(game.Sent("red_packet/today"));
        Assert.True(game.Active("everyDayRedBagPanel/unopen/opened"));
        Assert.Equal("0.88<size=36>元</size>", game.Text("everyDayRedBagPanel/unopen/opened/0"));

        game.Click("everyDayRedBagPanel/unopen/Image/Text (2)");
        Assert.True(game.Active("everyDayRedBagPanel/four"));
        // Each of the four bags r1 to r4 shows its state in child 1/2: r1 already doubled, r2
        // ready to double, r3 ready to double again, and r4 still closed, with its child 1
        // inactive.
        Assert.Equal("已翻倍", game.Text("everyDayRedBagPanel/four/r1/1/2"));
        Assert.Equal("点击翻倍", game.Text("everyDayRedBagPanel/four/r2/1/2"));
        Assert.Equal("再次翻倍", game.Text("everyDayRedBagPanel/four/r3/1/2"));
        Assert.False(game.Active("everyDayRedBagPanel/four/r4/1"));

        // Clicking a closed bag plays video "9" and sends red_packet/get with that bag's id; the
        // bag then shows its amount.
        game.Click("everyDayRedBagPanel/four/r4");
        Assert.Single(game.Videos("9"));
        Assert.Equal("r4", game.Last("red_packet/get")["r_id"]);
        Assert.Equal("0.5<size=24>元</size>", game.Text("everyDayRedBagPanel/four/r4/1/0"));

        // Doubling r2 plays video "8" and sends double_four; its amount goes to 1.0 and its label
        // moves to the double-again state.
        game.Click("everyDayRedBagPanel/four/r2/1");
        Assert.Single(game.Videos("8"));
        Assert.Equal("r2", game.Last("red_packet/double_four")["r_id"]);
        Assert.Equal("1.0<size=24>元</size>", game.Text("everyDayRedBagPanel/four/r2/1/0"));
        Assert.Equal("再次翻倍", game.Text("everyDayRedBagPanel/four/r2/1/2"));

        game.Click("everyDayRedBagPanel/close");
        Assert.False(game.Active("everyDayRedBagPanel"));
        Assert.Contains("AudioManager: song1", Host.Playing());
    }

    [Fact]
    public void Daily_red_bag_newcomer_bag_video_refusal_and_login_first()
    {
        // Newcomer setup: check_today reports is_new and is_video, and red_packet/today answers
        // code 300 with a message, so claiming the first bag plays video "10", shows the server
        // message as a toast and closes the panel.
        using (var game = Game.AtQuiz(g =>
        {
            Game.Data.isLogin = 1;
            g.Answer("red_packet/check_today", "is_new", true);
            g.Answer("red_packet/check_today", "is_video", 1);
            g.Server.Answer("red_packet/today")["code"] = 300;
            g.Server.Answer("red_packet/today")["message"] = "今天的红包已领完";
        }))
        {
            game.Click("mainPanel/daybag");
            Assert.True(game.Active("everyDayRedBagPanel/firstBag"));
            game.Click("everyDayRedBagPanel/firstBag/1/2");
            Assert.Single(game.Videos("10"));
            Assert.Equal("今天的红包已领完", game.Toast);
            Assert.False(game.Active("everyDayRedBagPanel"));
        }
        using (var game = Game.AtQuiz(g => g.Answer("red_packet/check_today", "status", true)))
        {
            // Goes to the task screen in code; index 2 reaches taskPanel here, while the bottom
            // tab that opens it is child 1, so the two numberings differ.
            MonoSingleton<bottomPanel>.Instance.GotoOtherPanel(2);
            game.Settle();
            // Logged out, the first click only asks the host for a login code; the second click
            // opens the panel, and because check_today reports status true it skips the unopened
            // bag, shows the four bags and sends red_packet/info.
            game.Click("taskPanel/daybag");
            Assert.Contains("getWeChatCode(WECHAT_APP_ID)", ControlManager.Calls);
            game.Click("taskPanel/daybag");
            Assert.True(game.Active("everyDayRedBagPanel/four"));
            Assert.False(game.Active("everyDayRedBagPanel/unopen"));
            Assert.Single(game.Sent("red_packet/info"));

            // Clearing isLogin makes the next open ask for a login code again, which gives two
            // login calls in total.
            Game.Data.isLogin = 0;
            game.Click("everyDayRedBagPanel/close");
            game.Click("taskPanel/daybag");
            Assert.Equal(2, ControlManager.Calls.Count(c => c.StartsWith("getWeChatCode")));
        }
    }

    [Fact]
    public void Bag_wall_shows_progress_opens_after_a_video_and_doubles()
    {
        using var game = Game.AtQuiz();
        game.Click("bottomPanel/2");
        // Under the default ad_task answers, the bag wall lights 3 of its 12 progress points and
        // colors point 2 yellow.
        Assert.Equal("1.50元", game.Text("ManyBagPanel/Image/cash/count"));
        var points = game.Object("ManyBagPanel/Image/Slider/pointTrans").transform;
        Assert.Equal(3, Enumerable.Range(0, 12).Count(i => points.GetChild(i).GetChild(0).gameObject.activeSelf));
        Assert.Equal(Color.yellow, points.GetChild(2).GetComponent<Text>().color);
        // Bag 0 is already opened and doubled, bag 2 can be opened, which is shown by its playing
        // animation, and bag 3 is still locked.
        Assert.Equal("60<size=24>元</size>", game.Text(Bags + "/0/1/1"));
        Assert.Equal("已翻倍", game.Text(Bags + "/0/1/2"));
        Assert.True(game.Object(Bags + "/2/0/0").GetComponent<Animation>().isPlaying);
        Assert.False(game.Object(Bags + "/3/0/0").GetComponent<Animation>().isPlaying);

        // A locked bag only shows a toast asking for more correct answers and sends no
        // ad_task/draw.
        game.Click(Bags + "/3/0");
        Assert.Equal("正确题数不够，去答题！", game.Toast);
        Assert.Empty(game.Sent("ad_task/draw"));

        int coins = Game.Data.COIN;
        // Opening bag 2 plays video "15", sends click_pos "2", adds 50 coins, and reveals its
        // doubled side with the double label.
        game.Click(Bags + "/2/0");
        Assert.Single(game.Videos("15"));
        Assert.Equal("2", game.Last("ad_task/draw")["click_pos"]);
        Assert.Equal(coins + 50, Game.Data.COIN);
        Assert.True(game.Active(Bags + "/2/1"));
        Assert.Equal("点击翻倍", game.Text(Bags + "/2/1/2"));

        // Doubling bag 1 plays video "16", sends click_pos "1", and its amount goes from 60 to 100
        // with the double-again label.
        game.Click(Bags + "/1/1");
        Assert.Single(game.Videos("16"));
        Assert.Equal("1", game.Last("ad_task/double")["click_pos"]);
        Assert.Equal("100<size=24>元</size>", game.Text(Bags + "/1/1/1"));
        Assert.Equal("再翻倍", game.Text(Bags + "/1/1/2"));

        // The device button asks the host for device info and passes the returned id to
        // monitor/Activate under the key "andriodid".
        game.Click("ManyBagPanel/device");
        Assert.Contains("getDeviceInfo()", ControlManager.Calls);
        Assert.Equal("a1b2c3d4e5f60718", game.Last("monitor/Activate")["andriodid"]);
    }

    [Fact]
    public void Bag_wall_progress_steps_and_review_mode_draws_without_a_video()
    {
        // Review mode combined with ok_num 1 lights no progress points, stops the open animation
        // on bag 2 and hides the cash counter.
        using var game = Game.AtQuiz(g =>
        {
            g.Answer("core/a", "a", 0);
            g.Answer("ad_task/init", "ok_num", 1);
        });
        game.Click("bottomPanel/2");
        var points = game.Object("ManyBagPanel/Image/Slider/pointTrans").transform;
        Assert.Equal(0, Enumerable.Range(0, 12).Count(i => points.GetChild(i).GetChild(0).gameObject.activeSelf));
        Assert.False(game.Object(Bags + "/2/0/0").GetComponent<Animation>().isPlaying);
        Assert.False(game.Active("ManyBagPanel/Image/cash"));

        // Each pair maps an ok_num answer to the number of lit points, so the points step
        // unevenly: 2→1, 3→2, 4→3, 7→4, 12→8, 19→11, 20→12 of the 12 points.
        foreach (var (okNum, lit) in new[] { (2, 1), (3, 2), (4, 3), (7, 4), (12, 8), (19, 11), (20, 12) })
        {
            game.Answer("ad_task/init", "ok_num", okNum);
            // Leaving the tab and coming back refetches ad_task/init, which is how the new ok_num
            // reaches the slider.
            game.Click("bottomPanel/0");
            game.Click("bottomPanel/2");
            Assert.Equal(lit, Enumerable.Range(0, 12).Count(i => points.GetChild(i).GetChild(0).gameObject.activeSelf));
        }

        int coins = Game.Data.COIN;
        // In review mode a bag opens without a video; it adds 50 coins and shows a plain "50" with
        // the already-claimed label instead of a double button.
        game.Click(Bags + "/5/0");
        Assert.Empty(game.Sent("video/in"));
        Assert.Equal(coins + 50, Game.Data.COIN);
        Assert.Equal("50", game.Text(Bags + "/5/1/1"));
        Assert.Equal("已领取", game.Text(Bags + "/5/1/2"));
    }

    [Fact]
    public void Ten_yuan_help_doubles_through_its_states_shares_and_claims()
    {
        using var game = Game.AtQuiz(g => Game.Data.isLogin = 1);
        MonoSingleton<bottomPanel>.Instance.GotoOtherPanel(2);
        game.Settle();
        game.Click("taskPanel/ten");
        Assert.True(game.Active("tenRedBag/mainObj"));
        Assert.False(game.Active("tenRedBag/openObj"));
        Assert.Equal("点击翻倍", game.Text(Ten + "/Button/Text"));
        // The progress toward ten yuan is 8.5 with a slider at 0.85, i.e. 8.5 / 10, and the
        // shortfall label reads 10 − 8.5 = 1.5.
        Assert.Equal("8.5<size=30>元</size>", game.Text(Ten + "/count"));
        Assert.Equal(0.85f, game.Object(Ten + "/Slider").GetComponent<Slider>().value, 3);
        Assert.Equal("1.5元", game.Text(Ten + "/jincha/count"));
        Assert.Equal("今天已送出¥123456元", game.Text(Ten + "/Image/Text"));
        Assert.Equal("小明", game.Object("tenRedBag/mainObj/Viewport/Content/middle/Scroll View/Viewport/Content/tenyuanzhuliItem/1").GetComponent<Text>().text);
        Assert.False(game.Active("tenRedBag/mainObj/Viewport/Content/middle/Text"));
        // One second of game time moves the countdown far enough that its first seven characters
        // are "23:53:1".
        game.Wait(1);
        Assert.Equal("23:53:1", game.Text(Ten + "/time").Substring(0, 7));

        // Each Answer change to is_double comes before the click, so the refreshed init moves
        // tenBagStates along 6, 7 and then 3; the button label follows the state.
        game.Answer("ten/init", "is_double", 1);
        game.Click(Ten + "/Button");
        Assert.Single(game.Videos("7"));
        Assert.Equal("7", game.Last("ten/double")["id"]);
        // Doubling plays video "7" and sends ten/double with id "7".
        Assert.Equal(6, Game.Data.tenBagStates);
        Assert.Equal("再次翻倍", game.Text(Ten + "/Button/Text"));

        game.Answer("ten/init", "is_double", 2);
        game.Click(Ten + "/Button");
        Assert.Equal(7, Game.Data.tenBagStates);
        Assert.Equal("再翻一次", game.Text(Ten + "/Button/Text"));
        game.Click(Ten + "/Button");
        Assert.Equal(3, Game.Data.tenBagStates);
        Assert.Equal("喊人帮忙", game.Text(Ten + "/Button/Text"));
        // The avatar opens the invite popup with the same 1.5 shortfall; it has to be closed
        // before the main button can be clicked again.
        game.Click(Ten + "/avatar");
        Assert.True(game.Active("tenRedBag/inviteObj"));
        Assert.Equal("仅差1.5元", game.Text("tenRedBag/inviteObj/Image/Slider/Image/Text"));
        game.Click("tenRedBag/inviteObj/Image/close");

        // In state 3 the button asks for friends' help: it requests tuixy/url with qd and from set
        // to "7", shares once through the host, shows a toast, and moves to state 4.
        game.Click(Ten + "/Button");
        Assert.Equal("7", game.Last("tuixy/url")["qd"]);
        Assert.Equal("7", game.Last("tuixy/url")["from"]);
        Assert.Single(ControlManager.Calls, c => c.StartsWith("shareToChat"));
        Assert.Equal("邀请越多，成功率越高", game.Toast);
        Assert.Equal(4, Game.Data.tenBagStates);
        Assert.Equal("分享给好友", game.Text(Ten + "/Button/Text"));

        // After is_draw turns 1, neither the rule popup nor the exit popup changes the label; only
        // reopening the screen refetches init and reaches state 5 with the claim label.
        game.Answer("ten/init", "is_draw", 1);
        game.Wait(3);
        game.Click(Ten + "/rule");
        Assert.True(game.Active("tenRedBag/ruleObj"));
        Assert.Equal("分享给好友", game.Text(Ten + "/Button/Text"));
        game.Click("tenRedBag/ruleObj/Image/Button");
        // The first back press opens the exit popup with the amount earned; after that popup is
        // dismissed, another back press closes the screen.
        game.Click(Ten + "/back");
        Assert.True(game.Active("tenRedBag/exitObj"));
        Assert.Equal("已获得8.5元，即将提现", game.Text("tenRedBag/exitObj/Image/Text"));
        game.Click("tenRedBag/exitObj/Image/exit");
        game.Click(Ten + "/back");
        Assert.False(game.Active("tenRedBag"));
        game.Click("taskPanel/ten");
        Assert.Equal(5, Game.Data.tenBagStates);
        Assert.Equal("立即领取", game.Text(Ten + "/Button/Text"));
        // Claiming in state 5 sends ten/draw and shows the success toast.
        game.Click(Ten + "/Button");
        Assert.Single(game.Sent("ten/draw"));
        Assert.Equal("领取成功，请到微信查看", game.Toast);
    }

    [Fact]
    public void Ten_yuan_help_new_player_opens_after_the_countdown()
    {
        // With is_new true the screen starts on the open view, showing ¥8.5; after 1.5 s its
        // button shows a countdown of 3.
        using var game = Game.AtQuiz(g => g.Answer("ten/init", "is_new", true));
        MonoSingleton<bottomPanel>.Instance.GotoOtherPanel(2);
        game.Settle();
        game.Click("taskPanel/ten");
        Assert.True(game.Active("tenRedBag/openObj"));
        Assert.False(game.Active("tenRedBag/mainObj"));
        Assert.Equal("¥8.5", game.Text("tenRedBag/openObj/Image/Text"));
        game.Wait(1.5f);
        Assert.Equal("领取到账(3)", game.Text("tenRedBag/openObj/Image/open/Text"));
        // While is_new stays true, the open button only refetches ten/init and keeps the open
        // view; once the answer is false, the same button switches to the main view with the
        // double label and no avatar.
        game.Click("tenRedBag/openObj/Image/open");
        Assert.Equal(2, game.Sent("ten/init").Count);
        Assert.True(game.Active("tenRedBag/openObj"));

        game.Answer("ten/init", "is_new", false);
        game.Click("tenRedBag/openObj/Image/open");
        Assert.True(game.Active("tenRedBag/mainObj"));
        Assert.Equal("点击翻倍", game.Text(Ten + "/Button/Text"));
        Assert.False(game.Active(Ten + "/avatar"));
    }

    [Fact]
    public void Withdraw_fills_the_screen_and_a_covered_tier_asks_for_invites()
    {
        using var game = Game.AtQuiz();
        game.Click("bottomPanel/3");
        // The default info answer gives a 12.5 cash balance and 5230 coins; the setting panel is
        // filled from the user data even while it is hidden.
        Assert.Equal("12.5", game.Text(Tx + "/top/cash"));
        Assert.Equal("5230", game.Text(Tx + "/top/coin"));
        Assert.Equal("10<size=24>元</size>", game.Text(Tx + "/middle/GameObject/10/1"));
        Assert.Equal("距离下次提现还差2首歌曲", game.Text(Tx + "/nextObj/0/0"));
        Assert.Equal(0.6f, game.Object(Tx + "/nextObj/0/1").GetComponent<Slider>().value, 3);
        Assert.Equal("歌神", game.Text("tixianPanel/setting/Image/2/name"));
        Assert.Equal("10001", game.Text("tixianPanel/setting/Image/3/id"));
        Assert.Equal(64, game.Object("tixianPanel/setting/Image/1/Image/avatar").GetComponent<Image>().sprite.texture.width);
        Assert.Equal("500金币", game.Text("tixianPanel/draw/grid/2/label"));
        Assert.False(game.Active(Tx + "/tixianChanceItem"));

        // Withdrawing while logged out asks the host for a login code instead of sending
        // share_info; the login sets isLogin to 1 and shows a success toast.
        game.Click(Tx + "/middle/GameObject/10");
        game.Click(Tx + "/middle/tixian");
        Assert.Contains("getWeChatCode(WECHAT_APP_ID)", ControlManager.Calls);
        Assert.Empty(game.Sent("tuixy/share_info"));
        Assert.Equal(1, Game.Data.isLogin);
        Assert.Equal("登陆成功！", game.Toast);
        game.Wait(3);

        // The second attempt sends share_info for tier "10" with is_chou "0"; one invite out of
        // three leaves the popup on its invite button, which shares through tuixy/url with qd
        // "10".
        game.Click(Tx + "/middle/tixian");
        Assert.Equal("10", game.Last("tuixy/share_info")["v"]);
        Assert.Equal("0", game.Last("tuixy/share_info")["is_chou"]);
        Assert.True(game.Active("tixianPanel/tixian"));
        Assert.Equal("需邀3名好友助力提现 | 已邀： 1人", game.Text("tixianPanel/tixian/Image/Text (3)"));
        Assert.Equal("邀请好友助力", game.Text("tixianPanel/tixian/Image/Button/0"));
        game.Click("tixianPanel/tixian/Image/Button");
        Assert.Equal("10", game.Last("tuixy/url")["qd"]);
        Assert.Single(ControlManager.Calls, c => c.StartsWith("shareToChat"));

        game.Click("tixianPanel/tixian/Image/close");
        // With already = 3 the invite requirement is met, so the popup's button turns into an
        // immediate withdraw that sends tuixy/fetch with num "10" and closes the popup.
        game.Answer("tuixy/share_info", "already", 3);
        game.Click(Tx + "/middle/tixian");
        Assert.Equal("立即提现", game.Text("tixianPanel/tixian/Image/Button/0"));
        game.Click("tixianPanel/tixian/Image/Button");
        Assert.Equal("10", game.Last("tuixy/fetch")["num"]);
        Assert.Equal("提现申请已提交", game.Toast);
        Assert.False(game.Active("tixianPanel/tixian"));

        // The record list requests order type "1" and colors each status with a rich-text color
        // tag.
        game.Click(Tx + "/middle/record");
        Assert.Equal("1", game.Last("tuixy/order")["type"]);
        var records = game.Object("tixianPanel/record/Scroll View/Viewport/Content").transform;
        Assert.Equal(3, records.childCount);
        Assert.Equal("<color=#6EFFA7FF>已打款</color>", records.GetChild(0).GetChild(3).GetComponent<Text>().text);
        Assert.Equal("<color=#FF4E51FF>审核未通过</color>", records.GetChild(2).GetChild(3).GetComponent<Text>().text);
    }

    [Fact]
    public void Withdraw_refuses_low_balances_and_lower_tiers_answers_301_and_302_and_gates_0_3_on_videos()
    {
        using var game = Game.AtQuiz(g =>
        {
            Game.Data.isLogin = 1;
            // share_info answers code 301 from the start, and the code is switched to 302 halfway
            // through the test.
            g.Server.Answer("tuixy/share_info")["code"] = 301;
        });
        game.Click("bottomPanel/3");
        // Against the 12.5 balance, tier 20 is refused as too large and tier 5 as below the
        // balance, both by toast and without sending share_info.
        game.Click(Tx + "/middle/GameObject/20");
        game.Click(Tx + "/middle/tixian");
        Assert.Equal("余额不足，快去过关赚钱吧～", game.Toast);
        game.Wait(3);
        game.Click(Tx + "/middle/GameObject/5");
        game.Click(Tx + "/middle/tixian");
        Assert.Equal("余额已超过当前金额，\n请发起更高的提现金额", game.Toast);
        Assert.Empty(game.Sent("tuixy/share_info"));

        // Tier 10 then reaches the server: code 301 opens tixian1, which asks for a level, and
        // code 302 opens the invite popup with the same 1 of 3 text.
        game.Click(Tx + "/middle/GameObject/10");
        game.Click(Tx + "/middle/tixian");
        Assert.True(game.Active("tixianPanel/tixian1"));
        Assert.Contains("需要猜歌到<color=#FF7842FF>30关</color>", game.Text("tixianPanel/tixian1/Image/Text (2)"));
        game.Click("tixianPanel/tixian1/Image/close");
        game.Server.Answer("tuixy/share_info")["code"] = 302;
        game.Click(Tx + "/middle/tixian");
        Assert.True(game.Active("tixianPanel/tixian"));
        Assert.Equal("需邀3名好友助力提现 | 已邀： 1人", game.Text("tixianPanel/tixian/Image/Text (3)"));
        Assert.Equal("邀请好友助力", game.Text("tixianPanel/tixian/Image/Button/0"));
        game.Click("tixianPanel/tixian/Image/close");

        // Tier 0.3 is gated on videos: one of three is watched at first, each button press plays
        // video "14" and raises the count, and no fetch is sent yet.
        game.Click(Tx + "/middle/GameObject/0.3");
        game.Click(Tx + "/middle/tixian");
        Assert.True(game.Active("tixianPanel/tixian2"));
        Assert.Equal("看3条视频发起提现 <color=#FF7842FF>(已看1条)</color>", game.Text("tixianPanel/tixian2/Image/Text (3)"));
        game.Click("tixianPanel/tixian2/Image/Button");
        Assert.Single(game.Videos("14"));
        Assert.Equal("看3条视频发起提现<color=#FF7842FF>(已看2条)</color>", game.Text("tixianPanel/tixian2/Image/Text (3)"));
        Assert.Empty(game.Sent("tuixy/fetch"));

        // With will set to 0, one more press still plays a video, and the press after it submits
        // fetch for "0.3" and closes the popup.
        game.Answer("tuixy/video", "will", 0);
        game.Click("tixianPanel/tixian2/Image/Button");
        Assert.Equal(2, game.Videos("14").Count);
        game.Click("tixianPanel/tixian2/Image/Button");
        Assert.Equal("0.3", game.Last("tuixy/fetch")["num"]);
        Assert.False(game.Active("tixianPanel/tixian2"));
    }

    [Fact]
    public void Withdraw_converts_coins_and_draws_the_wheel_to_a_chance_or_a_coin_prize()
    {
        using var game = Game.AtQuiz(g =>
        {
            Game.Data.isLogin = 1;
            // next_ti_is_ready = 1 makes the next-withdraw entry start a wheel draw rather than
            // show progress.
            g.Answer("tuixy/info", "next_ti_is_ready", 1);
        });
        game.Click("bottomPanel/3");
        // The convert popup offers 0.52 cash for the 5230 coins; confirming plays video "12",
        // sends tuixy/turn and closes the popup.
        game.Click(Tx + "/top/convert");
        Assert.True(game.Active("tixianPanel/convert"));
        Assert.Equal("可兑换<color=#FF560CFF>0.52</color>现金", game.Text("tixianPanel/convert/count"));
        game.Click("tixianPanel/convert/sure");
        Assert.Single(game.Videos("12"));
        Assert.Single(game.Sent("tuixy/turn"));
        Assert.False(game.Active("tixianPanel/convert"));

        // After gold drops to 999 and the screen reloads, the convert button shows the
        // too-few-coins toast instead of opening.
        game.Answer("tuixy/info", "gold", 999);
        game.Click("bottomPanel/0");
        game.Click("bottomPanel/3");
        game.Click(Tx + "/top/convert");
        Assert.Equal("金币数量不足！", game.Toast);
        Assert.False(game.Active("tixianPanel/convert"));

        game.Answer("tuixy/info", "end_time", 600);
        // Starting the draw sends gecai/draw_tx_start and shows a chance item whose button opens
        // the wheel; the wheel's draw button sends gecai/chou.
        game.Click(Tx + "/nextObj/0/3");
        Assert.Single(game.Sent("gecai/draw_tx_start"));
        Assert.True(game.Active(Tx + "/tixianChanceItem"));
        Assert.Equal("抽取奖励", game.Text(Tx + "/tixianChanceItem/0/2/0"));
        game.Click(Tx + "/tixianChanceItem/0/2");
        game.Click("tixianPanel/draw/grid/draw");
        Assert.Single(game.Sent("gecai/chou"));
        // Eight seconds lets the spin finish: the mask stops on grid cell 5, the chance result
        // shows 0.5, and Game.Data.drawCount holds 0.5.
        game.Wait(8);
        Assert.True(game.Active("tixianPanel/drawchangce"));
        Assert.False(game.Active("tixianPanel/draw"));
        Assert.Equal("可提现0.5元", game.Text("tixianPanel/drawchangce/count"));
        Assert.Equal(0.5f, Game.Data.drawCount);
        Assert.Equal(game.Object("tixianPanel/draw/grid/5").transform.localPosition, game.Object("tixianPanel/draw/grid/mask").transform.localPosition);

        // Withdrawing the chance result sends share_info with v "0.5" and is_chou "1"; already = 3
        // lets the popup fetch "0.5" at once.
        game.Answer("tuixy/share_info", "already", 3);
        game.Click("tixianPanel/drawchangce/tiixan");
        Assert.Equal("0.5", game.Last("tuixy/share_info")["v"]);
        Assert.Equal("1", game.Last("tuixy/share_info")["is_chou"]);
        game.Click("tixianPanel/tixian/Image/Button");
        Assert.Equal("0.5", game.Last("tuixy/fetch")["num"]);

        // Two spins with kill answered as 9 and then 2 give three chou requests in total; the spin
        // plays video "13" and ends on the coin prize, whose claim plays video "20" and sends
        // draw_gold.
        game.Answer("gecai/chou", "kill", 9);
        game.Click(Tx + "/tixianChanceItem/0/2");
        game.Click("tixianPanel/draw/grid/draw");
        game.Answer("gecai/chou", "kill", 2);
        game.Click("tixianPanel/draw/grid/draw");
        game.Wait(8);
        Assert.Equal(3, game.Sent("gecai/chou").Count);
        Assert.Single(game.Videos("13"));
        Assert.True(game.Active("tixianPanel/drawcoin"));
        Assert.Equal("+0.5", game.Text("tixianPanel/drawcoin/count"));
        game.Click("tixianPanel/drawcoin/get");
        Assert.Single(game.Videos("20"));
        Assert.Single(game.Sent("gecai/draw_gold"));
        Assert.False(game.Active("tixianPanel/drawcoin"));
    }

    [Fact]
    public void Withdraw_settings_are_a_popup_and_fixed_in_review_mode()
    {
        // Normally the settings are a hidden popup that opens from the title button, sorts above
        // the screen through its own Canvas override, and closes again.
        using (var game = Game.AtQuiz())
        {
            game.Click("bottomPanel/3");
            Assert.False(game.Active("tixianPanel/setting"));
            game.Click(Tx + "/title/setting");
            Assert.True(game.Active("tixianPanel/setting"));
            Assert.True(game.Object("tixianPanel/setting").GetComponent<Canvas>().overrideSorting);
            game.Click("tixianPanel/setting/close");
            Assert.False(game.Active("tixianPanel/setting"));
        }
        // In review mode the settings show as soon as the screen opens, with no close button.
        using (var game = Game.AtQuiz(g => g.Answer("core/a", "a", 0)))
        {
            game.Click("bottomPanel/3");
            Assert.True(game.Active("tixianPanel/setting"));
            Assert.False(game.Active("tixianPanel/setting/close"));
        }
    }

    [Fact]
    public void Invite_shows_totals_records_shares_withdraws_and_lists_the_team()
    {
        using var game = Game.AtQuiz(g => Game.Data.isLogin = 1);
        game.Click("mainPanel/invite");
        // The invite totals come from share/info; readactive is shown with its amount.
        Assert.Equal("已邀请的人数：4人", game.Text(Inv + "/main/invitecount"));
        Assert.Equal("2.4<size=30>元</size>", game.Text(Inv + "/main/count"));
        Assert.Equal("0.8<size=12>元</size>", game.Text(Inv + "/main/readactive/count"));
        Assert.Equal("1.6<size=24>元</size>", game.Text(Inv + "/middle/tudi"));
        Assert.True(game.Active(Inv + "/main/readactive"));

        // The invite record list requests order type "2", unlike the withdraw record's "1".
        game.Click(Inv + "/main/record");
        Assert.Equal("2", game.Last("tuixy/order")["type"]);
        Assert.Equal(3, game.Object("invitePanel/record/Scroll View/Viewport/Content").transform.childCount);
        game.Click("invitePanel/record/Image/back");

        // The share link uses qd "1" and points at the harness server's port and the user id
        // 10001.
        game.Click(Inv + "/main/invite");
        Assert.Equal("1", game.Last("tuixy/url")["qd"]);
        Assert.Contains(ControlManager.Calls, c => c.StartsWith("shareToChat(http://127.0.0.1:" + game.Server.Port + "/share/10001"));

        // A successful withdraw sends share/fetch, shows a toast, and refetches share/info, which
        // gives two info requests.
        game.Click(Inv + "/main/tixian");
        Assert.Single(game.Sent("share/fetch"));
        Assert.Equal("提现成功", game.Toast);
        Assert.Equal(2, game.Sent("share/info").Count);

        // The team view requests list type "1"; its rows show the friend's name, and a footer note
        // comes after the rows.
        game.Click(Inv + "/main/invitecount");
        Assert.True(game.Active("invitePanel/team"));
        Assert.Equal("1", game.Last("share/share_list")["type"]);
        var team = game.Object("invitePanel/team/Scroll View/Viewport/Content/Image (1)/Scroll View/Viewport/Content").transform;
        Assert.Equal(3, team.childCount);
        Assert.Equal("小明", team.GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>().text);
        Assert.Equal("已激活的余额可提现（如未激活请先激活）", team.GetChild(2).GetComponent<Text>().text);

        // An empty data array for tab 3 leaves a single placeholder row.
        game.Server.Answer("share/share_list")["data"] = new System.Text.Json.Nodes.JsonArray();
        game.Click("invitePanel/team/Scroll View/Viewport/Content/Image (1)/Image (1)/tab3");
        Assert.Equal("3", game.Last("share/share_list")["type"]);
        Assert.Equal(1, team.childCount);
        Assert.Equal("没有更多数据", team.GetChild(0).GetComponent<Text>().text);

        game.Click("invitePanel/team/Scroll View/Viewport/Content/Image/back");
        game.Click(Inv + "/middle/rule");
        Assert.True(game.Active("invitePanel/rule"));
    }

    [Fact]
    public void Invite_refuses_to_withdraw_0_3_or_less()
    {
        // A money balance of exactly "0.3" is refused with the minimum-amount toast, and no
        // share/fetch is sent.
        using var game = Game.AtQuiz(g => g.Answer("share/info", "money", "0.3"));
        game.Click("mainPanel/invite");
        game.Click(Inv + "/main/tixian");
        Assert.Equal("满0.3元可提现，秒到账", game.Toast);
        Assert.Empty(game.Sent("share/fetch"));
    }
}
