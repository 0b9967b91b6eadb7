/*
 * Runs the hall scene's main view: it fills player details from the shared profile and reacts to
 * server-pushed PlayerPrefs values. The notice text, payment entry, help image and news badge each
 * depend on stored PlayerPrefs keys. Buttons open named windows through UIWindowController or
 * start server requests. On enable it registers for profile, PlayerPrefs and player-refresh
 * messages, and on disable it unregisters and destroys the avatar material.
 */
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

public class UIHallSceneViewModel : UINetworkViewModelBase
{

	public UITexture Image;
	public UILabel Name;
	public UILabel Card;
	public UILabel UID;
	public UILabel Notice;
	public GameObject AddMoneyButton;
	public UISprite PaySign;
	public GameObject New;
	public UILabel Ver;
	public UISprite CreateRoomButton;
	public GameObject ButtonList;


	string NoticeContent
	{
		get
		{
			return PlayerPrefs.GetString("Notice");
		}
	}

	// Use this for initialization
	void Start()
	{
		SetCreateRoomButtonView();
		Ver.text = GameConstants.GameVersionText;
		OnSetPlayerInfo();

		Notice.text = NoticeContent;
		string value = PlayerPrefs.GetString("ActivatePayment");
		// A payment action starting with "pay" gets one sprite; any other value, empty included,
		// gets the other.
		if (value.StartsWith("pay"))
		{
			PaySign.spriteName = "Hall_01";
		}
		else
		{
			PaySign.spriteName = "Hall_+2";
		}
		PaySign.MakePixelPerfect();

		if (PlayerPrefs.HasKey("scEqsHelp"))
		{
			var helpImageUrl = PlayerPrefs.GetString("scEqsHelp");
			// The help image is fetched only when not cached and when a URL is present, and an
			// empty download is not saved.
			if (string.IsNullOrEmpty(CacheFileManager.GetText(helpImageUrl)) && !string.IsNullOrEmpty(helpImageUrl))
			{
				CacheFileManager.LoadFile(helpImageUrl, (www) =>
					{
						if (www.bytes.Length > 0)
						{
							CacheFileManager.SaveFile(helpImageUrl, www);
						}
					});
			}
		}

		int lastVer = PlayerPrefs.GetInt("NewsVerson", 0);
		// The news badge shows while the stored version is below GameManager.NewsVersion;
		// OnClickNews stores the current version, so it stays hidden until the version rises.
		New.SetActive(lastVer < GameManager.NewsVersion);
	}

	private void SetCreateRoomButtonView()
	{
		string tableId = PlayerPrefs.GetString("myCreateTableId");

		// A stored table id switches the button to its resume look.
		CreateRoomButton.spriteName = string.IsNullOrEmpty(tableId) ? "Hall_Bt2" : "Hall_Bt2-1";
	}

	protected override void Update()
	{
		base.Update();
	}

	private void OnSetPlayerInfo()
	{
		if (GameManager.MyProfile != null)
		{
			Name.text = GameManager.MyProfile.NickName;
			UID.text = "UID:" + GameManager.MyProfile.UID;
			CacheFileManager.SetImage(GameManager.MyProfile.AvatarUrl, Image);
			this.Card.text = GameManager.MyProfile.Money.ToString();
		}
		string value = PlayerPrefs.GetString("ActivatePayment");
		// The top-up button shows whenever any payment action is configured.
		AddMoneyButton.SetActive(!string.IsNullOrEmpty(value));
	}

	public void OnClickCreateRoom()
	{
		if (string.IsNullOrEmpty(PlayerPrefs.GetString("myCreateTableId")))
		{
			UIWindowController.CreateWindow("CreateRoomWindow", UIWindowState.Show, null);
		}
		else
		{
			string tableId = PlayerPrefs.GetString("myCreateTableId");
			// With a stored table the button asks the server to resume it; success is left to
			// other handlers, while failure forgets the id and restores the create look.
			GameManager.Network.Request("connector.gameHandler.resumeTable")
				.Add("tableId", tableId)
				.OnResponse(delegate(NetworkRequest response, JsonObject data)
				{
					if (data.IsOK())
					{
					}
					else
					{
						PlayerPrefs.DeleteKey("myCreateTableId");
						SetCreateRoomButtonView();
					}
				});
		}
	}

