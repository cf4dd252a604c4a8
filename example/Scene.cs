// Unity's part of the start: builds the scene the scripts expect (the game's scenes and prefabs
// are not in the repository). It places the real scripts on the objects that they and their
// neighbours look up, fills the inspector fields with blank placeholders, gives the toggles their
// groups and wires what the scene would have wired. Where a script's Find would meet a name that
// already lies deeper below (Unity's Find then answers null), the object is placed first, as the
// scene holds it. The tests build the same scene through this class.
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

public static class Scene
{
    public static GameObject Canvas { get; private set; }

    /// <summary>Builds the scene with the API base pointed at the given server, then activates it.</summary>
    public static GameObject Build(string apiBase)
    {
        // Set first, so that every request the scripts make after the canvas is activated at the
        // end goes to the given server.
        APIRequest.kAPIBaseUrl = apiBase;
        AndroidStandIns.Register(ApplicationData.packageName + ".control.ControlManager", args => new ControlManager());
        var coinPrefab = Resources.Load<GameObject>("Item/coinItem");
        // The component is added only when the loaded prefab lacks one, so a second Build does not
        // stack another coinItem on it.
        if (coinPrefab.GetComponents<coinItem>().Length == 0) coinPrefab.AddComponent<coinItem>();

        var canvas = Canvas = new GameObject("Canvas");
        // The canvas is kept inactive while it is filled, so the scripts added below do not start
        // before the objects, fields and toggle groups they look up exist.
        canvas.SetActive(false);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();

        // The four screens built with tabScreen true (mainPanel, taskPanel, ManyBagPanel,
        // tixianPanel) are the only ones tagged Panel. Every other panel is untagged.
        BuildQuiz(Panel(canvas, "mainPanel", true));
        BuildTasks(Panel(canvas, "taskPanel", true));
        Panel(canvas, "ManyBagPanel", true).AddComponent<ManyBagPanel>().Set(b =>
        {
            b.colors = new[] { new Color(1, 0.9f, 0.6f), new Color(1, 0.6f, 0.2f), new Color(0.7f, 0.7f, 0.7f) };
            b.btn = At(b.gameObject, "device").AddComponent<Button>();
        });
        BuildWithdraw(Panel(canvas, "tixianPanel", true));
        BuildTabBar(Panel(canvas, "bottomPanel"));

        var loading = Panel(canvas, "loading");
        loading.AddComponent<LoginPanel>().Set(p =>
        {
            p.btn1 = At(loading, "xieyi").AddComponent<Button>();
            p.btn2 = At(loading, "yinsi").AddComponent<Button>();
        });
        loading.AddComponent<AnimationEvent>().TipsStrArray = new[]
        {
            "猜对歌名即可领取现金", "每天签到领金币", "邀请好友一起猜歌", "猜对越多奖励越多", "金币可以兑换现金", "提现秒到账",
        };

        Panel(canvas, "firstShowPanel").AddComponent<firstShowPanel>();
        BuildFirstRight(Panel(canvas, "firstRightPanel"));
        var right = Panel(canvas, "rightPanel");
        // The count object is created before rightPanel is added, so it already exists when that
        // script starts.
        At(right, "count");
        right.AddComponent<rightPanel>();
        Panel(canvas, "rightPanel1").AddComponent<rightPanel1>();
        var wrong = Panel(canvas, "wrongPanel");
        // The button hides wrongPanel first and then refreshes the quiz options through
        // mainPanel's static Instance.
        At(wrong, "again").AddComponent<Button>().onClick.AddListener(() =>
        {
            wrong.SetActive(false);
            mainPanel.Instance.RefreshOptionStatus();
        });
        Panel(canvas, "getCashPanel").AddComponent<CashPanel>().titleSprite = Art("title_fuli", "title_day", "title_red", "title_coin");
        Panel(canvas, "getCoinPanel").AddComponent<getCoin>();
        Panel(canvas, "continuePanel").AddComponent<continuePanel>();

        var redBag = Panel(canvas, "everyDayRedBagPanel");
        // The four and firstBag objects and unopen/opened start hidden. unopen/Image is created
        // visible.
        At(redBag, "four").gameObject.SetActive(false);
        At(redBag, "firstBag").gameObject.SetActive(false);
        At(redBag, "unopen/Image");
        At(redBag, "unopen/opened").gameObject.SetActive(false);
        redBag.AddComponent<EveryDayRedBagPanel>();

        BuildInvite(Panel(canvas, "invitePanel"));
        BuildTenYuan(Panel(canvas, "tenRedBag"));

        // DialogPanel and ImageDialog are created with At rather than Panel, so they stay active
        // and untagged.
        var dialog = At(canvas, "DialogPanel").gameObject;
        // Their graphics start at alpha 0. Program's show lists only texts whose alpha is above 0,
        // so these blank dialogs add nothing to its output while transparent.
        Transparent(dialog.AddComponent<Image>());
        Transparent(At(dialog, "Text").AddComponent<Text>());
        dialog.AddComponent<DialogPanel>();
        var imageDialog = At(canvas, "ImageDialog").gameObject;
        Transparent(imageDialog.AddComponent<Image>());
        Transparent(At(imageDialog, "icon").AddComponent<Image>());
        Transparent(At(imageDialog, "title").AddComponent<Text>());
        Transparent(At(imageDialog, "Text").AddComponent<Text>());
        imageDialog.AddComponent<ImageDialog>();

        // These scripts are added last, after every panel and its script exists below the canvas.
        canvas.AddComponent<UIAdaptive>();
        canvas.AddComponent<UIManager>();
        canvas.AddComponent<Applunch>();
        // The object is a root object whose name matches the name ControlManager posts its
        // callbacks to.
        new GameObject("NativeHelperCallBack").AddComponent<NativeHelperCallBack>();
        canvas.SetActive(true);
        return canvas;
    }

