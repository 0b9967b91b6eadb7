using System;

/// <summary>
/// A purchasable room card type with its cost and the number of rounds it allows.
/// </summary>
public class RoomCardData
{
    public RoomCardData()
    {
    }

    /// <summary>
    /// 房卡类型
    /// </summary>
    public String CardType { get; set; }

    /// <summary>
    /// 价格
    /// </summary>
    public Int32 Cost { get; set; }

    /// <summary>
    /// 可打局数量
    /// </summary>
    public Int32 Round { get; set; }

    public Int32 Value { get; set; }
}
