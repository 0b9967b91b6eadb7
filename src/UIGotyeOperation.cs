/*
 * Drives the table's push-to-talk button for Gotye voice chat. Update enters the chat room whose
 * id GameManager posts, and the button is shown or hidden from UIGotyeLitsener's CurrentRoom and
 * its OnJoinRoom and OnExitRoom messages. TalkingStart checks microphone access and starts a
 * recording with the current player's voice mode, ducking the music playlists. TalkingStop undoes
 * that, and it also runs when the listener reports OnTalkStop. Disabling stops any recording and
 * leaves the room.
 */
using DarkTonic.MasterAudio;
using gotye;
using UnityEngine;

public class UIGotyeOperation : MonoBehaviour
{
	public GameObject TalkButton;

	public GameObject RecordingSign;

	GotyeAPI api = GotyeAPI.GetInstance();

	GameTableBase _table;

	/// <summary>
	/// Re-reads the current table whenever it changes, so the cache never points to a previous
	/// table.
	/// </summary>
	internal GameTableBase Table
	{
		get
		{
			if (_table == null || _table != GameManager.GameTable.Current)
			{
				_table = GameManager.GameTable.Current;
			}
			return _table;
		}
	}

	private void Start()
	{
		TalkButton.SetActive(UIGotyeLitsener.CurrentRoom != null);
	}

	// Update is called once per frame
	void Update()
	{
		if (GameManager.ChatRoomId.HasValue)
		{
			var room = new GotyeRoom(GameManager.ChatRoomId.Value);
			// The id is cleared before entering, so each posted id leads to only one EnterRoom
			// call.
			GameManager.ChatRoomId = null;
			Debug.Log("EnterRoom:" + api.EnterRoom(room));
		}
	}

	public void TalkingStart()
	{
		if (!PlatformManager.Current.CanUseMIC())
		{
			UIGameToastController.AddToast(new GameToastData("麦克风未被授权，请在系统设置中开启相关权限！"));

			var msg = new GameMessage("StartCooling")
			{
				TargetKey = "Record",
				IntValue = 1
			};
			GameManager.SendGameMessage(msg);
			return;
		}

		int wineMode = Table.Me.WineMode;
		DebugOutput.LogError("WineMode:" + (GotyeWhineMode)wineMode);
		// The voice mode is the current player's WineMode cast to the SDK's mode enum.
		GotyeStatusCode code = api.StartTalk(UIGotyeLitsener.CurrentRoom, (GotyeWhineMode) wineMode, false, 10000);

		DebugOutput.LogError("StartTalk:" + code);
		// CodeWaitingCallback counts as started, so the sign shows before the SDK confirms.
		if ((code == GotyeStatusCode.CodeOK) || (code == GotyeStatusCode.CodeWaitingCallback))
		{
			RecordingSign.SetActive(true);
			// The playlists fade to silence over 0.2 so the music is kept out of the recording;
			// TalkingStop fades them back to 1.
			MasterAudio.FadeAllPlaylistsToVolume(0, 0.2f);

		}
		else if (code == GotyeStatusCode.CodeRecorderBusy)
		{
			UIGameToastController.AddToast(new GameToastData("麦克风正在使用中，请稍后再试！"));


		}
		else if (code == GotyeStatusCode.CodeRequestMicFailed)
		{
			UIGameToastController.AddToast(new GameToastData("麦克风未被授权，请在系统设置中开启相关权限！"));
		}
	}

	public void TalkingStop()
	{
		RecordingSign.SetActive(false);

		MasterAudio.FadeAllPlaylistsToVolume(1, 0.2f);

		DebugOutput.LogError("StopTalk:" + GotyeAPI.GetInstance().StopTalk());
	}

	/// <summary>
	/// Leaving the table UI stops a recording in progress and leaves the chat room; the button then
	/// hides via OnExitRoom.
	/// </summary>
	void OnDisable()
	{
		GameManager.UnregisterGameMessage(this);
		if (RecordingSign.activeSelf)
		{
			TalkingStop();
		}
		if (UIGotyeLitsener.CurrentRoom != null)
		{
			var code = GotyeAPI.GetInstance().LeaveRoom(UIGotyeLitsener.CurrentRoom);
			Debug.Log("LeaveRoom:" + code);
		}
	}

	private void OnEnable()
	{
		// The room may have been left while disabled, when its exit message was not received.
		TalkButton.SetActive(UIGotyeLitsener.CurrentRoom != null);
		GameManager.RegisterGameMessage(this, "OnJoinRoom", OnJoinRoom);
		GameManager.RegisterGameMessage(this, "OnExitRoom", OnExitRoom);
		GameManager.RegisterGameMessage(this, "OnTalkStop", OnTalkStop);
	}

	private void OnJoinRoom(GameMessage obj)
	{
		TalkButton.SetActive(true);
	}

	private void OnExitRoom(GameMessage obj)
	{
		TalkButton.SetActive(false);
	}

	private void OnTalkStop(GameMessage obj)
	{
		TalkingStop();
	}
}
