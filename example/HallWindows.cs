// What the Unity editor's window prefabs of the hall hold (Resources/Window/<name>): the window
// script with the widgets it dereferences, its inspector-wired events and the colliders that get
// NGUI's OnClick message.
using System;
using UnityEngine;

/// <summary>
/// Builders for the hall's window prefabs; Register maps each one to a resource key, and the other
/// methods build one window, or a part that several windows share.
/// </summary>
static class HallWindows
{
    /// <summary>
    /// Each builder is registered under the same string it passes to Ui.Window. So the key
    /// "Window/CreateRoomWindow" gives a root named CreateRoomWindow, and command paths into that
    /// window start with that name.
    /// </summary>
    public static void Register()
    {
        Prefab("CreateRoomWindow", CreateRoomWindow);
        Prefab("ChangeCardWindow", ChangeCardWindow);
        Prefab("JoinRoomWindow", JoinRoomWindow);
        Prefab("CheckHistoryWindow", CheckHistoryWindow);
        Prefab("GameNewsWindow", GameNewsWindow);
        Prefab("HelpWindow", HelpWindow);
        Prefab("SettingWindow", SettingWindow);
        Prefab("SetDEVIpWindow", SetDEVIpWindow);
        Prefab("PaymentMethodWindow", PaymentMethodWindow);
        Prefab("PaymentWindow", PaymentWindow);
        Prefab("InputParentIdWindow", InputParentIdWindow);
        Prefab("FeedbackWindow", FeedbackWindow);
    }

    static void Prefab(string name, Func<GameObject> builder)
    {
        // The builder is handed over without being called.
        EngineHost.RegisterResource("Window/" + name, builder);
    }

    /// <summary>
    /// The window's close button: its UIWindow hides it.
    /// </summary>
    static void Close(GameObject go)
    {
        // Close reads whatever UIWindow is on go when it runs, so every builder here calls it as
        // the last step, after its window script is on go. A bare "click Close" fails in
        // Commands.Find once two of these windows are active, because several paths end with it;
        // "CreateRoomWindow/Close" picks one.
        Ui.Button("Close", go, go.GetComponent<UIWindow>(), "HideWindow");
    }

    static GameObject CreateRoomWindow()
    {
        var go = Ui.Window("CreateRoomWindow");
        var window = go.AddComponent<UICreateRoomWindow>();
        window.MoneyValue = Ui.Label("Money", go);
        window.CardValue = Ui.Label("Cards", go);
        window.ButtonContainer = Ui.Add<UIGrid>("Rounds", go);
        // Three round toggles, Round0 to Round2, placed under the Rounds grid.
        window.RoundButtons = new UIToggle[3];
        for (int i = 0; i < window.RoundButtons.Length; i++)
        {
            var round = Ui.Toggle("Round" + i, window.ButtonContainer.gameObject, false, 1);
            Ui.Label("Label", round.gameObject);
            // The toggle itself is the event argument, so one OnClickRound handler can tell which
            // of the three rounds changed.
            Ui.On(round.onChange, window, "OnClickRound", round);
            window.RoundButtons[i] = round;
        }
        window.AutoExchange = Ui.Toggle("AutoExchange", go, true);
        Ui.Label("Label", window.AutoExchange.gameObject, "房卡不足时自动兑换");
        Ui.On(window.AutoExchange.onChange, window, "OnClickAutoExchange");
        window.Mode = Ui.Toggle("Mode", go, true, 2);
        Ui.Label("Label", window.Mode.gameObject, "吃瞟");
        // No window field holds the Jwf toggle, so it is reached only through the hierarchy, e.g.
        // the path "CreateRoomWindow/Jwf".
        Ui.Label("Label", Ui.Toggle("Jwf", go, false, 2).gameObject, "见五翻");
        window.ChangeText = Ui.Label("ChangeText", go);
        // AddMoney is kept on the window as a GameObject; AddCard is only wired and never stored.
        window.AddMoneyButton = Ui.Button("AddMoney", go, window, "AddMoney").gameObject;
        Ui.Button("AddCard", go, window, "AddCard");
        Ui.Button("Create", go, window, "OnClickCreate");
        Close(go);
        return go;
    }

