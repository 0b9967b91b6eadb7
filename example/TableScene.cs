// What the Unity editor's table scene and card prefabs hold. The scene's name is the one the
// server's goto gives (its data file's tableScene).
using UnityEngine;

static class TableScene
{
    public const string Name = "TableScene";

    /// <summary>
    /// Cards and Build load "Prefabs/CardsUI" and "Prefabs/CardUI" through Resources.Load, so both
    /// prefabs must be registered before the scene is built; this one call does all three.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene(Name, Build);
        EngineHost.RegisterResource("Prefabs/CardUI", CardUIPrefab);
        EngineHost.RegisterResource("Prefabs/CardsUI", CardsUIPrefab);
    }

    static GameObject CardUIPrefab()
    {
        var go = Ui.Obj("CardUI");
        var card = go.AddComponent<CardUI>();
        // Only the normal view stays active; the big and small views are built the same way and
        // then hidden.
        card._normalView = CardView("Normal", go, CardUI.WidthOfNormal, CardUI.HeightOfNormal, "Indication");
        // The big view is 124 by 130 and has two indication sprites, up and down, where the others
        // have one.
        card._bigView = CardView("Big", go, 124, 130, "IndicationUp", "IndicationDown");
        card._smallView = CardView("Small", go, CardUI.WidthOfSmall, CardUI.HeightOfSmall, "Indication");
        card._bigView.SetActive(false);
        card._smallView.SetActive(false);
        return go;
    }

    static GameObject CardView(string name, GameObject parent, float width, float height, params string[] indications)
    {
        var view = Ui.Obj(name, parent);
        // The collider takes the view's width and height with depth 1, so each view's hit area
        // matches its own size.
        view.AddComponent<BoxCollider>().size = new Vector3(width, height, 1);
        foreach (var indication in indications)
            Ui.Sprite(indication, view);
        // Each view gets three overlays, sprites War_Cover, War_Highlighting and
        // War_HighlightingOfWin, all hidden at build time.
        foreach (var overlay in new[] { "Cover", "Highlighting", "HighlightingOfWin" })
            Ui.Sprite(overlay, view, "War_" + overlay).gameObject.SetActive(false);
        return view;
    }

    static GameObject CardsUIPrefab()
    {
        var go = Ui.Obj("CardsUI");
        var cards = go.AddComponent<CardsUI>();
        cards._pointUI = Ui.Obj("Point", go, false);
        cards._point = Ui.Label("Label", cards._pointUI);
        return go;
    }

    public static CardsUI Cards(string name, GameObject parent, float x, float y, CardsUIOrientation orientation)
    {
        // Instantiate names its copy with a "(Clone)" suffix; the rename gives command paths a
        // stable name such as PlayedMine1.
        var cards = Object.Instantiate(Resources.Load<GameObject>("Prefabs/CardsUI")).GetComponent<CardsUI>();
        cards.name = name;
        // Setting parent keeps the world position, so localPosition is set afterwards to place the
        // cards relative to the parent.
        cards.transform.parent = parent.transform;
        cards.transform.localPosition = new Vector3(x, y);
        cards._orientation = orientation;
        return cards;
    }

    static CardsUI[] MeldSlots(string name, GameObject parent, float x, float y)
    {
        var slots = new CardsUI[7];
        // Seven slots 45 apart along x. For MeldMine starting at -150 they run -150, -105 and so
        // on up to 120 for slot 6, named MeldMine0 to MeldMine6.
        for (int i = 0; i < slots.Length; i++)
            slots[i] = Cards(name + i, parent, x + 45 * i, y, CardsUIOrientation.Up);
        return slots;
    }

    static Transform Anchor(string name, GameObject parent, float x, float y)
    {
        var t = Ui.Obj(name, parent).transform;
        // An empty object that serves only as a position.
        t.localPosition = new Vector3(x, y);
        return t;
    }

    static UIGameTableUser Seat(int index, GameObject parent, GameTableViewModel table, float x, float y)
    {
        var go = Ui.Obj("Seat" + index, parent);
        go.transform.localPosition = new Vector3(x, y);
        var seat = go.AddComponent<UIGameTableUser>();
        go.AddComponent<UIPlayerInfoSetter>();
        seat.InfoBG = Ui.Obj("Info", go);
        seat.Name = Ui.Label("Name", seat.InfoBG);
        seat.UID = Ui.Label("UID", seat.InfoBG);
        seat.AvatarTexture = Ui.Add<UITexture>("Avatar", go);
        seat.AvatarTexture.gameObject.AddComponent<BoxCollider>();
        // The avatar gets a collider and a UIButton whose onClick calls ShowInformation on this
        // seat, so clicking a seat's Avatar reaches the seat component.
        Ui.On(seat.AvatarTexture.gameObject.AddComponent<UIButton>().onClick, seat, "ShowInformation");
        seat.ScoreLabel = Ui.Label("Score", go, "0");
        seat.Ready = Ui.Sprite("Ready", go, "Ready");
        seat.OfflineSign = Ui.Sprite("Offline", go, "Offline").gameObject;
        seat.TimeLabel = Ui.Label("Time", go);
        seat.Bubble = Ui.Obj("Bubble", go);
        seat.BubbleText = Ui.Label("Text", seat.Bubble);
        seat.OwnerSign = Ui.Sprite("Owner", go, "Owner");
        seat.CardsCount = Ui.Label("CardsCount", go);
        seat.HuSign = Ui.Sprite("Hu", go);
        seat.GroupSign = new[] { Ui.Sprite("Group1", go), Ui.Sprite("Group2", go) };
        seat._banker = Ui.Sprite("Banker", go, "Banker").gameObject;
        seat._highlighting = Ui.Sprite("Turn", go, "Turn").gameObject;
        SpeakerSign(go);
        return seat;
    }

    static UITableTitleBoard TitleBoard(GameObject parent)
    {
        var title = Ui.Add<UITableTitleBoard>("Title", parent);
        var go = title.gameObject;
        title.NetIcon = Ui.Sprite("Net", go);
        title.BatteryIcon = Ui.Sprite("Battery", go);
        // Each status icon gets its own TweenAlpha, kept on the title board.
        title.Battery_TweenAlpha = title.BatteryIcon.gameObject.AddComponent<TweenAlpha>();
        title.Net_TweenAlpha = title.NetIcon.gameObject.AddComponent<TweenAlpha>();
        title.Time = Ui.Label("Time", go);
        title.RoomId = Ui.Label("RoomId", go);
        title.Step = Ui.Label("Step", go);
        title.BG = Ui.Sprite("BG", go);
        // Menu is a UIPanel holding Setting, Return, Dissolve and Feedback; MenuButton sits
        // outside it on the title board.
        title.HidePanel = Ui.Add<UIPanel>("Menu", go);
        title.Mask = Ui.Obj("Mask", go);
        Ui.Button("MenuButton", go, title, "OnClickPanelButton");
        var menu = title.HidePanel.gameObject;
        Ui.Button("Setting", menu, title, "OnClickSetting");
        Ui.Button("Return", menu, title, "OnClickReturn");
        Ui.Button("Dissolve", menu, title, "OnClickDestroyRoom");
        title.BUGButton = Ui.Button("Feedback", menu, title, "OnClickFeedback").gameObject;
        return title;
    }

    static UIButton ActionButton(string name, GameObject parent, GameTableViewModel table, string method)
    {
        var button = Ui.Button(name, parent, table, method);
        // The sprite name equals the object name, so the five action buttons use sprites Chow,
        // Pong, Kong, Win and Pass.
        button.normalSprite = name;
        return button;
    }

    static void Build()
    {
        var root = Ui.SceneRoot();
        var table = Ui.Add<GameTableViewModel>("Table", root);
        var go = table.gameObject;
        table._version = Ui.Label("Version", go);
        table._type = Ui.Label("Type", go);
        table._title = TitleBoard(go);
        table._waitingInitUI = Ui.Label("Waiting", go, "正在进入房间...").gameObject;
        // Seats sit at (-500, -200), (500, 100) and (-500, 100); the discard, steal and effect
        // anchor arrays below list Mine, 1 and 2 in the same index order.
        table._users = new[] { Seat(0, go, table, -500, -200), Seat(1, go, table, 500, 100), Seat(2, go, table, -500, 100) };
        table._invitationButton = Ui.Button("Invite", go, table, "OnClickInvitation").gameObject;
        Ui.Label("Label", table._invitationButton, "邀请好友");
        table._readyButton = Ui.Button("Ready", go, table, "OnClickReady").gameObject;
        Ui.Label("Label", table._readyButton, "准备");
        table._actionButtons = Ui.Obj("Actions", go, false);
        table._chowButton = ActionButton("Chow", table._actionButtons, table, "OnChowButtonClicked");
        // Handler names are strings and must match the table script as spelled, such as
        // OnPungButtonClicked for Pong.
        table._pongButton = ActionButton("Pong", table._actionButtons, table, "OnPungButtonClicked");
        table._kongButton = ActionButton("Kong", table._actionButtons, table, "OnKongButtonClicked");
        table._winButton = ActionButton("Win", table._actionButtons, table, "OnWinButtonClicked");
        table._passButton = ActionButton("Pass", table._actionButtons, table, "OnPassButtonClicked");

        // The current card is a copy of the CardUI prefab, renamed so its path ends in
        // CurrentCard.
        table._currentCardUI = Object.Instantiate(Resources.Load<GameObject>("Prefabs/CardUI")).GetComponent<CardUI>();
        table._currentCardUI.name = "CurrentCard";
        table._currentCardUI.transform.parent = go.transform;
        table._currentCardUI.transform.localPosition = new Vector3(0, 150);

        table._handsUI = Ui.Add<HandsUI>("Hand", go);
        table._handsUI.transform.localPosition = new Vector3(0, -280);
        table._handsUI._inputEnable = true;
        table._handsUI._playCardEvent = new HandsUIPlayCardEvent();
        // The hand's play event is wired by delegate to table.OnPlayCard, not by method name.
        table._handsUI._playCardEvent.AddListener(table.OnPlayCard);

        // PlayedMine1 sits at (-200, -60), the same point as the StealMine anchor; Played1 and
        // Played2 share points with Steal1 and Steal2 in the same way.
        table._cardsUIOfPlayedOfMine1 = Cards("PlayedMine1", go, -200, -60, CardsUIOrientation.Right);
        table._cardsUIOfPlayedOfMine2 = Cards("PlayedMine2", go, -200, -105, CardsUIOrientation.Right);
        table._cardsUIOfPlayedOf1 = Cards("Played1", go, 300, 200, CardsUIOrientation.Left);
        table._cardsUIOfPlayedOf2 = Cards("Played2", go, -300, 200, CardsUIOrientation.Right);
        table._cardsUIsOfPlayCardsOfMine = MeldSlots("MeldMine", go, -150, -160);
        table._cardsUIsOfPlayCardsOf1 = MeldSlots("Meld1", go, 250, 30);
        table._cardsUIsOfPlayCardsOf2 = MeldSlots("Meld2", go, -550, 30);
        table._declaredPointsOfMine = Ui.Label("PointsMine", go);
        table._declaredPointsOf1 = Ui.Label("Points1", go);
        table._declaredPointsOf2 = Ui.Label("Points2", go);
        table._discardCardAnchors = new[] { Anchor("DiscardMine", go, 0, -20), Anchor("Discard1", go, 300, 150), Anchor("Discard2", go, -300, 150) };
        table._stealCardAnchors = new[] { Anchor("StealMine", go, -200, -60), Anchor("Steal1", go, 300, 200), Anchor("Steal2", go, -300, 200) };
        table._effectAnchors = new[] { Anchor("EffectMine", go, 0, -100), Anchor("Effect1", go, 350, 100), Anchor("Effect2", go, -350, 100) };
        table._remainCounter = Ui.Obj("Remain", go);
        table._remainCountLabel = Ui.Label("Label", table._remainCounter);
        table._countdownTimer = Ui.Obj("Countdown", go);
        table._countDownTimerLabel = Ui.Label("Label", table._countdownTimer);
        table._tip = Ui.Label("Tip", go, "请拖动一张牌出牌").gameObject;

        table._chowUI = Ui.Add<ChowUI>("ChowChoice", go);
        table._chowUI.transform.localPosition = new Vector3(0, 100);
        table._chowUI._chowView = Ui.Obj("Chow", table._chowUI.gameObject);
        table._chowUI._followView1 = Ui.Obj("Follow1", table._chowUI.gameObject);
        table._chowUI._followView1.transform.localPosition = new Vector3(150, 0);
        table._chowUI._followView2 = Ui.Obj("Follow2", table._chowUI.gameObject);
        table._chowUI._followView2.transform.localPosition = new Vector3(300, 0);
        table._chowUI._chowEvent = new ChowUIChowEvent();
        table._chowUI._chowEvent.AddListener(table.OnChow);
        Ui.Button("Cancel", table._chowUI.gameObject, table._chowUI, "OnCancelButtonClicked");
        // The chow choice is hidden only after its views, event and Cancel button are in place.
        table._chowUI.gameObject.SetActive(false);

        var effects = Ui.Add<UIGameEffectController>("Effects", go);
        effects.EffectRoot = effects.transform;
        effects.TemplatesRoot = Ui.Obj("Templates", effects.gameObject).transform;
        // Six effect templates under Templates, each keyed by its name and showing the sprite
        // "Effect_" plus that key, e.g. Effect_Self-drawnWin.
        foreach (var key in new[] { "Chow", "Pong", "Kong", "Win", "Self-drawnWin", "Loser" })
        {
            var effect = Ui.Add<UIGameEffect_Text>(key, effects.TemplatesRoot.gameObject);
            effect.Key = key;
            effect.Text = Ui.Sprite("Text", effect.gameObject, "Effect_" + key);
        }
        Ui.Add<UIScreenShotController>("ScreenShot", root).showCamera = root.GetComponentInChildren<Camera>();
        // Social runs last and climbs to go's parent, the scene root, to find the window
        // controller.
        Social(table, go);
    }

    /// <summary>
    /// The chat, location and voice buttons, the recording sign, the chat window template and the
    /// quick chat sounds.
    /// </summary>
    static void Social(GameTableViewModel table, GameObject go)
    {
        var chat = Cooling("Chat", go, "Chat");
        Ui.On(chat.onClick, table, "OnClickChat");
        // The lookup covers everything under the root, so a UIWindowController must exist there
        // for the next line to reach WindowTemplates.
        var windows = go.transform.parent.GetComponentInChildren<UIWindowController>();
        // The chat window template is built under the window controller's object and given the
        // chat button.
        windows.WindowTemplates.Add(TableWindows.ChatWindow(windows.gameObject, chat));

        Ui.Label("Label", Ui.Button("Location", go, table, "OnLocationButtonClicked").gameObject, "定位");
        Ui.Label("Label", Ui.Button("VoiceBusy", go, table, "VoiceBusy").gameObject, "语音");
        var voice = Ui.Add<UIGotyeOperation>("Voice", go);
        var talk = Cooling("Talk", voice.gameObject, "Record");
        // Recording follows press and release, not click; the host's "hold" command sends that
        // pair as OnPress true and then false.
        Ui.On(talk.onPress, voice, "TalkingStart");
        Ui.On(talk.onRelease, voice, "TalkingStop");
        voice.TalkButton = talk.gameObject;
        voice.RecordingSign = Ui.Obj("Recording", go, false);
        Ui.Label("Label", voice.RecordingSign, "正在录音...");
        // RecordingSign gets a UIRecordSign whose Progress is its own Progress sprite.
        voice.RecordingSign.AddComponent<UIRecordSign>().Progress = Ui.Sprite("Progress", voice.RecordingSign, "Progress");
    }

    /// <summary>
    /// A button with a cooldown, keyed for StartCooling messages.
    /// </summary>
    static UICoolingComponent Cooling(string name, GameObject parent, string key)
    {
        // Activation is the last step, after colider, ButtonView, Key, CD and Text are set, so the
        // component's enable-time code sees them filled in.
        var go = Ui.Obj(name, parent, false);
        var cooling = go.AddComponent<UICoolingComponent>();
        cooling.colider = go.AddComponent<BoxCollider>();
        // The view sprite takes the button's own name, so Chat and Talk show sprites Chat and
        // Talk.
        cooling.ButtonView = Ui.Sprite("View", go, name);
        cooling.Key = key;
        cooling.CD = 3;
        cooling.Text = "操作太频繁，请稍后再试！";
        go.SetActive(true);
        return cooling;
    }

    /// <summary>
    /// The sign a seat shows while its player's voice clip plays.
    /// </summary>
    static void SpeakerSign(GameObject seat)
    {
        // The UISpeakerSign goes on the seat object itself; its Container is a child, Speaker,
        // holding the Icon sprite and a Duration label.
        var sign = seat.AddComponent<UISpeakerSign>();
        sign.Container = Ui.Obj("Speaker", seat, false);
        sign.Icon = Ui.Sprite("Icon", sign.Container, "Speaker");
        sign.Duration = Ui.Label("Duration", sign.Container);
    }
}