    static void BuildQuiz(GameObject main)
    {
        var p = main.AddComponent<mainPanel>();
        p.bagSprite = Art("bag_coin", "bag_cash");
        p.optionColors = new[] { new Color(0.2f, 0.2f, 0.2f), new Color(0.1f, 0.7f, 0.3f), new Color(0.9f, 0.2f, 0.2f) };
        // Art returns an array, so [0] takes the one sprite asked for.
        p.normalSprite = Art("option_normal")[0];
        p.rightSprite = Art("option_right")[0];
        p.wrongSprite = Art("option_wrong")[0];
        p.optionsBtn = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            var option = At(main, "main/option" + i);
            // The options stack 130 units apart: option0 at y -200, option1 at -330, option2 at
            // -460.
            option.localPosition = new Vector3(0, -200 - 130 * i, 0);
            option.gameObject.AddComponent<Image>();
            At(option.gameObject, "Text").AddComponent<Text>();
            p.optionsBtn[i] = option.gameObject.AddComponent<Button>();
        }
    }

    static void BuildTasks(GameObject task)
    {
        var tabs = At(task, "Image").gameObject;
        var group = tabs.AddComponent<ToggleGroup>();
        Toggle(tabs, "1", group);
        // Toggle 2 starts on and toggle 1 off, both in one ToggleGroup.
        Toggle(tabs, "2", group).isOn = true;
        At(tabs, "fuli").gameObject.SetActive(false);
        task.AddComponent<TaskPanel>().Set(t =>
        {
            t.signStatusColor = new[] { new Color(0.6f, 0.6f, 0.6f), new Color(1, 0.4f, 0.1f), new Color(0.8f, 0.8f, 0.8f) };
            t.signBtnSprite = Art("btn_get", "btn_wait", "btn_go");
        });
    }

    static void BuildWithdraw(GameObject tx)
    {
        // All ten popups start hidden.
        foreach (var popup in new[] { "record", "tixian", "tixian1", "tixian2", "convert", "tips", "draw", "drawchangce", "drawcoin", "setting" })
            At(tx, popup).gameObject.SetActive(false);
        var tiers = At(tx, "Scroll View/Viewport/Content/middle/GameObject").gameObject;
        var group = tiers.AddComponent<ToggleGroup>();
        // Six price toggles share one group, and none starts on.
        foreach (var price in new[] { "0.3", "1", "5", "10", "20", "50" }) Toggle(tiers, price, group);
        var grid = At(tx, "draw/grid").gameObject;
        var boxes = new RectTransform[8];
        for (int i = 0; i < 8; i++)
        {
            boxes[i] = (RectTransform)At(grid, (i + 1).ToString());
            // The eight boxes form a clockwise ring around a 3×3 grid, starting top left. Indices
            // 0–2 give (-200,200), (0,200), (200,200); 3 gives (200,0); 4–6 give (200,-200),
            // (0,-200), (-200,-200); 7 gives (-200,0).
            boxes[i].localPosition = new Vector3(i < 3 ? -200 + 200 * i : i < 5 ? 200 : i < 7 ? 200 - 200 * (i - 4) : -200, i < 3 ? 200 : i == 3 || i == 7 ? 0 : -200, 0);
            At(boxes[i].gameObject, "icon");
            At(boxes[i].gameObject, "label").AddComponent<Text>();
        }
        tx.AddComponent<tixianPanel>().Set(p =>
        {
            // boxList and rewardList share the same array.
            p.boxList = boxes;
            p.rewardList = boxes;
            // The mask is created under the grid after the eight numbered boxes.
            p.mask = (RectTransform)At(grid, "mask");
            p.btnTipsSprites = Art("tips_go", "tips_invite");
            p.tixianBtnSprite = Art("btn_wait", "btn_draw", "btn_none", "btn_tixian");
        });
    }

    static void BuildTabBar(GameObject bar)
    {
        var group = bar.AddComponent<ToggleGroup>();
        // There are four tab toggles, and only toggle 0 starts on.
        for (int i = 0; i < 4; i++) Toggle(bar, i.ToString(), group).isOn = i == 0;
        bar.AddComponent<bottomPanel>();
    }

    static void BuildFirstRight(GameObject panel)
    {
        var toggles = At(panel, "Image/toggleTrans").gameObject;
        // Children 0 to 8 are created in order first, so their sibling order follows their
        // numbers.
        for (int i = 0; i < 9; i++) At(toggles, i.ToString());
        // Objects 0 and 3 hold the two groups and are not toggles themselves. Toggles 1 and 2 join
        // the group on 0, and toggles 4 to 8 join the group on 3.
        var sex = At(toggles, "0").gameObject.AddComponent<ToggleGroup>();
        var age = At(toggles, "3").gameObject.AddComponent<ToggleGroup>();
        for (int i = 1; i < 9; i++)
            if (i != 3) Toggle(toggles, i.ToString(), i < 3 ? sex : age);
        panel.AddComponent<firstRightPanel>().btnSprite = Art("btn_continue")[0];
    }

    static void BuildInvite(GameObject invite)
    {
        // The top-level Scroll View is placed before team, whose path holds another Scroll View
        // deeper down.
        At(invite, "Scroll View");
        foreach (var popup in new[] { "record", "rule", "team" }) At(invite, popup).gameObject.SetActive(false);
        var tabs = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            var tab = At(invite, "team/Scroll View/Viewport/Content/Image (1)/Image (1)/tab" + (i + 1));
            // The three tabs sit at x -200, 0 and 200.
            tab.localPosition = new Vector3(-200 + 200 * i, 0, 0);
            tabs[i] = tab.gameObject.AddComponent<Button>();
        }
        invite.AddComponent<invitePanel>().Set(p =>
        {
            p.btnList = tabs;
            p.tipsSprite = Art("tips_active", "tips_wait");
        });
    }

    static void BuildTenYuan(GameObject ten)
    {
        At(ten, "openObj/Image/Text");
        At(ten, "mainObj/Viewport/Content/main/count");
        foreach (var view in new[] { "ruleObj", "inviteObj", "exitObj", "openObj", "mainObj" }) At(ten, view).gameObject.SetActive(false);
        ten.AddComponent<TenBagPanel>();
    }

    // ------------------------------------------------------------------ helpers

    static GameObject Panel(GameObject canvas, string name, bool tabScreen = false)
    {
        // The new panel is hidden, and it gets the Panel tag only for tab screens.
        var panel = At(canvas, name).gameObject;
        panel.SetActive(false);
        if (tabScreen) panel.tag = "Panel";
        return panel;
    }

    /// <summary>The object at the path below, added (blank) where missing.</summary>
    static Transform At(GameObject parent, string path) { return parent.transform.Find(path); }
    /// <summary>
    /// Same as the GameObject overload, starting from a Transform.
    /// </summary>
    static Transform At(Transform parent, string path) { return parent.Find(path); }

    static Toggle Toggle(GameObject parent, string name, ToggleGroup group)
    {
        var toggle = At(parent, name).gameObject.AddComponent<Toggle>();
        toggle.group = group;
        return toggle;
    }

    static void Transparent(Graphic g)
    {
        // Color is a struct, so it is copied, changed and assigned back; setting g.color.a
        // directly would not compile.
        var c = g.color;
        c.a = 0;
        g.color = c;
    }

    static Sprite[] Art(params string[] names)
    {
        var sprites = new Sprite[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // Each sprite is a blank 1×1 texture, told apart only by its name. The array keeps the
            // order of the names, so Art("bag_coin", "bag_cash")[1] is the sprite named bag_cash.
            sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprites[i].name = names[i];
        }
        return sprites;
    }

    /// <summary>
    /// This extension lets the Transform that At returns take AddComponent directly.
    /// </summary>
    static T AddComponent<T>(this Transform t) where T : Component { return t.gameObject.AddComponent<T>(); }

    /// <summary>
    /// Set runs fill on the component and returns the same component, so inspector fields can be
    /// filled inline right after AddComponent.
    /// </summary>
    static T Set<T>(this T component, System.Action<T> fill) where T : Component
    {
        fill(component);
        return component;
    }
}