    static GameObject ChangeCardWindow()
    {
        var go = Ui.Window("ChangeCardWindow");
        var window = go.AddComponent<UIChangeCardWindow>();
        window.Label = Ui.Label("Label", go);
        window.Money = Ui.Label("Money", go);
        window.MoneyAfterChange = Ui.Label("After", go);
        window.ChangeCount = Ui.Input("Count", go);
        // The host's "input" command sets Count's value and calls Submit, which fires this
        // onSubmit and reaches the window's Input with the field as its argument.
        Ui.On(window.ChangeCount.onSubmit, window, "Input", window.ChangeCount);
        Ui.Button("Add", go, window, "OnClickAdd");
        Ui.Button("Sub", go, window, "OnClickSub");
        Ui.Button("Submit", go, window, "OnClickSubmit");
        Close(go);
        return go;
    }

    static GameObject JoinRoomWindow()
    {
        var go = Ui.Window("JoinRoomWindow");
        var window = go.AddComponent<UIJoinRoomWindow>();
        window.CodeBG = Ui.Sprite("CodeBG", go, "CodeBG");
        window.Code = Code(go);
        window.KeyBoard = Keys(go);
        // Three history rows, Room0 to Room2. Each is a plain object with a collider and no wired
        // event, so a click arrives as the OnClick message on its UIHistoryRoomButton.
        window.HistoryRoom = new UIHistoryRoomButton[3];
        for (int i = 0; i < window.HistoryRoom.Length; i++)
        {
            var room = Ui.Obj("Room" + i, go).AddComponent<UIHistoryRoomButton>();
            room.gameObject.AddComponent<BoxCollider>();
            room.Info = Ui.Label("Info", room.gameObject);
            room.RoomId = Ui.Label("RoomId", room.gameObject);
            window.HistoryRoom[i] = room;
        }
        Close(go);
        return go;
    }

    /// <summary>
    /// The six code slots of a keypad window.
    /// </summary>
    static UILabel[] Code(GameObject parent)
    {
        // The length six fixes the slot count, Code0 to Code5, for both JoinRoomWindow and the
        // setting board.
        var code = new UILabel[6];
        for (int i = 0; i < code.Length; i++)
            code[i] = Ui.Label("Code" + i, parent);
        return code;
    }

