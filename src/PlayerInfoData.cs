using System.Collections.Generic;

/// <summary>
/// 玩家数据
/// </summary>
public class PlayerInfoData
{
    /// <summary>
    /// Cards always starts as an empty list, so a player with no room cards has an empty list, not
    /// null.
    /// </summary>
    public PlayerInfoData()
    {
        Cards = new List<RoomCardData>();
    }

    /// <summary>
    /// Same as the default constructor, with UID set.
    /// </summary>
    public PlayerInfoData(int uid)
    {
        UID = uid;
        Cards = new List<RoomCardData>();
    }

    /// <summary>
    /// 玩家UID
    /// </summary>
    public int UID { get; set; }

    /// <summary>
    /// 玩家昵称
    /// </summary>
    public string NickName { get; set; }

    /// <summary>
    /// 玩家头像
    /// </summary>
    public string AvatarUrl { get; set; }

    /// <summary>
    /// 玩家等级
    /// </summary>
    public int Level { get; set; }

    /// <summary>
    /// 是否拥有的房卡
    /// </summary>
    public List<RoomCardData> Cards { get; set; }

    /// <summary>
    /// 性别
    /// </summary>
    public bool IsMale { get; set; }

    /// <summary>
    /// 金币数量
    /// </summary>
    public long Money { get; set; }
    
    /// <summary>
    /// IP地址
    /// </summary>
    public string IP { get; set; }

    /// <summary>
    /// 纬度1
    /// </summary>
    public double Latitude { get; set; }

    /// <summary>
    /// 经度2
    /// </summary>
    public double Longitude { get; set; }
}

/// <summary>
/// Plain holder for a province and city pair, with no validation.
/// </summary>
public class HomrTown
{
    private string _Provinces;
    private string _City;

    public HomrTown()
    {
    }

    public string Provinces
    {
        get
        {
            return _Provinces;
        }
        set
        {
            _Provinces = value;
        }
    }

    public string City
    {
        get
        {
            return _City;
        }
        set
        {
            _City = value;
        }
    }
}
