using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The queue of pushed table data. One item is handled at a time, in pushCount order: the next is
/// taken only after its handler clears CurrentNetworkData. The bodies' field names are the
/// camelCase of the client's data properties; cards travel as their codes (0 for none), a meld as
/// {cards, keyCard} and a declaration as {type, cards, keyCard, follows}.
/// </summary>
public class TableNetworkDataController
{
    List<GameTableNetworkData> _waiting = new List<GameTableNetworkData>();

    public TableNetworkDataController()
    {
        Reset();
    }

    public GameTableNetworkData CurrentNetworkData { get; set; }

    /// <summary>
    /// The pushCount of the data taken last; -1 until the first is taken.
    /// </summary>
    public int CurrentRound { get; private set; }

    /// <summary>
    /// The pushCount of the next waiting data; -1 when none waits.
    /// </summary>
    public int CurrentRoundNext { get; private set; }

    public void AddNetworkData(GameTableNetworkData data)
    {
        _waiting.Add(data);
        _waiting = _waiting.OrderBy(x => x.PushCount).ToList();
        CurrentRoundNext = _waiting.First().PushCount;
    }

    /// <summary>
    /// Called every frame by the table view.
    /// </summary>
    public void ToLoadNetworkData()
    {
        if (CurrentNetworkData != null || _waiting.Count == 0)
        {
            return;
        }
        CurrentNetworkData = _waiting[0];
        _waiting.RemoveAt(0);
        CurrentRound = CurrentNetworkData.PushCount;
        CurrentRoundNext = _waiting.Count > 0 ? _waiting[0].PushCount : -1;
        Load(CurrentNetworkData);
    }

    /// <summary>
    /// The table view clears CurrentNetworkData when it has shown an init, a dealt or played card
    /// or a meld; a state update or offered declarations alone are done here.
    /// </summary>
    void Load(GameTableNetworkData networkData)
    {
        var data = networkData.Data;
        switch (networkData.DataType)
        {
            case "GameTable.OnInitTableState":
                GameManager.GameTable.CreateNew(data.Get<string>("id"), data.Get<string>("type"), data.Get<int>("step"), data.Get<int>("maxStep"),
                    data.GetArray("players").Cast<JsonObject>().Select(JsonObjectUtility.ToPlayerInfoData).ToArray(),
                    data.GetArray("users").Cast<JsonObject>().Select(x => ToGameInfo(x, new GameInfoData())).ToArray(),
                    ToConfig(data.GetJsonObject("config")), ToState(data.GetJsonObject("state")));
                GameManager.SendGameMessage("OnInitTableState");
                break;
            case "GameTable.OnUpdateTableState":
                GameManager.GameTable.Current.UpdateStateData(ToState(data));
                CurrentNetworkData = null;
                break;
            case "GameTable.OnUpdatePokers":
                var declarations = ToDeclarations(data.GetArray("declarations"));
                var users = data.GetArray("users");
                if (users == null)
                {
                    GameManager.SendGameMessage(new GameMessage("OnWaitingAction") { ContextData = declarations, IntValue = data.Get<int>("round") });
                    CurrentNetworkData = null;
                    break;
                }
                var infos = users.Cast<JsonObject>().Select(x => ToGameInfo(x, GameManager.GameTable.Current.GetGameInfo(x.Get<int>("uid")) ?? new GameInfoData())).ToList();
                // A draw belongs to one seat at a time: the seats the push leaves out hold none.
                foreach (var seat in GameManager.GameTable.Current.GameInfo.Except(infos))
                {
                    seat.NextPoker = null;
                }
                GameManager.SendGameMessage(new GameMessage("OnUpdatePokers") { ContextData = infos, ContextData2 = declarations, IntValue = data.Get<int>("round") });
                break;
            case "GameTable.OnAction":
                GameManager.GameTable.Current.GameTableAction(data);
                break;
        }
    }

    static List<Card> ToCards(JsonArray codes)
    {
        return codes == null ? new List<Card>() : codes.Select(x => new Card((int)x)).ToList();
    }

    static Card ToCard(int code)
    {
        return code == 0 ? null : new Card(code);
    }

    /// <summary>
    /// The key card is the meld's own card of that code, so the rule can put it first.
    /// </summary>
    static PlayCards ToPlayCards(JsonObject meld)
    {
        var cards = ToCards(meld.GetArray("cards"));
        return GameManager.Rule.ParseCards(cards, cards.FirstOrDefault(x => x.Code == meld.Get<int>("keyCard")));
    }

    static List<Declaration> ToDeclarations(JsonArray declarations)
    {
        if (declarations == null)
        {
            return null;
        }
        return declarations.Cast<JsonObject>().Select(x => new Declaration
        {
            Type = x.Get<int>("type"),
            PlayCards = ToPlayCards(x),
            Follows = ToDeclarations(x.GetArray("follows")) ?? new List<Declaration>(),
        }).ToList();
    }

    static GameInfoData ToGameInfo(JsonObject user, GameInfoData info)
    {
        info.UID = user.Get<int>("uid");
        info.Score = user.Get<int>("score");
        info.HandPokers = ToCards(user.GetArray("handPokers"));
        info.LastPokers = ToCards(user.GetArray("lastPokers"));
        info.SentPokers = ToCards(user.GetArray("sentPokers"));
        info.NextPoker = ToCard(user.Get<int>("nextPoker"));
        var melds = user.GetArray("fixedPokers");
        info.FixedPokers = melds == null ? new List<PlayCards>() : melds.Cast<JsonObject>().Select(ToPlayCards).ToList();
        info.HasReady = user.Get<bool>("hasReady");
        info.IsOffline = user.Get<bool>("isOffline");
        info.PokersLeft = user.Get<int>("pokersLeft");
        info.FinishedIndex = user.Get<int>("finishedIndex");
        info.Group = user.Get<int>("group");
        info.WineMode = user.Get<int>("wineMode");
        return info;
    }

    static GameTableConfigData ToConfig(JsonObject config)
    {
        return new GameTableConfigData
        {
            Title = config.Get<string>("title"),
            BaseRatio = config.Get<int>("baseRatio"),
            BaseTimer = config.Get<float>("baseTimer"),
            TableInfo = config.Get<string>("tableInfo"),
            Feedback = config.Get<string>("feedback"),
            Dice = config.Get<int>("dice"),
        };
    }

    /// <summary>
    /// Times are milliseconds since the Unix epoch; an absent ownerUid keeps the owner.
    /// </summary>
    static GameTableStateData ToState(JsonObject state)
    {
        object owner;
        return new GameTableStateData
        {
            PlayingUid = state.Get<int>("playingUid"),
            PlayingTimeLeft = state.Get<int>("playingTimeLeft"),
            UpdateTime = DateTimeOffset.FromUnixTimeMilliseconds(state.Get<long>("updateTime")).LocalDateTime,
            PlayingState = state.Get<int>("playingState"),
            Round = state.Get<int>("round"),
            ServerTime = DateTimeOffset.FromUnixTimeMilliseconds(state.Get<long>("serverTime")).LocalDateTime,
            OwnerUid = state.TryGetValue("ownerUid", out owner) ? state.Get<int>("ownerUid") : (int?)null,
            ZUID = state.Get<int>("zuid"),
            ZCard = ToCard(state.Get<int>("zCard")),
            Left = state.Get<int>("left"),
            Waiting = state.Get<bool>("waiting"),
        };
    }

    public void Reset()
    {
        _waiting.Clear();
        CurrentNetworkData = null;
        CurrentRound = -1;
        CurrentRoundNext = -1;
    }
}
