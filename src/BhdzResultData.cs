using System.Collections.Generic;

/// <summary>
/// Settlement row for one player. HandPokers and FinalData are pre-created so readers can skip null
/// checks.
/// </summary>
public class PlayerBhdzResultData
{
    public PlayerBhdzResultData()
    {
        HandPokers = new List<Card>();
        FinalData = new FinalResultData();
    }

    /// <summary>
    /// 玩家UID
    /// </summary>
    public int UID { get; set; }

    /// <summary>
    /// 是否房主
    /// </summary>
    public bool IsRoomOwner { get; set; }

    /// <summary>
    /// 本局得分
    /// </summary>
    public int Score { get; set; }

    /// <summary>
    /// 剩余个数（未响）
    /// </summary>
    public int PokerLeft { get; set; }

    /// <summary>
    /// 总得分
    /// </summary>
    public int TotalScore { get; set; }

    /// <summary>
    /// 响的顺序
    /// </summary>
    public int FinishedIndex { get; set; }

    /// <summary>
    /// 牌堆顺序
    /// </summary>
    public int CardsIndex { get; set; }

    public FinalResultData FinalData { get; set; }

    /// <summary>
    /// 玩家手牌
    /// </summary>
    internal List<Card> HandPokers { get; set; }
}

/// <summary>
/// Settlement for a whole hand. PlayerResults starts empty, and LoadResultData parses nothing yet.
/// </summary>
public class BhdzResultData : ResultDataBase
{
    public BhdzResultData()
    {
        PlayerResults = new List<PlayerBhdzResultData>();
    }

    /// <summary>
    /// 参与结算的玩家结果
    /// </summary>
    public List<PlayerBhdzResultData> PlayerResults { get; set; }

    /// <summary>
    /// 总轮数
    /// </summary>
    public int MaxRound { get; set; }

    /// <summary>
    /// 当前轮数
    /// </summary>
    public int CurrentRound { get; set; }

    /// <summary>
    /// Overrides the base hook but does nothing with data, so fields must be filled by the caller.
    /// </summary>
    public override void LoadResultData(JsonObject data)
    {
    }
}
