/*
 * Drives the status bar above a game table: clock, battery and network icons, room id, round count
 * and a slide-out panel of table actions. Update refreshes the clock when the minute changes, and
 * polls the platform network type each time a five-second TimeLocker expires. Battery level
 * arrives as an "OnBatteryChanged" game message registered while enabled. The panel slides by
 * tweening the y of HidePanel's clip rect between 440 and -334, and _isTweening blocks panel
 * clicks until the tween completes. The leave and dissolve actions ask for confirmation in a
 * message box before contacting the server.
 */
using DG.Tweening;
using UnityEngine;

using DarkTonic.MasterAudio;

public class UITableTitleBoard : MonoBehaviour {

    public UISprite NetIcon;
    public UISprite BatteryIcon;
    public UILabel Time;

    public UILabel RoomId;
    public UILabel Step;

    public UIPanel HidePanel;

    public GameObject Mask;
    TimeLocker _lock = new TimeLocker(System.TimeSpan.FromSeconds(5));

    public UISprite BG;

    public GameObject BUGButton;

    public TweenAlpha Battery_TweenAlpha;
    public TweenAlpha Net_TweenAlpha;

    public UILabel DebugLabel;
    public UITextList TextList;

    // Use this for initialization
    void Start()
    {
        SetRoomInfo();
        OnNetChanged();
        Mask.SetActive(false);
        // The clip rect starts at y 440, the end point of the hide tween, so the panel begins
        // hidden.
        HidePanel.baseClipRegion = new Vector4(-51f, 440, 110f, 700);

    }

    void OnLogCallBack(string condition, string stackTrace, LogType type)
    {
    }

    // Update is called once per frame
    void Update()
    {
        var timeStr = System.DateTime.Now.ToString("HH:mm");
        // The label is assigned only when the minute text differs, not on every frame.
        if (timeStr != Time.text)
        {
            Time.text = timeStr;
        }

        if (_lock.IsExpired)
        {
            // The locker is reset before polling, so the next network check comes five seconds
            // later.
            _lock.Reset();
            OnNetChanged();
        }
    }

    bool _isShowing = false;
    bool _isTweening = false; 
    public bool IsShowing
    {
        get { return _isShowing; }
        set
        {
            _isShowing = value;
        }
    }

    public void OnClickPanelButton()
    {
        // _isTweening is set here and cleared by the tween's OnComplete, so clicks during the 0.5
        // s slide are ignored.
        if (_isTweening)return;
        _isTweening = true;
        if (IsShowing)
        {
            OnClickHidePanel();
        }
        else
        {
            OnClickShowPanel();
        }
    }


    public void OnClickShowPanel()
    {
        IsShowing = true;
        Mask.SetActive(true);
        // Tweens the clip rect's y from 440 to -334 over 0.5 s to reveal the panel; the mask is
        // shown with it.
        DOTween.To((y) => HidePanel.SetRect(-51f, y, 110f, 700), 440, -334, 0.5f).OnComplete(() => _isTweening = false);
    }

    public void OnClickHidePanel()
    {
        IsShowing = false;
        Mask.SetActive(false);
        DOTween.To((y) => HidePanel.SetRect(-51f, y, 110f, 700), -334, 440, 0.5f).OnComplete(() => _isTweening = false);
    }


    public void OnClickFeedback()
    {
        GameActionManager.Invoke(GameManager.GameTable.Current.Config.Feedback);
    }


    public void SetRoomInfo()
    {
        // With no current table, the room labels are left as they are.
        if (GameManager.GameTable.Current == null)
        {
            return;
        }

        RoomId.text = GameManager.GameTable.Current.Id;
        Step.text = "第" + GameManager.GameTable.Current.Step + "/" + GameManager.GameTable.Current.MaxStep + "局";
    }


    public void OnClickSetting()
    {
        UIWindowController.CreateWindow("SettingWindow", UIWindowState.Show, null);
    }

    public void OnClickReturn()
    {
        // The server request is sent only from the confirm button; the cancel button only closes
        // the box.
        UIMessageBox.ShowMessageBox("离开房间", "是否暂时离开房间？", new MessageBoxButtonData("确定", data =>
        {
            GameManager.Network.Request("connector.gameHandler.leaveTable");
        }), new MessageBoxButtonData("取消"));
    }

    public void OnClickDestroyRoom()
    {
        UIMessageBox.ShowMessageBox("解散房间", "是否解散房间？", new MessageBoxButtonData("确定", data =>
        {
            GameManager.Network.Notify("game.gameHandler.action").Add("action", "vote");
        }), new MessageBoxButtonData("取消"));
    }



    void OnEnable()
    {
        GameManager.RegisterGameMessage(this, "OnBatteryChanged", new System.Action<GameMessage>(OnBatteryChanged));
        // Subscribed here and removed in OnDisable, so the callback is attached only while the
        // component is enabled.
        Application.logMessageReceived += OnLogCallBack;
    }


    void OnDisable()
    {
        GameManager.UnregisterGameMessage(this);
        Application.logMessageReceived -= OnLogCallBack;
    }

    void OnBatteryChanged(GameMessage obj)
    {
        Battery_TweenAlpha.enabled = false;
        // Levels: above 0.7 gives the fourth sprite, above 0.4 the third, above 0.1 the second,
        // and anything else the first. For example, 0.5 selects the third. Each new level first
        // stops the blink tween.
        if (obj.Value > 0.7f)
        {
            BatteryIcon.spriteName = "电池4";
            BatteryIcon.alpha = 1;
        }
        else if (obj.Value > 0.4f)
        {
            BatteryIcon.spriteName = "电池3";
            BatteryIcon.alpha = 1;
        }
        else if (obj.Value > 0.1f)
        {
            BatteryIcon.spriteName = "电池2";
            BatteryIcon.alpha = 1;
        }
        else
        {
            // At the lowest level alpha is not set, because the enabled TweenAlpha drives it to
            // blink.
            BatteryIcon.spriteName = "电池1";
            Battery_TweenAlpha.enabled = true;
        }
    }

	void OnNetChanged()
	{
		// No network shows the 2g sprite with the blink tween on. Cellular also uses the 2g
		// sprite. Any type not listed leaves the icon unchanged.
		switch (PlatformManager.Current.GetNetWorkType()) {
			case NetWorkType.None:
				NetIcon.spriteName = "2g";
				Net_TweenAlpha.enabled = true;
				break;
			case NetWorkType._2G:
				NetIcon.spriteName = "2g";
				NetIcon.alpha = 1;
				Net_TweenAlpha.enabled = false;
				break;
			case NetWorkType.Cellular:
				NetIcon.spriteName = "2g";
				NetIcon.alpha = 1;
				Net_TweenAlpha.enabled = false;
				break;
			case NetWorkType._3G:
				NetIcon.spriteName = "3g";
				NetIcon.alpha = 1;
				Net_TweenAlpha.enabled = false;
				break;
			case NetWorkType._4G:
				NetIcon.spriteName = "4g";
				NetIcon.alpha = 1;
				Net_TweenAlpha.enabled = false;
				break;
			case NetWorkType.WiFi:
				NetIcon.spriteName = "wifi";
				NetIcon.alpha = 1;
				Net_TweenAlpha.enabled = false;
				break;
		}

	}


    public void OnClickDebug()
    {
        // The label is chosen from the visibility before the toggle, so it describes what the next
        // click will do.
        DebugLabel.text = TextList.gameObject.activeSelf ? "显示调试信息" : "隐藏调试信息";
        TextList.gameObject.SetActive(!TextList.gameObject.activeSelf);
    }


}