    /// <summary>
    /// A keypad: a key per digit, Back and 重输, each sending its label's text.
    /// </summary>
    static UIGrid Keys(GameObject parent)
    {
        var grid = Ui.Add<UIGrid>("Keys", parent);
        // Twelve keys at three per line give four rows: 1 2 3, 4 5 6, 7 8 9, then 重输 0 Back.
        grid.maxPerLine = 3;
        foreach (var value in new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "重输", "0", "Back" })
        {
            // Objects are named "Key" plus the value, such as Key7 or KeyBack. Both keypads built
            // here use these names, so "JoinRoomWindow/Keys/Key7" is needed when both are active.
            var key = Ui.Clickable("Key" + value, grid.gameObject, value).AddComponent<UICustomKey>();
            // The label lookup includes inactive children, so Value is found even when the label
            // starts hidden.
            key.Value = key.gameObject.GetComponentInChildren<UILabel>(true);
        }
        return grid;
    }

    static GameObject CheckHistoryWindow()
    {
        var go = Ui.Window("CheckHistoryWindow");
        var window = go.AddComponent<UICheckHistoryWindow>();
        window.Scroll_Cdd = Ui.Add<UIScrollView>("Scroll", go);
        // The panel gives the scroll view a 1000 by 400 area at (0, -150). A host "drag" on any
        // row under Grid moves this scroll view, because Commands.Drag drags the nearest
        // UIScrollView above the object.
        window.Scroll_Cdd.gameObject.AddComponent<UIPanel>().SetRect(0, -150, 1000, 400);
        window.ContainerCdd = Ui.Add<UIGrid>("Grid", window.Scroll_Cdd.gameObject);
        window.ContainerCdd.arrangement = UIGrid.Arrangement.Vertical;
        // Rows stack downward 60 units apart, so the fourth row sits 180 below the first.
        window.ContainerCdd.cellHeight = 60;
        // The template sits under the window root, not under Grid, so the grid doesn't lay it out
        // and a drag on it moves no list.
        window.TemplateCdd = RoundInfo(go);
        // Tips is an array with a single entry here.
        window.Tips = new[] { Ui.Label("Tip", go, "上拉加载更多").gameObject };
        window.Mask = Ui.Sprite("Mask", go, "Mask").gameObject;
        window.TotalScore = Ui.Label("TotalScore", go);
        Ui.Button("Share", go, window, "OnClickShare");
        Close(go);
        return go;
    }

    static UICddRoundInfo RoundInfo(GameObject parent)
    {
        var info = Ui.Add<UICddRoundInfo>("Template", parent, false);
        var go = info.gameObject;
        info.RoomID = Ui.Label("RoomID", go);
        info.IsWin = Ui.Sprite("IsWin", go);
        info.Round = Ui.Label("Round", go);
        info.Date = Ui.Label("Date", go);
        // Check is stored as a GameObject; its click calls OnClickCheckCard on this template's
        // UICddRoundInfo.
        info.Button = Ui.Button("Check", go, info, "OnClickCheckCard").gameObject;
        // Three player rows, Player0 to Player2, each with Name, UID, Score and Sum labels.
        info.Players = new UIPlayerScoreItem[3];
        for (int i = 0; i < info.Players.Length; i++)
        {
            var player = Ui.Add<UIPlayerScoreItem>("Player" + i, go);
            player.Name = Ui.Label("Name", player.gameObject);
            player.UID = Ui.Label("UID", player.gameObject);
            player.Score = Ui.Label("Score", player.gameObject);
            player.ScoreSum = Ui.Label("Sum", player.gameObject);
            info.Players[i] = player;
        }
        return info;
    }

    static GameObject GameNewsWindow()
    {
        var go = Ui.Window("GameNewsWindow");
        var window = go.AddComponent<UINewsWindow>();
        window.Title = Ui.Label("Title", go);
        window.Mask = Ui.Sprite("Mask", go);
        // Two scroll views, each with its own UIPanel: Types holds the category toggles in a grid,
        // and Articles holds the entries in a table.
        window.S_btn = Ui.Add<UIScrollView>("Types", go);
        window.S_btn.gameObject.AddComponent<UIPanel>();
        window.ButtonContainer = Ui.Add<UIGrid>("Grid", window.S_btn.gameObject);
        window.S_news = Ui.Add<UIScrollView>("Articles", go);
        window.S_news.gameObject.AddComponent<UIPanel>();
        window.NewsContainer = Ui.Add<UITable>("Table", window.S_news.gameObject);

        // The category template is hidden as soon as it is built. Its UIToggle is read back with
        // GetComponent because the chain returns the UINewstypeButton added beside it.
        var type = Ui.Toggle("TypeTemplate", go, false, 3).gameObject.AddComponent<UINewstypeButton>();
        type.gameObject.SetActive(false);
        type.Toggle = type.GetComponent<UIToggle>();
        type.Icon = Ui.Add<UITexture>("Icon", type.gameObject);
        type.Mask = Ui.Add<UITexture>("Mask", type.gameObject);
        type.Text = new[] { Ui.Label("Label", type.gameObject) };
        window.ButtonTemplate = type;

        var news = Ui.Add<UINewsContent>("NewsTemplate", go, false);
        news.Title = Ui.Label("Title", news.gameObject);
        news.Content = Ui.Label("Content", news.gameObject);
        news.BG = Ui.Sprite("BG", news.gameObject);
        news.ButtonContainer = Ui.Add<UITable>("Buttons", news.gameObject);
        // The button template gets its UISprite after Ui.Clickable and is hidden; its Text is the
        // label found under it, inactive ones included.
        var button = Ui.Clickable("Button", news.gameObject);
        button.SetActive(false);
        button.AddComponent<UISprite>();
        news.ButtonTemplate = button.AddComponent<UINewsButton>();
        news.ButtonTemplate.Text = button.GetComponentInChildren<UILabel>(true);
        window.NewsTemplate = news;
        Close(go);
        return go;
    }

    static GameObject HelpWindow()
    {
        var go = Ui.Window("HelpWindow");
        var window = go.AddComponent<UIHelpWindow>();
        // Both toggles take the same last argument, 4, and both report to OnClickToggle with
        // themselves as the argument, so the handler tells Cdd from Dz by reference.
        window.CddButton = Ui.Toggle("Cdd", go, true, 4);
        Ui.Label("Label", window.CddButton.gameObject, "二七十");
        window.DzButton = Ui.Toggle("Dz", go, false, 4);
        Ui.Label("Label", window.DzButton.gameObject, "其他");
        Ui.On(window.CddButton.onChange, window, "OnClickToggle", window.CddButton);
        Ui.On(window.DzButton.onChange, window, "OnClickToggle", window.DzButton);
        window.CddPanel = Ui.Obj("CddPanel", go);
        window.CddText = Ui.Label("Text", window.CddPanel, "加载中...");
        window.DzPanel = Ui.Obj("DzPanel", go, false);
        window.DzText = Ui.Label("Text", window.DzPanel, "暂无说明");
        Close(go);
        return go;
    }

    static GameObject SettingWindow()
    {
        var go = Ui.Window("SettingWindow");
        var settings = go.AddComponent<UISettingController>();
        // Each setting is a toggle paired with an _Off sign, and Off hides every sign at build
        // time.
        settings.BGM = Ui.Toggle("BGM", go, true);
        settings.BGM_Off = Off("BGM_Off", go);
        settings.SFX = Ui.Toggle("SFX", go, true);
        settings.SFX_Off = Off("SFX_Off", go);
        settings.Vibrate = Ui.Toggle("Vibrate", go, true);
        settings.Vibrate_Off = Off("Vibrate_Off", go);
        foreach (var toggle in new[] { settings.BGM, settings.SFX, settings.Vibrate })
            Ui.On(toggle.onChange, settings, "OnToggelChanged", toggle);

        // A second script on the same window object, holding the hidden keys and the board.
        var mode = go.AddComponent<UIChangeMode>();
        mode.Keys = new UIHideKey[3];
        for (int i = 0; i < mode.Keys.Length; i++)
        {
            // Names count from 1 while the array counts from 0: Keys[0] is Hide1 with Value "1",
            // up to Keys[2], Hide3 with "3".
            mode.Keys[i] = Ui.Obj("Hide" + (i + 1), go).AddComponent<UIHideKey>();
            mode.Keys[i].gameObject.AddComponent<BoxCollider>();
            mode.Keys[i].Value = (i + 1).ToString();
        }
        mode.DEVSign = Ui.Label("DEV", go);
        // Board holds a second code row and keypad like JoinRoomWindow's, and its Hide and DevIp
        // buttons call UIChangeMode, not the window.
        mode.Target = Ui.Obj("Board", go, false);
        mode.CodeBG = Ui.Sprite("CodeBG", mode.Target, "CodeBG");
        mode.Code = Code(mode.Target);
        mode.KeyBoard = Keys(mode.Target);
        Ui.Button("Hide", mode.Target, mode, "HideBoard");
        Ui.Button("DevIp", mode.Target, mode, "OnClickDEV");
        Close(go);
        return go;
    }

    /// <summary>
    /// The sign shown while a setting is off.
    /// </summary>
    static GameObject Off(string name, GameObject parent)
    {
        // Every sign uses the sprite "Off", so BGM_Off, SFX_Off and Vibrate_Off look alike and
        // differ only by name.
        var off = Ui.Sprite(name, parent, "Off").gameObject;
        off.SetActive(false);
        return off;
    }

    static GameObject SetDEVIpWindow()
    {
        var go = Ui.Window("SetDEVIpWindow");
        var window = go.AddComponent<UISetDEVIpWindow>();
        window.Input = Ui.Input("Input", go);
        // The input's onSubmit gets no listener here, so "input" alone leaves the window's Submit
        // uncalled; clicking OK runs it.
        Ui.Button("OK", go, window, "Submit");
        Close(go);
        return go;
    }

    static GameObject PaymentMethodWindow()
    {
        var go = Ui.Window("PaymentMethodWindow");
        var window = go.AddComponent<UIPaymentMethodWindow>();
        window.ButtonContainer = Ui.Add<UIGrid>("Buttons", go);
        // The method button template carries a collider for OnClick and is stored, not laid out;
        // ButtonContainer starts empty.
        var button = Ui.Obj("Button", go, false).AddComponent<UIPaymentMethodButton>();
        button.gameObject.AddComponent<BoxCollider>();
        button.BG = Ui.Sprite("BG", button.gameObject);
        button.Icon = Ui.Sprite("Icon", button.gameObject);
        window.ButtonTemplate = button;
        window.Mask = Ui.Sprite("Mask", go, "Mask");
        window.Mask.gameObject.SetActive(false);
        Close(go);
        return go;
    }

    static GameObject PaymentWindow()
    {
        var go = Ui.Window("PaymentWindow");
        var window = go.AddComponent<UIPaymentWindow>();
        window.ButtonContainer = Ui.Add<UIGrid>("Buttons", go);
        // The cost button template is a toggle with last argument 5, hidden at once, and its
        // UIPayCostButton gets a one-label Text array.
        var button = Ui.Toggle("Button", go, false, 5).gameObject;
        button.SetActive(false);
        button.AddComponent<UIPayCostButton>().Text = new[] { Ui.Label("Label", button) };
        window.ButtonTemplate = button;
        window.Tips = Ui.Label("Tips", go);
        window.CustomLabel = Ui.Label("CustomLabel", go);
        window.Input = Ui.Input("Input", go);
        // Here onSubmit calls OnInput with no argument, whereas ChangeCardWindow passes its input.
        Ui.On(window.Input.onSubmit, window, "OnInput");
        window.CustomLongbi = Ui.Label("Longbi", go);
        Ui.Button("Pay", go, window, "OnClickPay");
        window.Mask = Ui.Sprite("Mask", go, "Mask").gameObject;
        window.Mask.SetActive(false);
        Close(go);
        return go;
    }

    static GameObject InputParentIdWindow()
    {
        var go = Ui.Window("InputParentIdWindow");
        var window = go.AddComponent<UIInputParentIdWindow>();
        // The title is fixed text and isn't stored on the window.
        Ui.Label("Title", go, "请输入邀请人ID");
        window.InputCode = Ui.Input("Input", go);
        Ui.Button("OK", go, window, "Submit");
        Close(go);
        return go;
    }

    static GameObject FeedbackWindow()
    {
        var go = Ui.Window("FeedbackWindow");
        var window = go.AddComponent<UIFeedbackWindow>();
        window.Msg = Ui.Label("Msg", go);
        window.InputLabel = Ui.Input("Input", go);
        // Handlers are named by string, so this must match the window script's method exactly as
        // spelled, OnClcikSubmit.
        Ui.Button("Submit", go, window, "OnClcikSubmit");
        Close(go);
        return go;
    }

    /// <summary>
    /// A row of the hall's ranking list.
    /// </summary>
    public static UIRankItem RankItem(string name, GameObject parent)
    {
        // HallScene builds its ten ranking rows and the MyRank row with this; each label is a
        // direct child of the item.
        var item = Ui.Add<UIRankItem>(name, parent);
        item.Index = Ui.Label("Index", item.gameObject);
        item.Name = Ui.Label("Name", item.gameObject);
        item.Value = Ui.Label("Value", item.gameObject);
        item.DeltaRank = Ui.Label("Delta", item.gameObject);
        return item;
    }
}
