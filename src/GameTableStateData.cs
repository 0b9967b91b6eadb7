/*
 * Plain table-state holder with no logic: whose turn it is and the time they have left, the round,
 * the owner, the banker and the banker's card, plus update and server timestamps. OwnerUid alone
 * is nullable, so null stays distinct from UID 0.
 */
using System;

/// <summary>
/// 牌桌状态
/// </summary>
public class GameTableStateData
{
    public GameTableStateData() { }

    public int Left { get; set; }

    public int PlayingUid { get; set; }

    public int PlayingTimeLeft { get; set; }

    public DateTime UpdateTime { get; set; }

    public int PlayingState { get; set; }

    public int Round { get; set; }

    public DateTime ServerTime { get; set; }

    public int? OwnerUid { get; set; }

    /// <summary>
    /// 庄家UID
    /// </summary>
    public int ZUID { get; set; }

    /// <summary>
    /// 庄家码牌
    /// </summary>
    public Card ZCard { get; set; }

    /// <summary>
    /// 等待状态
    /// </summary>
    public bool Waiting { get; set; }
}
