// What the Unity editor's table window prefabs hold (Resources/Window/<name>).
using UnityEngine;

/// <summary>
/// Builds the table scene's window prefabs, each one as a Ui.Window root with its script component
/// and child widgets assigned straight into that script's fields. Register files four builders
/// under "Window/" keys. ChatWindow is not registered: its caller builds it under a window
/// controller and gets back the UIWindow.
/// </summary>
static class TableWindows
{
    public static void Register()
    {
        // The builders are passed as method groups and are not run here; each key must match the
        // name given to Ui.Window inside its builder.
        EngineHost.RegisterResource("Window/UserInfoWindow", UserInfoWindow);
        EngineHost.RegisterResource("Window/ResultUI", ResultUI);
        EngineHost.RegisterResource("Window/FinishWindow", FinishWindow);
        EngineHost.RegisterResource("Window/LocationUI", LocationUI);
    }

    /// <summary>
    /// A button that runs the method and then hides its window, as two inspector events do.
    /// </summary>
    static void CloseButton(string name, GameObject window, MonoBehaviour target, string method)
    {
        // The target's method goes into onClick first and HideWindow second, so the hide runs
        // after the target's call.
        var button = Ui.Button(name, window, target, method);
        // The window must be a Ui.Window root, which carries UIWindow on itself; on any other
        // object GetComponent finds no UIWindow.
        Ui.On(button.onClick, window.GetComponent<UIWindow>(), "HideWindow");
    }

    static GameObject ResultUI()
    {
        var go = Ui.Window("ResultUI");
        // FieldResultUI gets its fields set here to the widgets made below, as inspector
        // references would be.
        var result = go.AddComponent<FieldResultUI>();
        // All three result labels are made active with fixed text, and only their GameObjects are
        // kept.
        result._win = Ui.Label("Win", go, "胜利").gameObject;
        result._lose = Ui.Label("Lose", go, "失败").gameObject;
        result._draw = Ui.Label("Draw", go, "流局").gameObject;
        result._type = Ui.Label("Type", go);
        // Melds is the parent of the total label, the meld rows and the detail labels.
        result._playCardsInfoUI = Ui.Obj("Melds", go);
        result._totalPointLabel = Ui.Label("TotalPoint", result._playCardsInfoUI);
        // The loop runs to the array's length, so changing 7 alone changes the row count; the rows
        // are named Meld0 to Meld6.
        result._playCardsAndPointUIs = new PlayCardsAndPointUI[7];
        for (int i = 0; i < result._playCardsAndPointUIs.Length; i++)
        {
            var meld = Ui.Add<PlayCardsAndPointUI>("Meld" + i, result._playCardsInfoUI);
            meld._cardsUI = TableScene.Cards("Cards", meld.gameObject, 0, 0, CardsUIOrientation.Down);
            meld._pointLabel = Ui.Label("Point", meld.gameObject);
            result._playCardsAndPointUIs[i] = meld;
        }
        // These six labels, Detail0 to Detail5, are created with empty text under Melds.
        result._scoreDetailLabels = new UILabel[6];
        for (int i = 0; i < result._scoreDetailLabels.Length; i++)
            result._scoreDetailLabels[i] = Ui.Label("Detail" + i, result._playCardsInfoUI);
        // Three player panels, Player0 to Player2, sit directly under the window, and each one's
        // Winner and Host sprite names match their object names.
        result._userInfoInResultUIs = new UserInfoInResultUI[3];
        for (int i = 0; i < result._userInfoInResultUIs.Length; i++)
        {
            var user = Ui.Add<UserInfoInResultUI>("Player" + i, go);
            user._uidLabel = Ui.Label("UID", user.gameObject);
            user._nameLabel = Ui.Label("Name", user.gameObject);
            user._portraitTexture = Ui.Add<UITexture>("Avatar", user.gameObject);
            user._scoreLabel = Ui.Label("Score", user.gameObject);
            user._totalScoreLabel = Ui.Label("TotalScore", user.gameObject);
            user._winGameObject = Ui.Sprite("Winner", user.gameObject, "Winner").gameObject;
            user._hostGameObject = Ui.Sprite("Host", user.gameObject, "Host").gameObject;
            result._userInfoInResultUIs[i] = user;
        }
        // Share is wired only to OnClickShare, while Continue goes through CloseButton, so it also
        // hides the window.
        Ui.Button("Share", go, result, "OnClickShare");
        CloseButton("Continue", go, result, "OnClickContinue");
        return go;
    }

