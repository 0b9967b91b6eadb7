/*
 * Bridges the Gotye voice-chat SDK into the game: one instance lives across scenes, receives the
 * SDK's callbacks and turns the relevant ones into GameManager messages. Audio messages, both
 * received ones after their media is downloaded and the player's own after the server accepts
 * them, enter a queue. FixedUpdate pumps the SDK's main loop and starts the next queued clip only
 * when nothing is playing. The play-start and play-stop callbacks report playback to the game, and
 * the room callbacks keep the static CurrentRoom that UIGotyeOperation reads. The end of a
 * recording sets a Record cooldown through StartCooling, with a value depending on the outcome.
 */
using System;
using System.Collections.Generic;
using gotye;
using UnityEngine;

public class UIGotyeLitsener : MonoBehaviour, ChatListener, GotyeListener, LoginListener, PlayListener, RoomListener
{
	/// <summary>
	/// Set only when entering a room succeeds and cleared only when leaving one succeeds, so failed
	/// calls keep the previous room.
	/// </summary>
	static GotyeRoom _currentRoom;
	GotyeAPI _api = GotyeAPI.GetInstance();
	Queue<GotyeMessage> _mediaMessages = new Queue<GotyeMessage>();
	/// <summary>
	/// Works as a busy flag: playback starts only while it is null, and only onPlayStop resets it,
	/// so a stop callback that never arrives stalls the queue.
	/// </summary>
	DateTime? _mediaPlayingEndTime;

	public static GotyeRoom CurrentRoom
	{
		get { return _currentRoom; }
	}

	public static UIGotyeLitsener Current { get; private set; }