	public void OnClickJoinRoom()
	{
		UIWindowController.CreateWindow("JoinRoomWindow", UIWindowState.Show, null);
	}

	public void OnClickCheckHistory()
	{
		UIWindowController.CreateWindow("CheckHistoryWindow", UIWindowState.Show, null);
	}

	public void OnClickQuit()
	{
		UIMessageBox.ShowMessageBox("退出游戏",
			"是否退出游戏？",
			true,
			string.Empty,
			new MessageBoxButtonData("退出登录", (data) =>
			{
				PlayerPrefs.DeleteKey("token");
				UISceneController.LoadScene("LoginScene");
			}),
			new MessageBoxButtonData("退出游戏", (data) =>
			{
				GameManager.Network.Disconnect();
				Application.Quit();
			}));
	}

	public void OnClickSetting()
	{
		UIWindowController.CreateWindow("SettingWindow", UIWindowState.Show, null);
	}

	public void OnClickBuyCard()
	{
		// The stored payment string is passed as the action name, so its meaning lies with
		// GameActionManager.
		GameActionManager.Invoke(PlayerPrefs.GetString("ActivatePayment"));
	}

	public void QuitGame()
	{
		PlayerPrefs.DeleteKey("token");
		UISceneController.LoadScene("LoginScene");
	}

	protected override void OnDisable()
	{
		GameManager.UnregisterGameMessage(this);
		base.OnDisable();
		// Detaching before Destroy keeps the texture from holding a destroyed material.
		Material material = this.Image.material;
		this.Image.material = null;
		UnityEngine.Object.Destroy(material);
	}

	protected override void OnEnable()
	{
		GameManager.RegisterGameMessage(this, "OnRefreshMyProfile", this.OnRefreshMyProfile);
		GameManager.RegisterGameMessage(this, "OnPlayerPrefs", this.OnPlayerPrefs);
		GameManager.RegisterGameMessage(this, "OnRefreshPlayer", this.OnRefreshPlayer);
		base.OnEnable();

		PlatformManager.Current.SetGameState(1);
	}

	private void OnRefreshPlayer(GameMessage obj)
	{
		StartCoroutine(BeginSetPlayerInfo(GameManager.MyProfile.UID));
	}

	private IEnumerator BeginSetPlayerInfo(int uid)
	{
		var time = DateTime.Now;

		// Dropping the cached entry first ensures the poll below sees only data fetched after this
		// request.
		GameManager.Players.RemovePlayerInfo(uid);
		GameManager.Players.GetPlayerInfoFromServer(uid);

		// Polls for about ten seconds and gives up silently if no info arrives.
		while (DateTime.Now - time < TimeSpan.FromSeconds(10))
		{
			// Yielding a plain value waits one frame, so the check runs every frame, not every 10
			// of anything.
			yield return 10;
			var player = GameManager.Players.GetPlayerInfoLocal(uid);

			if (player != null)
			{
				// The label takes Money from MyProfile, not from the fetched player entry, which
				// only signals that the fetch finished.
				this.Card.text = GameManager.MyProfile.Money.ToString();
				break;
			}
		}
	}

	private void OnPlayerPrefs(GameMessage obj)
	{
		// Each pushed key refreshes only the part of the view that depends on it, and other keys
		// are ignored.
		if (obj.TargetKey == "ActivatePayment")
		{
			string value = PlayerPrefs.GetString("ActivatePayment");
			AddMoneyButton.SetActive(!string.IsNullOrEmpty(value));
		}
		if (obj.TargetKey == "Notice")
		{
			Notice.text = NoticeContent;
		}
	}

	private void OnRefreshMyProfile(GameMessage obj)
	{
		OnSetPlayerInfo();
	}

	public void OnClickHelp()
	{
		UIWindowController.CreateWindow("HelpWindow", UIWindowState.Show, null);
	}

	public void OnClickNews()
	{
		PlayerPrefs.SetInt("NewsVerson", GameManager.NewsVersion);
		PlayerPrefs.Save();
		New.SetActive(false);
		UIWindowController.CreateWindow("GameNewsWindow", UIWindowState.Show, null);
	}

	public void OnClickList()
	{
		ButtonList.gameObject.SetActive(!ButtonList.gameObject.activeSelf);
	}
}
