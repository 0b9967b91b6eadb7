// What the Unity editor's scenes hold: a builder per scene name, registered with the engine
// stand-in, which runs it when the scene loads.
using System.Collections.Generic;
using UnityEngine;

static class Scenes
{
    /// <summary>
    /// Program calls this before EngineHost.Start("LoginScene"), so every scene builder is
    /// registered before the first scene loads. The table scene and the window sets register
    /// through their own Register methods.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("LoginScene", LoginScene);
        EngineHost.RegisterScene("LoadingScene", LoadingScene);
        EngineHost.RegisterScene("HallScene", HallScene);
        TableScene.Register();
        TableWindows.Register();
        Windows.Register();
    }

    static void LoginScene()
    {
        var root = Ui.SceneRoot();
        var login = Ui.Add<UILoginSceneViewModel>("Login", root);
        var go = login.gameObject;
        login.Logo = Ui.Sprite("Logo", go, "Logo");
        login.Verson = Ui.Label("Version", go);
        login.ConnectedState = Ui.Label("State", go, "正在连接服务器...");
        // The connection state label is built with its text but hidden.
        login.ConnectedState.gameObject.SetActive(false);
        login.WeixinLoginButton = Ui.Button("LoginButton", go, login, "OnClickLogin");
        login.IsAgree = Ui.Toggle("Agree", go, true);
        Ui.Label("Label", login.IsAgree.gameObject, "我已阅读并同意用户协议");
        // Agree toggle changes go to SetLoginButton, with no argument.
        Ui.On(login.IsAgree.onChange, login, "SetLoginButton");
        Ui.Button("AgreementButton", go, login, "OnClickAgreement");
        login.Agreement = Ui.Obj("Agreement", go, false);
        var scroll = Ui.Add<UIScrollView>("Scroll", login.Agreement);
        scroll.gameObject.AddComponent<UIPanel>();
        // The agreement text object gets a UIGetText reading "AgreementText" and, on the same
        // object, the UILabel it writes to.
        var text = Ui.Add<UIGetText>("Text", scroll.gameObject);
        text.FileName = "AgreementText";
        text.Text = text.gameObject.AddComponent<UILabel>();
        Ui.Button("Close", login.Agreement, login, "OnClickHideAgreement");
        login.NetworkConnecting = Ui.Add<UINetworkConnecting>("Connecting", go, false);
        Ui.Label("Label", login.NetworkConnecting.gameObject, "正在连接...");

        // These two objects are made without a parent, beside the scene root rather than under it.
        Ui.Obj("PlatformBridge").AddComponent<PlatformBridgeMessageHandler>();
        Ui.Obj("Gotye").AddComponent<UIGotyeLitsener>();
        // Sound groups are added only from the login scene's builder.
        SoundGroups();
    }

    /// <summary>
    /// The sound groups of the persistent Master Audio object, all on the "Sound" bus that the
    /// sound setting mutes.
    /// </summary>
    static void SoundGroups()
    {
        // The list ends at 83 names: five shared ones, then for each of M and W twenty readcard
        // names, fifteen chat names and four meld names.
        var names = new List<string> { "Audio_Button_Click", "Audio_Card_Click", "Audio_Out_Card", "Audio_You_Win", "Audio_You_Lose" };
        foreach (var who in new[] { "M", "W" })
        {
            for (int i = 1; i <= 20; i++)
                names.Add("Audio_eqs_readcard_" + i + "_" + who);
            for (int i = 1; i <= 15; i++)
                names.Add("Audio_eqs_chat_" + i.ToString("00") + "_" + who);
            foreach (var meld in new[] { "Chi", "Dui", "Kai", "Hu" })
                names.Add("Audio" + meld + who);
        }
        foreach (var name in names)
            DarkTonic.MasterAudio.MasterAudio.AddSoundGroup(name, "Sound");
    }

    static void LoadingScene()
    {
        // This root is built by hand with a UIRoot rather than through Ui.SceneRoot, and holds
        // only the scene controller and a loading label.
        var root = Ui.Obj("UIRoot");
        root.AddComponent<UIRoot>();
        Ui.Add<UISceneController>("SceneController", root);
        Ui.Label("Loading", root, "加载中...");
    }

    static void HallScene()
    {
        var root = Ui.SceneRoot();
        var hall = Ui.Add<UIHallSceneViewModel>("Hall", root);
        var go = hall.gameObject;
        hall.Image = Ui.Add<UITexture>("Avatar", go);
        hall.Name = Ui.Label("Name", go);
        hall.UID = Ui.Label("UID", go);
        hall.Card = Ui.Label("Money", go);
        hall.Notice = Ui.Label("Notice", go);
        hall.Ver = Ui.Label("Version", go);
        hall.New = Ui.Sprite("NewsBadge", go, "New").gameObject;
        hall.AddMoneyButton = Ui.Button("AddMoney", go, hall, "OnClickBuyCard").gameObject;
        hall.PaySign = Ui.Sprite("PaySign", hall.AddMoneyButton);
        hall.CreateRoomButton = Ui.Button("CreateRoom", go, hall, "OnClickCreateRoom").GetComponent<UISprite>();
        Ui.Button("JoinRoom", go, hall, "OnClickJoinRoom");
        Ui.Button("News", go, hall, "OnClickNews");
        Ui.Button("List", go, hall, "OnClickList");
        hall.ButtonList = Ui.Obj("ButtonList", go, false);
        Ui.Button("History", hall.ButtonList, hall, "OnClickCheckHistory");
        Ui.Button("Help", hall.ButtonList, hall, "OnClickHelp");
        Ui.Button("Setting", hall.ButtonList, hall, "OnClickSetting");
        Ui.Button("Quit", hall.ButtonList, hall, "OnClickQuit");
        hall.Notice.gameObject.AddComponent<BoxCollider>();
        // The notice label gets a collider and a UILabelClickUrlHelper that points back at the
        // same label.
        hall.Notice.gameObject.AddComponent<UILabelClickUrlHelper>().Label = hall.Notice;

        var broadcast = Ui.Add<UIScrollMessageController>("Broadcast", go);
        broadcast.ID = string.Empty;
        broadcast.Container = broadcast.gameObject.AddComponent<UIPanel>();
        broadcast.Container.SetRect(0, 0, 800, 40);
        broadcast.MessageText = Ui.Label("Text", broadcast.gameObject);

        // The hall's Rank button calls Show on this layer and its own Close calls Hide; from the
        // host, "click Ranking/Close" avoids the windows' Close buttons.
        var ranking = Ui.Add<UIPopupLayer>("Ranking", go);
        ranking.LayerName = "Ranking";
        ranking.Panel = ranking.gameObject.AddComponent<UIPanel>();
        ranking.DisablehiddenLayer = true;
        Ui.Button("Rank", go, ranking, "Show");
        Ui.Button("Close", ranking.gameObject, ranking, "Hide");
        var list = Ui.Add<UIRankingPanel>("RankList", ranking.gameObject);
        list.ScrollView = Ui.Add<UIScrollView>("Scroll", list.gameObject);
        list.ScrollView.gameObject.AddComponent<UIPanel>().SetRect(0, -150, 600, 400);
        list.Container = Ui.Add<UIGrid>("Grid", list.ScrollView.gameObject);
        list.Container.arrangement = UIGrid.Arrangement.Vertical;
        list.Container.cellHeight = 60;
        // Row0 to Row9 go into the grid. MyRank sits directly under RankList, outside the grid and
        // the scroll view, so a drag on it scrolls nothing.
        for (int i = 0; i < 10; i++)
            HallWindows.RankItem("Row" + i, list.Container.gameObject);
        list.MyRank = HallWindows.RankItem("MyRank", list.gameObject);

        // The screenshot controller takes the first Camera under root; GetComponentInChildren
        // returns null if the root holds none.
        Ui.Add<UIScreenShotController>("ScreenShot", root).showCamera = root.GetComponentInChildren<Camera>();
    }
}
