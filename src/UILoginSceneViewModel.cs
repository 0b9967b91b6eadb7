/*
 * Drives the login screen: it connects to the game server, then either logs in automatically with
 * a saved token or reveals the login button. Start initialises the app and connects a frame later;
 * the OnConnected message triggers an init request, and a successful entry request hands its reply
 * to SetPlayerLoginInfo, which stores cards, birds, profile, environment, table id, token and bind
 * id in GameManager and PlayerPrefs. The login button stays enabled only while the agreement
 * toggle is on, and manual login waits for the connection first.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class UILoginSceneViewModel : UINetworkViewModelBase
{
    public UIToggle         IsAgree;
    public GameObject       Agreement;
    public UIButton         WeixinLoginButton;
    public UILabel          Verson;
    public UILabel          ConnectedState;
    public UISprite         Logo;

    private bool _isConnected;

    #region 属性

    /// <summary>
    /// Setting false hides the login button and shows the status label; setting true changes
    /// nothing here, as the button is revealed only after the init reply.
    /// </summary>
    public bool IsConnected
    {
        get { return _isConnected; }
        set
        {
            _isConnected = value;
            if (_isConnected)
            {
            }
            else
            {
                WeixinLoginButton.gameObject.SetActive(_isConnected);
                ConnectedState.gameObject.SetActive(!_isConnected);
            }
        }
    }

    #endregion

    public void Awake()
    {
        //先唤起Loom
        Loom loom = Loom.Current;
    }

    void Start()
    {
        App.Init();
        StartCoroutine(BeginConnect());
        LogoAnimation();
        Verson.text = GameManager.DeviceInfo.GameVersionText;


        if (PlatformManager.Current.IsWXAppInstalled())
        {
            WeixinLoginButton.normalSprite      = "Login_Bt1";
            WeixinLoginButton.disabledSprite    = "Login_Bt1-1";
        }
        else
        {
            WeixinLoginButton.normalSprite      = "Login_Bt2";
            WeixinLoginButton.disabledSprite    = "Login_Bt2-1";
        }

        // The button starts enabled only if the agreement is already ticked; SetLoginButton
        // applies the same rule later.
        WeixinLoginButton.isEnabled = IsAgree.value;
    }

    public System.Collections.IEnumerator BeginConnect()
    {
        // Connect is delayed by one frame after Start.
        yield return 1;

        GameManager.Network.Connect();
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnEnable()
    {
        // Reads the current connection state so a screen enabled while offline shows the status
        // label instead of the button.
        IsConnected = GameManager.Network.IsConnected;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        base.OnEnable();

        // Handlers are bound to this object and all dropped together in OnDisable.
        GameManager.RegisterGameMessage(this, "OnConnected", OnConnectedMessage);
        GameManager.RegisterGameMessage(this, "SetPlayerLoginInfo", OnSetPlayerLoginInfo);
        PlatformManager.Current.SetGameState(GameState.Launching);
    }

    void OnSetPlayerLoginInfo(GameMessage obj)
    {
        SetPlayerLoginInfo(obj.ContextData);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        GameManager.UnregisterGameMessage(this);
    }

    internal void OnConnectedMessage(GameMessage message)
    {
        IsConnected = true;

        GameManager.Network.Request("connector.gameHandler.init").
            OnResponse((request, data) =>
            {
                var action = JsonObjectUtility.GetJsonObject(data, "action");
                //获取播放动画
                if (action != null)
                {
                    var type = JsonObjectUtility.Get<string>(action, "type");
                    var actionData = new GameDictData();
                    actionData.FillDatas(action);
                    GameActionManager.Invoke(type, actionData);
                }

                // Continues when either IsOK check passes, the second one given 500.
                if (JsonObjectUtility.IsOK(data) || JsonObjectUtility.IsOK(data, 500))
                {
                    // With no saved token the player must press login; with one, an automatic
                    // login runs and, if it fails, the button is shown and the token deleted so
                    // the next start does not retry it.
                    if (string.IsNullOrEmpty(PlayerPrefs.GetString("token")))
                    {
                        WeixinLoginButton.gameObject.SetActive(_isConnected);
                        ConnectedState.gameObject.SetActive(!_isConnected);
                    }
                    else
                    {
                        ConnectedState.text = "正在登录游戏...";

                        GuestLogin(_ =>
                        {
                            WeixinLoginButton.gameObject.SetActive(_isConnected);
                            ConnectedState.gameObject.SetActive(!_isConnected);
                            PlayerPrefs.DeleteKey("token");
                        });
                    }
                }
            });
    }

    private void GuestLogin(System.Action<JsonObject> callback)
    {
        // Without a saved token, the device id prefixed with guest: is sent instead.
        var token = PlayerPrefs.GetString("token");
        GameManager.Network.Request("connector.gameHandler.entry").
            Add("token", string.IsNullOrEmpty(token) ? "guest:" + GameManager.DeviceInfo.DeviceId : token).
            Add("clientInfo", GameManager.DeviceInfo.ToJsonObject()).
            Add("deviceId", GameManager.DeviceInfo.DeviceId).
            OnResponse((request,data) =>
            {
                var action = JsonObjectUtility.GetJsonObject(data, "action");
                //获取播放动画
                if (action != null)
                {
                    var type = JsonObjectUtility.Get<string>(action, "type");
                    var actionData = new GameDictData();
                    actionData.FillDatas(action);
                    GameActionManager.Invoke(type, actionData);
                }

                // Success goes straight to SetPlayerLoginInfo and skips the callback; the callback
                // receives only failed replies.
                if (JsonObjectUtility.IsOK(data))
                {
                    SetPlayerLoginInfo(data);
                }
                else if (callback != null)
                {
                    callback(data);
                }
            });
    }

    private static void SetPlayerLoginInfo(object datas)
    {
        var jsObj = datas as JsonObject;
        var cardDef = JsonObjectUtility.GetArray(jsObj, "cardsDef");
        var cards = new List<RoomCardData>();
        // Missing cardsDef or pBirds arrays produce empty lists, so GameManager always receives a
        // list.
        if (cardDef != null)
        {
            foreach (JsonObject card in cardDef)
            {
                var data = new RoomCardData
                               {
                                   CardType = JsonObjectUtility.Get<string>(card, "type"),
                                   Cost = JsonObjectUtility.Get<int>(card, "cost"),
                                   Round = JsonObjectUtility.Get<int>(card, "round")
                               };
                cards.Add(data);
            }
        }
        GameManager.SetCardsDef(cards);

        var birds = JsonObjectUtility.GetArray(jsObj, "pBirds");
        var birdValues = new List<int>();
        if (birds != null)
        {
            // Each element must be a boxed int for this foreach cast.
            foreach (int value in birds)
            {
                birdValues.Add(value);
            }
        }
        GameManager.SetBirds(birdValues);

        var profile = JsonObjectUtility.GetPlayerInfoData(jsObj, "player");
        GameManager.UpdateMyProfile(profile);

        var env = JsonObjectUtility.GetJsonObject(jsObj, "env");
        GameManager.EnvironmentVariable.FillDatas(env);

        #region 存储tableId

        // The old table id is deleted first so a reply without tableId leaves none stored.
        PlayerPrefs.DeleteKey("myCreateTableId");
        var tableId = JsonObjectUtility.Get<string>(jsObj, "tableId");
        if (tableId != null)
        {
            PlayerPrefs.SetString("myCreateTableId", tableId);
            PlayerPrefs.Save();
        }

        #endregion

        GameManager.NewsVersion = JsonObjectUtility.Get<int>(jsObj, "newsVer");
        var token = JsonObjectUtility.Get<string>(jsObj, "token");
        // An empty or missing token deletes the saved one, so the next connect waits for a manual
        // login.
        if (!string.IsNullOrEmpty(token))
        {
            PlayerPrefs.SetString("token", token);
            PlayerPrefs.Save();
        }
        else
        {
            PlayerPrefs.DeleteKey("token");
        }

        #region 绑定关系

        GameManager.BindId = JsonObjectUtility.Get<int>(jsObj, "bindId");

        #endregion

        #region 即时通信

        var gotyeId = JsonObjectUtility.Get<string>(jsObj, "gotyeId");
        if (!string.IsNullOrEmpty(gotyeId))
        {
            // Uses MyProfile.UID, so this must stay after UpdateMyProfile above.
            var api = gotye.GotyeAPI.GetInstance();
            api.Init(gotyeId, "com.galtabex.mj");
            api.Login(GameManager.MyProfile.UID.ToString(), string.Empty);
        }

        #endregion
    }

    /// <summary>
    /// 等待连接并登录游戏服务器。
    /// </summary>
    public void OnClickLogin()
    {
        StartCoroutine(LoginWaitConnect());
    }

    private System.Collections.IEnumerator LoginWaitConnect()
    {
        // Polls once per frame until IsConnected becomes true, so this login is not sent before
        // the connection exists.
        while (!IsConnected)
        {
            yield return 1;
        }

        // With WeChat installed, WeChat sign-in is used; otherwise a guest login runs with the
        // saved token or the device id.
        if (PlatformManager.Current.IsWXAppInstalled())
        {
            PlatformManager.Current.WXSignIn();
        }
        else
        {
            GuestLogin(data =>
                           {
                               object code;
                               if (data.TryGetValue("code",out code))
                               {
                                   // The code value must be a boxed int; on 500 the player sees an
                                   // error box and the saved token is dropped.
                                   if ((int)code == 500)
                                   {
                                       UIMessageBox.ShowMessageBox("登录发生异常", "暂时无法登录，请稍后再试...",
                                                                   new[] { new MessageBoxButtonData("确定", 0) });
                                       PlayerPrefs.DeleteKey("token");
                                   }
                               }
                           });
        }
    }

    public void OnClickAgreement()
    {
        // Sends the stored agreement version, which is 0 when none is saved, and stores whatever
        // version comes back.
        GameManager.Network.Request("connector.gameHandler.getUserAgreement").Add("ver", PlayerPrefs.GetInt("AgreementVerson")).
            OnResponse((response, data) =>
                {
                    //获取用户协议
                    var ver = JsonObjectUtility.Get<int>(data, "ver");
                    PlayerPrefs.SetInt("AgreementVerson", ver);

                    var text = JsonObjectUtility.Get<string>(data, "text");
                    // Cached text is overwritten only when the reply carries non-empty text.
                    if (!string.IsNullOrEmpty(text))
                    {
                        PlayerPrefs.SetString("AgreementText", text);
                        PlayerPrefs.Save();
                    }

                    Agreement.SetActive(true);
                    // The scroll view is reset after the panel is activated so the agreement opens
                    // at its start.
                    Agreement.GetComponentInChildren<UIScrollView>().ResetPosition();
                });
    }

    public void OnClickHideAgreement()
    {
        Agreement.SetActive(false);
    }

    public void SetLoginButton()
    {
        WeixinLoginButton.isEnabled = IsAgree.value;
    }

    public void LogoAnimation()
    {
        Logo.transform.localScale = Vector3.zero;
        // Scales the logo from zero to full size over 0.3 s after a 0.5 s delay, overshooting
        // slightly with OutBack.
        Logo.transform.DOScale(Vector3.one, 0.3f).SetDelay(.5f).SetEase(Ease.OutBack);
    }
}