    static GameObject FinishWindow()
    {
        var go = Ui.Window("FinishWindow");
        // This has the same three-player layout as ResultUI, but its panels and buttons differ.
        var finish = go.AddComponent<UIFinishWindowCdd>();
        finish._type = Ui.Label("Type", go);
        finish.Players = new UIPlayerFinalResultPanelCdd[3];
        for (int i = 0; i < finish.Players.Length; i++)
        {
            var player = Ui.Add<UIPlayerFinalResultPanelCdd>("Player" + i, go);
            // UIPlayerInfoSetter is added beside the panel with none of its fields set.
            player.gameObject.AddComponent<UIPlayerInfoSetter>();
            player.Avatar = Ui.Add<UITexture>("Avatar", player.gameObject);
            player.Name = Ui.Label("Name", player.gameObject);
            player.UID = Ui.Label("UID", player.gameObject);
            player.HighScore = Ui.Label("HighScore", player.gameObject);
            player.WinCount = Ui.Label("WinCount", player.gameObject);
            player.LoseCount = Ui.Label("LoseCount", player.gameObject);
            player.TotalScore = Ui.Label("TotalScore", player.gameObject);
            // The Money field is bound to the label named Prize.
            player.Money = Ui.Label("Prize", player.gameObject);
            player.RoomOwner = Ui.Sprite("Owner", player.gameObject, "Owner").gameObject;
            player.Award = Ui.Sprite("Award", player.gameObject, "Award").gameObject;
            finish.Players[i] = player;
        }
        Ui.Button("Share", go, finish, "OnClickShare");
        // Unlike in ResultUI, Continue is a plain Ui.Button here, so only OnClickContinue is wired
        // to it.
        Ui.Button("Continue", go, finish, "OnClickContinue");
        return go;
    }

    static GameObject UserInfoWindow()
    {
        var go = Ui.Window("UserInfoWindow");
        var info = go.AddComponent<UIUserInfoWindow>();
        info.Avatar = Ui.Add<UITexture>("Avatar", go);
        info.Name = Ui.Label("Name", go);
        info.UID = Ui.Label("UID", go);
        info.IPAdress = Ui.Label("IP", go);
        // The Kick button is stored on info.Button, and its text label is made as a child of the
        // button's own GameObject.
        info.Button = Ui.Button("Kick", go, info, "OnClickButton");
        Ui.Label("Label", info.Button.gameObject, "踢出房间");
        // Close only calls HideWindow on this window's UIWindow, with no script method before it.
        Ui.Button("Close", go, go.GetComponent<UIWindow>(), "HideWindow");
        return go;
    }

    /// <summary>
    /// The quick chat window: a template of the table scene (its cooling button is the scene's
    /// chat button), kept inactive under the window controller and cloned when opened.
    /// </summary>
    public static UIWindow ChatWindow(GameObject controller, UICoolingComponent button)
    {
        var go = Ui.Window("ChatWindow");
        // With worldPositionStays false, the window keeps its local transform under the
        // controller.
        go.transform.SetParent(controller.transform, false);
        var chat = go.AddComponent<UIChatWindow>();
        chat.Button = button;
        chat.Scroll = Ui.Add<UIScrollView>("Scroll", go);
        // The scroll view gets a UIPanel of its own on its object.
        chat.Scroll.gameObject.AddComponent<UIPanel>();
        chat.Container = Ui.Add<UIGrid>("Grid", chat.Scroll.gameObject);
        chat.Container.arrangement = UIGrid.Arrangement.Vertical;
        // The line template is created inactive, with a collider and a label child.
        chat.Template = Ui.Add<UIPlaySoundTrigger>("Line", go, false);
        chat.Template.gameObject.AddComponent<BoxCollider>();
        chat.Template.Text = Ui.Label("Label", chat.Template.gameObject);
        Ui.Button("Close", go, go.GetComponent<UIWindow>(), "HideWindow");
        // Unlike the other builders, this returns the UIWindow component rather than the
        // GameObject.
        return go.GetComponent<UIWindow>();
    }

    static GameObject LocationUI()
    {
        var go = Ui.Window("LocationUI");
        var location = go.AddComponent<LocationUI>();
        location._portrait1 = Ui.Add<UITexture>("Avatar1", go);
        location._portrait2 = Ui.Add<UITexture>("Avatar2", go);
        location._name1 = Ui.Label("Name1", go);
        location._name2 = Ui.Label("Name2", go);
        location._uid1 = Ui.Label("UID1", go);
        location._uid2 = Ui.Label("UID2", go);
        location._availableOfLocationIndicator1 = Ui.Sprite("Located1", go, "Location_On").gameObject;
        location._availableOfLocationIndicator2 = Ui.Sprite("Located2", go, "Location_On").gameObject;
        location._unavailableOfLocationIndicator1 = Ui.Sprite("Unlocated1", go, "Location_Off").gameObject;
        location._unavailableOfLocationIndicator2 = Ui.Sprite("Unlocated2", go, "Location_Off").gameObject;
        location._description = Ui.Label("Description", go, "两位玩家相距（米）").gameObject;
        location._distance = Ui.Label("Distance", go);
        location._unknown = Ui.Label("Unknown", go, "无法获取距离").gameObject;
        location._waitingIndicator = Ui.Label("Waiting", go, "正在获取位置...").gameObject;
        // Only the two portraits and the Waiting label stay active; every other widget starts
        // hidden. The Distance label's GameObject is taken here because that field holds the
        // UILabel.
        foreach (var hidden in new[] { location._name1.gameObject, location._name2.gameObject, location._uid1.gameObject,
            location._uid2.gameObject, location._availableOfLocationIndicator1, location._availableOfLocationIndicator2,
            location._unavailableOfLocationIndicator1, location._unavailableOfLocationIndicator2, location._description,
            location._distance.gameObject, location._unknown })
            hidden.SetActive(false);
        Ui.Button("Close", go, go.GetComponent<UIWindow>(), "HideWindow");
        return go;
    }
}