	void Awake()
	{
		// The first instance becomes the singleton and survives scene loads; any later copy
		// destroys its whole GameObject.
		if (Current == null)
		{
			Current = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			DestroyImmediate(gameObject);
		}
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void FixedUpdate()
	{
		// The SDK delivers its callbacks from this pump, so none of the handlers below run unless
		// it is called.
		GotyeAPI.GetInstance().MainLoop();
		if (_mediaMessages.Count > 0)
		{
			GotyeMessage message;
			if (_mediaPlayingEndTime == null)
			{
				message = _mediaMessages.Dequeue();
				// The end time is the clip duration plus 500 ms, though the shown code compares it
				// only against null.
				_mediaPlayingEndTime = DateTime.Now.AddMilliseconds(message.Media.Duration + 500);
				_api.PlayMessage(message);
			}
		}
	}

	/// <summary>
	/// Disabling logs out as well as detaching, so re-enabling only re-adds the listener and a
	/// fresh login is needed.
	/// </summary>
	public void OnDisable()
	{
		_api.Logout();
		_api.RemoveListener(this);
	}

	public void OnEnable()
	{
		this._api.AddListener(this);
	}

	public void onLogin(GotyeStatusCode code, GotyeUser user)
	{
		Debug.Log("onLogin:" + code);
	}

	public void onLogout(GotyeStatusCode code)
	{
		Debug.Log("onLogout:" + code);
	}

	public void onReconnecting(GotyeStatusCode code, GotyeUser currentUser)
	{
		Debug.Log("onReconnecting:" + code);
	}

	public void onSendMessage(GotyeStatusCode code, GotyeMessage message)
	{
		Debug.Log("onSendMessage:" + code);
	}

	public void onReceiveMessage(GotyeMessage message)
	{
		Debug.Log("onReceiveMessage:" + message.Type);
		
		// Audio is not queued directly; it is downloaded first and queued from
		// onDownloadMediaInMessage.
		if (message.Type == GotyeMessageType.Audio)
		{
			this._api.DownloadMediaInMessage(message);
		}
		
	}

	public void onDownloadMediaInMessage(GotyeStatusCode code, GotyeMessage message)
	{
		Debug.Log("onDownloadMediaInMessage" + code);
		// Only a successful download is queued; a failed one is dropped without retry.
		if (code == GotyeStatusCode.CodeOK)
		{
			_mediaMessages.Enqueue(message);
		}
	}

	public void onReport(GotyeStatusCode code, GotyeMessage message)
	{
	}

	public void onStartTalk(GotyeStatusCode code, GotyeChatTarget target, bool isRealTime)
	{
		Debug.Log("onStartTalk:" + code);
	}

	public void onStopTalk(GotyeStatusCode code, bool realtime, GotyeMessage message)
	{
		Debug.Log("onStopTalk:" + code);
		// A recording judged too short is neither sent nor played and sets a cooldown value of 1.
		if (code == GotyeStatusCode.CodeVoiceTooShort)
		{
			UIGameToastController.AddToast(new GameToastData("录音时间过短！"));

			var msg = new GameMessage("StartCooling")
			{
				TargetKey = "Record",
				IntValue = 1
			};
			GameManager.SendGameMessage(msg);
			return;
		}
		// OnTalkStop makes UIGotyeOperation reset its recording UI whenever the SDK ends a
		// recording.
		var talkStopMessage = new GameMessage("OnTalkStop");
		GameManager.SendGameMessage(talkStopMessage);
		if (message != null && message.Media != null)
		{
			// The server must approve the clip before it is sent through the SDK; on approval the
			// cooldown value is 5 and the clip is also queued so the sender hears it.
			GameManager.Network.Request("game.gameHandler.sendMessage")
				.Add("type", message.Type)
				.Add("duration", message.Media.Duration)
				.OnResponse((response, data) =>
				{
					if (data.IsOK())
					{
						_api.SendMessage(message);
						var msg = new GameMessage("StartCooling")
						{
							TargetKey = "Record",
							IntValue = 5
						};
						GameManager.SendGameMessage(msg);
						_mediaMessages.Enqueue(message);
					}
				});
		}
		else
		{
			// A missing message or media is reported as a microphone permission problem, with a
			// cooldown value of 2.
			UIGameToastController.AddToast(new GameToastData("发生异常，请检查麦克风访问权限！"));

			var msg = new GameMessage("StartCooling")
			{
				TargetKey = "Record",
				IntValue = 2
			};
			GameManager.SendGameMessage(msg);
		}
	}

	public void onDecodeMessage(GotyeStatusCode code, GotyeMessage message)
	{
	}

	public void onGetMessageList(GotyeStatusCode code, List<GotyeMessage> list)
	{
	}

	public void onSetGroupMsgConfig(GotyeStatusCode code, GotyeGroup group, GotyeGroupMsgConfig msgConfig)
	{
	}

	public void onGetGroupMsgConfig(GotyeStatusCode code, GotyeGroup group, GotyeGroupMsgConfig msgConfig)
	{
	}

	public void onGetOfflineMessageList(GotyeStatusCode code, List<GotyeMessage> msgList)
	{
	}

	public void onGetHistoryMessageList(GotyeStatusCode code, List<GotyeMessage> msgList)
	{
	}

	public void onStartAPNS(GotyeStatusCode code)
	{
	}

	public void onStopAPNS(GotyeStatusCode code)
	{
	}

	public void onUpdateUnreadMessageCount(GotyeStatusCode code)
	{
	}

	public void onGetLastMessage(GotyeChatTarget target, GotyeMessage message)
	{
	}

	public void onGetSessionList(List<GotyeChatTarget> list)
	{
	}

	public void onGetUnreadMessageCount(GotyeChatTarget target, int count)
	{
	}

	public void onGetTotalUnreadMessageCount(int count)
	{
	}

	public void onGetTotalUnreadMessageCountOfTypes(List<GotyeChatTargetType> types, int count)
	{
	}

	public void onPlayStart(GotyeStatusCode code, GotyeMessage message)
	{
		Debug.Log("onPlayStart:" + code + "  Sender.ID:" + message.Sender.ID);
		// The sender's Name must be a decimal integer, since int.Parse throws otherwise; the
		// duration travels as text in TargetKey.
		var playStartMessage = new GameMessage("OnPlayStart")
		{
			IntValue = int.Parse(message.Sender.Name),
			TargetKey = message.Media.Duration.ToString()
		};
		GameManager.SendGameMessage(playStartMessage);
		
	}

	public void onPlaying(GotyeStatusCode code, int position)
	{
		DebugOutput.LogError("onPlaying:" + code + " position:" + position);
	}

	public void onPlayStop()
	{
		_mediaPlayingEndTime = null;
		Debug.Log("onPlayStop...");
		var message = new GameMessage("OnPlayStop");
		GameManager.SendGameMessage(message);
	}

	public void onPlayStartReal(GotyeStatusCode code, GotyeRoom room, GotyeUser who)
	{
	}

	public void onEnterRoom(GotyeStatusCode code, GotyeRoom room)
	{
		Debug.Log("onEnterRoom:" + code);
		if (code == GotyeStatusCode.CodeOK)
		{
			_currentRoom = room;
			var message = new GameMessage("OnJoinRoom")
			{
				ContextData = room
			};
			GameManager.SendGameMessage(message);
		}
	}

	public void onLeaveRoom(GotyeStatusCode code, GotyeRoom room)
	{
		Debug.Log("onLeaveRoom:" + code);
		if (code == GotyeStatusCode.CodeOK)
		{
			_currentRoom = null;
			var message = new GameMessage("OnExitRoom")
			{
				ContextData = room
			};
			GameManager.SendGameMessage(message);
		}
	}

	public void onGetRoomList(GotyeStatusCode code, int pageIndex, List<GotyeRoom> curPageRoomList, List<GotyeRoom> allRoomList)
	{
		foreach (var room in allRoomList)
		{
			DebugOutput.LogError(room.ID);
		}
	}

	public void onGetRoomMemberList(GotyeStatusCode code, GotyeRoom room, int pageIndex, List<GotyeUser> currentPageMembers, List<GotyeUser> totalMembers)
	{
	}

	public void onGetLocalRoomList(List<GotyeRoom> curPageRoomList)
	{
	}

	public void onGetRoomDetail(GotyeStatusCode code, GotyeRoom room)
	{
	}

	public void onGetRoomStatus(GotyeRoom room, bool In)
	{
	}

	public void onGetRoomRealtimeStatus(GotyeRoom room, bool support)
	{
	}
}
