using System.Collections.Generic;

/// <summary>
/// Fields shared by every game's settlement message. LoadResultData is a no-op hook that subclasses
/// override.
/// </summary>
public class ResultDataBase
{
    public ResultDataBase() { }

    public int TableId { get; set; }

    public int WinnerUid { get; set; }
    
    public int BankerUid { get; set; }

    public bool End { get; set; }

    public virtual void LoadResultData(JsonObject data)
    {
    }
}

/// <summary>
/// 结算消息
/// </summary>
public class ResultData : ResultDataBase
{
    /// <summary>
    /// PlayerResults is not created here, so it stays null until assigned.
    /// </summary>
    public ResultData()
    {
    }

    /// <summary>
    /// 结算结果
    /// </summary>
    public List<PlayerResultData> PlayerResults { get; set; }
}

/// <summary>
/// 玩家结果数据
/// </summary>
public class PlayerResultData
{
    public PlayerResultData()
    {
    }

    /// <summary>
    /// 玩家UID
    /// </summary>
    public int UID { get; set; }

    /// <summary>
    /// 是否房主
    /// </summary>
    public bool Host { get; set; }

    /// <summary>
    /// 本轮分数
    /// </summary>
    public int Score { get; set; }

    /// <summary>
    /// 最终积分
    /// </summary>
    public int TotalScore { get; set; }

    public int SingleScore { get; set; }

    public int TotalPoint { get; set; }

    /// <summary>
    /// Card code of the winning tile, in the same code space as ResultMeld.CardCodes.
    /// </summary>
    public int KeyCardCodeOfWin { get; set; }

    public int LoserUID { get; set; }

    /// <summary>
    /// （吃、碰、杠）
    /// </summary>
    public List<ResultMeld> Melds { get; set; }

    /// <summary>
    /// 详细计分规则（自摸+1……）
    /// </summary>
    public List<string> ScoreDetails { get; set; }

    public FinalResultData FinalData { get; set; }
}

public class ResultMeld
{
    public ResultMeld()
    {
    }

    /// <summary>
    /// 碰杠类型（1，明杠、2，碰、3、暗杠）
    /// </summary>
    public int Type { get; set; }

    /// <summary>
    /// Points this meld contributes to the settlement.
    /// </summary>
    public int Point { get; set; }

    /// <summary>
    /// 创建品牌上的点数集合
    /// </summary>
    public List<int> CardCodes { get; set; }
}
