/*
 * Static hub of the client. Its static constructor creates the shared controllers (table, network,
 * players, custom rooms, sounds, environment variables, chat and table network data), loads
 * settings, and sets a SiChuanRule and a play context. It also runs an in-process message bus:
 * code registers callbacks per string key along with an owner object, and SendGameMessage calls
 * every callback for a message's key. Messages flagged ForceReceiver that find no receiver wait in
 * a queue until UpdateWaitingMessages delivers them. It also keeps the signed-in player's profile
 * and a bounded log queue, and builds checkState requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal static class GameManager
{
    static DeviceInfoData _deviceInfo;

    static List<GameMessage> _waitingMessages;
    /// <summary>
    /// For each key, a list of (owner, callback) pairs; the owner lets UnregisterGameMessage remove
    /// all of one object's callbacks at once.
    /// </summary>
    static Dictionary<string, List<KeyValuePair<object, Action<GameMessage>>>> _gameMessageReceivers;

    static GameManager()
    {
        _waitingMessages = new List<GameMessage>();
        _gameMessageReceivers = new Dictionary<string, List<KeyValuePair<object, Action<GameMessage>>>>();
        
        Rnd = new System.Random();
        GameTable = new GameTableController();
        Network = new GameNetworkController();
        Players = new GamePlayerInfoController();
        GameCustomRooms = new GameCustomRoomController();
        SFX = new GameSFXController();
        EnvironmentVariable = new GameDictData();
        GameChat = new GameChatController();
        TableNetworkDatas = new TableNetworkDataController();
        Logs = new Queue<string>();

        // Runs after the controllers above exist and before Rule and PlayContext are assigned.
        GameSettingManager.UpdateSettings();

        Rule = new SiChuanRule();
        PlayContext = new PlayContext();
    }

    public static System.Random Rnd { get; private set; }

    public static Rule Rule { get; set; }
    public static PlayContext PlayContext { get; set; }

    public static Queue<string> Logs { get; private set; }

    public static void AddLogs(string logText)
    {
        // Holds at most 500 lines; the 501st enqueue drops the oldest.
        Logs.Enqueue(logText);
        while (Logs.Count > 500)
        {
            Logs.Dequeue();
        }
    }

    public static PlayerInfoData MyProfile { get; private set; }
    

    /// <summary>
    /// MyProfile is set before OnRefreshMyProfile is sent, so receivers read the new profile. The
    /// platform uid is registered only for a non-null profile with a nonzero UID, while the player
    /// cache is updated in every case, null included.
    /// </summary>
    public static void UpdateMyProfile(PlayerInfoData profile)
    {
        MyProfile = profile;
        
        var message = new GameMessage("OnRefreshMyProfile");
        SendGameMessage(message);

        if (profile != null && profile.UID != 0)
        {
            PlatformManager.Current.RegisterUid(profile.UID.ToString());
        }
        
        Players.UpdatePlayerInfo(profile);
    }

    public static List<RoomCardData> CardsDef { get; private set; }

    public static void SetCardsDef(List<RoomCardData> def)
    {
        CardsDef = def;
    }

    public static ResultDataBase GameResult { get; set; }

    public static int? ChatRoomId { get; set; }
    public static GameTableController GameTable { get; private set; }
    public static GameNetworkController Network { get; private set; }
    public static GamePlayerInfoController Players { get; private set; }
    public static GameCustomRoomController GameCustomRooms { get; private set; }
    public static GameSFXController SFX { get; set; }
    public static GameDlcController Dlc { get; private set; }
    public static GameDictData EnvironmentVariable { get; private set; }
    public static GameChatController GameChat { get; private set; }
    public static TableNetworkDataController TableNetworkDatas { get; private set; }

    public static void ClearGameCustomRooms()
    {
        GameCustomRooms = new GameCustomRoomController();
    }

    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public static DeviceInfoData DeviceInfo
    {
        get
        {
            if (_deviceInfo == null)
            {
                _deviceInfo = new DeviceInfoData();
            }
            return _deviceInfo;
        }
    }

    public static bool IsSignIn { get; internal set; }
    
    internal static bool SendGameMessage(string key)
    {
        return SendGameMessage(new GameMessage(key));
    }
    
    /// <summary>
    /// Returns true when at least one receiver handled the message; a ForceReceiver message with
    /// none is parked until UpdateWaitingMessages delivers it.
    /// </summary>
    internal static bool SendGameMessage(GameMessage message)
    {
        if (message != null)
        {
            bool hasReceiver = false;
            if (_gameMessageReceivers.ContainsKey(message.Key))
            {
                var receivers = _gameMessageReceivers[message.Key];
                // Callbacks run over a copy of the list, so a callback may register or unregister
                // the same key.
                foreach (var pair in receivers.ToArray())
                {
                    hasReceiver = true;
                    pair.Value(message);
                }
            }

            // Messages with no receiver are dropped unless flagged ForceReceiver. The Contains
            // check stops the same instance from being queued twice when UpdateWaitingMessages
            // resends it.
            if (!hasReceiver && message.ForceReceiver)
            {
                if (!_waitingMessages.Contains(message))
                {
                    _waitingMessages.Add(message);
                }
            }
            
            return hasReceiver;
        }
        
        return false;
    }

    internal static void UpdateWaitingMessages()
    {
        // Each queued message is resent. When a receiver handles it, it is removed and the index
        // steps back so the next message is not skipped. A message that is still unhandled stays
        // queued, since SendGameMessage finds it already present.
        for (int i = 0; i < _waitingMessages.Count; i++)
        {
            var message = _waitingMessages[i];
            if (SendGameMessage(message))
            {
                _waitingMessages.RemoveAt(i);
                i--;
            }
        }
    }
    
    /// <summary>
    /// The same owner may register several callbacks under one key; duplicates are kept, and each
    /// one is called.
    /// </summary>
    internal static void RegisterGameMessage(object receiver, string key, Action<GameMessage> callback)
    {
        if (!_gameMessageReceivers.ContainsKey(key))
        {
            _gameMessageReceivers.Add(key, new List<KeyValuePair<object, Action<GameMessage>>>());
        }

        var receivers = _gameMessageReceivers[key];
        receivers.Add(new KeyValuePair<object, Action<GameMessage>>(receiver, callback));
    }

    internal static void UnregisterGameMessage(object receiver)
    {
        // Matching entries are removed but their keys remain, so a key can be left with an empty
        // list. Owners are matched by reference.
        var receiversLists = _gameMessageReceivers.Values.ToArray();
        foreach (var receivers in receiversLists)
        {
            for (int i = 0; i < receivers.Count; i++)
            {
                if (receivers[i].Key == receiver)
                {
                    receivers.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    internal static void UnregisterGameMessage(object receiver, string key)
    {
        if (_gameMessageReceivers.ContainsKey(key))
        {
            var receivers = _gameMessageReceivers[key];
            for (int i = 0; i < receivers.Count; i++)
            {
                if (receivers[i].Key == receiver)
                {
                    receivers.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    public static void RequestCheckState()
    {
        if (GameTable.Current != null)
        {
            DebugOutput.LogError("RequestCheckState CurrentRound:" + TableNetworkDatas.CurrentRound);
            // Sends the local step, round, playing state and both push counters; nothing is sent
            // when no table is current.
            GameManager.Network.Request("game.gameHandler.action")
                .Add("action", "checkState")
                .Add("step", GameTable.Current.Step)
                .Add("round", GameTable.Current.Round)
                .Add("playingState", GameTable.Current.PlayingState)
                .Add("pushCount", TableNetworkDatas.CurrentRound)
                .Add("pushCountNext", TableNetworkDatas.CurrentRoundNext);
        }
    }

    public static void RequestInit()
    {
        if (GameTable.Current != null)
        {
            // Uses the same checkState action but sends only init set to false.
            GameManager.Network.Request("game.gameHandler.action")
                .Add("action", "checkState")
                .Add("init", false);
        }
    }

    public static List<int> Birds { get; private set; }
    public static int BindId { get; internal set; }
    public static int NewsVersion { get; internal set; }

    internal static void SetBirds(List<int> pBirds)
    {
        Birds = pBirds;
    }
}

/// <summary>
/// A message carried by the bus. Key selects the receivers, the other properties are optional
/// payload slots whose meaning depends on the key, and CreateTime records the local time of
/// creation.
/// </summary>
internal class GameMessage
{
    public GameMessage(string key)
    {
        Key = key;
        CreateTime = DateTime.Now;
    }

    public string Key { get; private set; }

    public string Message { get; set; }

    public float Value { get; set; }

    public int IntValue { get; set; }

    public bool BoolValue { get; set; }

    public string TargetKey { get; set; }

    public object ContextData { get; set; }
    public object ContextData2 { get; set; }

    public bool ForceReceiver { get; set; }

    public DateTime CreateTime { get; private set; }
}

internal class GameScreenShotMessage : GameMessage
{
    /// <summary>
    /// Sent under the key OnScreenShot, with the file name in TargetKey.
    /// </summary>
    public GameScreenShotMessage(string fileName) : base("OnScreenShot")
    {
        TargetKey = fileName;
    }
}
