using System;
using System.Collections.Generic;


/// <summary>
/// Per-seat state for one player at the table. The lists stay null until assigned or until Clear
/// runs.
/// </summary>
public class GameInfoData
{
    public GameInfoData(int uid)
    {
        UID = uid;
    }

    public GameInfoData()
    { }

    /// <summary>
    /// Null-tolerant card count: returns 0 while HandPokers is unassigned.
    /// </summary>
    public int MahjongDatasCount
    {
        get
        {
            if (HandPokers == null)
            {
                return 0;
            }
            return HandPokers.Count;
        }
    }

    /// <summary>
    /// 玩家UID
    /// </summary>
    public int UID { get; set; }

    /// <summary>
    /// 分数
    /// </summary>
    public int Score { get; set; }

    /// <summary>
    /// 计时
    /// </summary>
    public float Timer { get; set; }

    /// <summary>
    /// 开始计时的时间
    /// </summary>
    public DateTime StartTime { get; set; }

    /// <summary>
    /// 当前剩余时间
    /// </summary>
    public float TimeLeft { get; set; }

    /// <summary>
    /// 玩家的手牌
    /// </summary>
    public List<Card> HandPokers { get; set; }

    /// <summary>
    /// 上次出的牌
    /// </summary>
    public List<Card> LastPokers { get; set; }

    /// <summary>
    /// 已出的牌
    /// </summary>
    public List<Card> SentPokers { get; set; }

    /// <summary>
    /// 剩余牌数
    /// </summary>
    public int PokersLeft { get; set; }

    /// <summary>
    /// 预摸的牌
    /// </summary>
    public Card NextPoker { get; set; }

    /// <summary>
    /// 碰杠佩
    /// </summary>
    public List<PlayCards> FixedPokers { get; set; }

    /// <summary>
    /// 是否已预备游戏
    /// </summary>
    public bool HasReady { get; set; }

    /// <summary>
    /// 是否离线
    /// </summary>
    public bool IsOffline { get; set; }

    /// <summary>
    /// 本小局积分变化
    /// </summary>
    public int DeltaScore { get; set; }

    /// <summary>
    /// 酒
    /// </summary>
    public int WineMode { get; set; }

    /// <summary>
    /// 清理数据
    /// </summary>
    internal void Clear()
    {
        // Resets state between hands. LastPokers, FixedPokers, NextPoker and Score are left as
        // they are.
        PokersLeft = 0;
        HasReady = false;
        // Fresh lists are created rather than cleared, so a caller still holding the old list
        // keeps its contents.
        HandPokers = new List<Card>();
        SentPokers = new List<Card>();
        FinishedIndex = 0;
        Group = 0;
    }

    /// <summary>
    /// 手牌数量
    /// </summary>
    public int HandMahjongCount
    {
        // Unlike MahjongDatasCount, this reads HandPokers without a null check, so it depends on
        // Clear or an assignment having run first.
        get
        {
            return this.HandPokers.Count;
        }
    }

    /// <summary>
    /// 完成玩家顺序
    /// </summary>
    public int FinishedIndex { get; internal set; }

    /// <summary>
    /// 分组
    /// </summary>
    public int Group { get; internal set; }
}
