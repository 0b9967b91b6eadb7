// What the Unity editor's table window prefabs hold (Resources/Window/<name>).
using UnityEngine;

static class TableWindows
{
    public static void Register()
    {
        EngineHost.RegisterResource("Window/UserInfoWindow", UserInfoWindow);
        EngineHost.RegisterResource("Window/ResultUI", ResultUI);
        EngineHost.RegisterResource("Window/FinishWindow", FinishWindow);
    }

    /// <summary>
    /// A button that runs the method and then hides its window, as two inspector events do.
    /// </summary>
    static void CloseButton(string name, GameObject window, MonoBehaviour target, string method)
    {
        var button = Ui.Button(name, window, target, method);
        Ui.On(button.onClick, window.GetComponent<UIWindow>(), "HideWindow");
    }

    static GameObject ResultUI()
    {
        var go = Ui.Window("ResultUI");
        var result = go.AddComponent<FieldResultUI>();
        result._win = Ui.Label("Win", go, "胜利").gameObject;
        result._lose = Ui.Label("Lose", go, "失败").gameObject;
        result._draw = Ui.Label("Draw", go, "流局").gameObject;
        result._type = Ui.Label("Type", go);
        result._playCardsInfoUI = Ui.Obj("Melds", go);
        result._totalPointLabel = Ui.Label("TotalPoint", result._playCardsInfoUI);
        result._playCardsAndPointUIs = new PlayCardsAndPointUI[7];
        for (int i = 0; i < result._playCardsAndPointUIs.Length; i++)
        {
            var meld = Ui.Add<PlayCardsAndPointUI>("Meld" + i, result._playCardsInfoUI);
            meld._cardsUI = TableScene.Cards("Cards", meld.gameObject, 0, 0, CardsUIOrientation.Down);
            meld._pointLabel = Ui.Label("Point", meld.gameObject);
            result._playCardsAndPointUIs[i] = meld;
        }
        result._scoreDetailLabels = new UILabel[6];
        for (int i = 0; i < result._scoreDetailLabels.Length; i++)
            result._scoreDetailLabels[i] = Ui.Label("Detail" + i, result._playCardsInfoUI);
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
        Ui.Button("Share", go, result, "OnClickShare");
        CloseButton("Continue", go, result, "OnClickContinue");
        return go;
    }

    static GameObject FinishWindow()
    {
        var go = Ui.Window("FinishWindow");
        var finish = go.AddComponent<UIFinishWindowCdd>();
        finish._type = Ui.Label("Type", go);
        finish.Players = new UIPlayerFinalResultPanelCdd[3];
        for (int i = 0; i < finish.Players.Length; i++)
        {
            var player = Ui.Add<UIPlayerFinalResultPanelCdd>("Player" + i, go);
            player.gameObject.AddComponent<UIPlayerInfoSetter>();
            player.Avatar = Ui.Add<UITexture>("Avatar", player.gameObject);
            player.Name = Ui.Label("Name", player.gameObject);
            player.UID = Ui.Label("UID", player.gameObject);
            player.HighScore = Ui.Label("HighScore", player.gameObject);
            player.WinCount = Ui.Label("WinCount", player.gameObject);
            player.LoseCount = Ui.Label("LoseCount", player.gameObject);
            player.TotalScore = Ui.Label("TotalScore", player.gameObject);
            player.Money = Ui.Label("Prize", player.gameObject);
            player.RoomOwner = Ui.Sprite("Owner", player.gameObject, "Owner").gameObject;
            player.Award = Ui.Sprite("Award", player.gameObject, "Award").gameObject;
            finish.Players[i] = player;
        }
        Ui.Button("Share", go, finish, "OnClickShare");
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
        info.Button = Ui.Button("Kick", go, info, "OnClickButton");
        Ui.Label("Label", info.Button.gameObject, "踢出房间");
        Ui.Button("Close", go, go.GetComponent<UIWindow>(), "HideWindow");
        return go;
    }
}
