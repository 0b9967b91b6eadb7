/*
 * Holds the client-side state of one game table: seat lists, turn data, timing and owner, shared
 * by the concrete table types. SetSeats and SetUsers rotate the server's seat order so the local
 * player sits at index 0. InitTableState then applies a GameTableStateData snapshot through
 * UpdateStateData. Turn order is the GameInfo array order, which NextPlayer and NextUser walk with
 * wrap-around. Setting PlayingState posts OnUpdateTableState, and setting CurrentUser restarts
 * that user's turn timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

abstract class GameTableBase
{
    private int _playingUid = 0;
    /// <summary>
    /// Stays -1 until the first UpdateStateData assigns a state.
    /// </summary>
    private int _playingState = -1;
    private GameInfoData _currentUser;

    public GameTableBase(string id, GameTableConfigData config)
    {
        Id = id;
        IsFinished = false;
        Config = config;

    }

    public GameTableBase(string id)
    {
        Id = id;
        IsFinished = false;
    }

    public bool IsFinished { get; set; }

    public string Id { get; private set; }
    public string Type { get; set; }
    public int Step { get; set; }
    public int MaxStep { get; set; }
    public int Left { get; set; }
    public int ZUID { get; set; }
    public Card ZCard { get; set; }
    public bool Waiting { get; set; }
    public GameTableConfigData Config { get; set; }

    public PlayerInfoData[] PlayerBaseData { get; set; }
    public GameInfoData[] GameInfo { get; set; }
    public GameInfoData Me { get; set; }

    /// <summary>
    /// The setter skips the store when the value is unchanged and posts no message.
    /// </summary>
    public int PlayingUid
    {
        get { return _playingUid; }
        set
        {
            if (_playingUid == value)
            {
                return;
            }
            _playingUid = value;
         }
    }

    public int PlayingTimeLeft { get; set; }

    public int TableRatio { get; set; }

    public int OwnerUid { get; set; }

    public int PlayingState
    {
        get { return _playingState; }
        // Every assignment posts OnUpdateTableState, even when the value is unchanged.
        private set
        {
            _playingState = value;
            GameMessage message = new GameMessage("OnUpdateTableState");
            GameManager.SendGameMessage(message);
        }
    }

    public int Round { get; private set; }

    /// <summary>
    /// Assigning a user copies PlayingTimeLeft into TimeLeft and Timer and stamps StartTime; null
    /// clears the current user without touching any timers. The time is read from
    /// GameManager.GameTable.Current, not from this instance.
    /// </summary>
    public GameInfoData CurrentUser
    {
        get { return _currentUser; }
        set
        {
            _currentUser = value;
            if(_currentUser != null){
				_currentUser.TimeLeft = GameManager.GameTable.Current.PlayingTimeLeft;
				_currentUser.Timer = GameManager.GameTable.Current.PlayingTimeLeft;
                _currentUser.StartTime = DateTime.Now;
            }
        }
    }

    /// <summary>
    /// Returns the seat after the current user, wrapping from the last seat to seat 0, or null if
    /// the current uid is not in GameInfo. With four seats and the current user at index 3 it
    /// returns GameInfo[0].
    /// </summary>
    public GameInfoData NextUser
    {
        get
        {
            for (int i = 0; i < GameInfo.Length; i++)
            {
                if (GameInfo[i].UID == _currentUser.UID)
                {
                    if (i == GameInfo.Length - 1)
                    {

                        return GameInfo[0];
                    }
                    return GameInfo[i + 1];
                }
            }
            return null;
        }
    }
    public void UpdateCurrentUserStartTime()
    {
        if (_currentUser == null)
        {
            return;
        }

        _currentUser.StartTime = DateTime.Now;
    }

    public TimeSpan ServerDateOffset { get; private set; }
    public DateTime UpdateTime { get; private set; }

    /// <summary>
    /// Applies a server snapshot. PlayingUid and PlayingTimeLeft are set before CurrentUser so the
    /// new user's timer uses the fresh time. PlayingState is set last, so the OnUpdateTableState
    /// message sees the rest already updated.
    /// </summary>
    public void UpdateStateData(GameTableStateData data)
    {
        PlayingUid = data.PlayingUid;

        PlayingTimeLeft = data.PlayingTimeLeft;
        UpdateTime = data.UpdateTime;
        Round = data.Round;

        // A zero ZUID keeps the previous value; OwnerUid is likewise replaced only when the
        // snapshot carries one.
        if (data.ZUID != 0)
        {
            ZUID = data.ZUID;
        }

        ZCard = data.ZCard;
        Left = data.Left;
        Waiting = data.Waiting;
        // Offset from the local clock to server time, positive when the server is ahead.
        ServerDateOffset = data.ServerTime - DateTime.Now;

        // CurrentUser becomes null when no seat has the playing uid.
        CurrentUser = GameInfo.FirstOrDefault(p => p.UID == PlayingUid);
        if (data.OwnerUid != null)
        {
            OwnerUid = data.OwnerUid.Value;
        }
        PlayingState = data.PlayingState;
    }

    /// <summary>
    /// SetUsers must run first, because UpdateStateData looks up CurrentUser in GameInfo.
    /// </summary>
    public void InitTableState(GameInfoData[] users, GameTableStateData data)
    {
        SetUsers(users);
        UpdateStateData(data);
    }

    /// <summary>
    /// 设置玩家列表
    /// </summary>
    public void SetUsers(GameInfoData[] users)
    {
        // Rotates the list so the local player comes first: with users [A, B, Me, C], Me is at
        // index 2 and GameInfo becomes [Me, C, A, B]. A table where the local player has no seat
        // keeps the server order.
        if (users.Any(p => p.UID == GameManager.MyProfile.UID))
        {
            for (int i = 0; i < users.Length; i++)
            {
                GameInfoData user = users[i];
                if (user.UID == GameManager.MyProfile.UID)
                {
                    Me = user;
                    List<GameInfoData> newUsers = new List<GameInfoData>();
                    for (int j = 0; j < users.Length; j++)
                    {
                        newUsers.Add(users[(i + j) % users.Length]);
                    }
                    GameInfo = newUsers.ToArray();
                }
            }
        }
        else
        {
            GameInfo = users;
        }
    }

    public int SeatOffset { get; set; }

    /// <summary>
    /// Rotates the base data the same way as SetUsers and records the local index in SeatOffset.
    /// Each rotated slot j is matched to GameInfo[j]: a different nonzero uid takes over the slot
    /// and is marked online, and the score at the same rotated index is always copied.
    /// </summary>
    internal void SetSeats(PlayerInfoData[] baseData, int[] scores)
    {
        if (baseData.Any(p => p.UID == GameManager.MyProfile.UID))
        {
            for (int i = 0; i < baseData.Length; i++)
            {
                if (baseData[i].UID == GameManager.MyProfile.UID)
                {
                    List<PlayerInfoData> list = new List<PlayerInfoData>();
                    SeatOffset = i;
                    for (int j = 0; j < baseData.Length; j++)
                    {
                        PlayerInfoData data = baseData[(i + j) % baseData.Length];
                        list.Add(data);

                        if (GameInfo != null && GameInfo[j] != null)
                        {
                            if (GameInfo[j].UID != data.UID && data.UID != 0)
                            {
                                GameInfo[j].IsOffline = false;
                                GameInfo[j].UID = data.UID;
                            }

                            GameInfo[j].Score = scores[(i + j) % baseData.Length];
                        }
                    }
                    PlayerBaseData = list.ToArray();
                }
            }
        }
        else
        {
            PlayerBaseData = baseData;
        }

    }

    /// <summary>
    /// Same rotation without scores; here GameInfo[j].UID is overwritten every time, including with
    /// uid 0.
    /// </summary>
    internal void SetSeats(PlayerInfoData[] baseData)
    {
        if (baseData.Any(p => p.UID == GameManager.MyProfile.UID))
        {
            for (int i = 0; i < baseData.Length; i++)
            {
                if (baseData[i].UID == GameManager.MyProfile.UID)
                {
                    List<PlayerInfoData> list = new List<PlayerInfoData>();
                    SeatOffset = i;
                    for (int j = 0; j < baseData.Length; j++)
                    {
                        PlayerInfoData data = baseData[(i + j) % baseData.Length];
                        list.Add(data);

                        if (GameInfo != null && GameInfo[j] != null)
                        {
                            GameInfo[j].UID = data.UID;
                        }
                    }
                    PlayerBaseData = list.ToArray();
                }
            }
        }
        else
        {
            PlayerBaseData = baseData;
        }

    }


    /// <summary>
    /// Finds the current user by reference equality; if CurrentUser is not in GameInfo, nothing
    /// changes.
    /// </summary>
    public void NextPlayer()
    {
        for (int i = 0; i < GameInfo.Length; i++)
        {
            if (CurrentUser == GameInfo[i])
            {

                if (i < GameInfo.Length - 1)
                {
                    CurrentUser = GameInfo[i + 1];
                }
                else
                {
                    CurrentUser = GameInfo[0];
                }
                return;
            }
        }
    }
    /// <summary>
    /// This lookup and GetPlayerInfo both return null for a uid with no seat.
    /// </summary>
    public GameInfoData GetGameInfo(int uid)
    {
        return GameInfo.FirstOrDefault(p => p.UID == uid);
    }

    public PlayerInfoData GetPlayerInfo(int uid)
    {
        return PlayerBaseData.FirstOrDefault(p => p.UID == uid);
    }

    /// <summary>
    /// Maps the Type code to a display name; any other code, including null, gives the unknown-mode
    /// label.
    /// </summary>
    public string GetTypeName()
    {
        switch (Type)
        {
            case "cp":
                return "吃瞟";
            case "jwf":
                return "见五翻";
            default:
                return "未知玩法";
        }
    }

    public virtual void GameTableAction(JsonObject data) { }

    //离开牌桌
    public void LeaveTable()
    {
    }
    //抽奖
    public void GetGift()
    {
    }

    public void GetPokerRemember()
    {
    }

    public void GetEmoji()
    {
    }

}
