/*
 * Data holders for ranking lists and room records; only RankingListData contains logic. Its
 * constructor fills Ranking with 50 generated entries, and BhpkRoomRecordData starts with an empty
 * player list.
 */
using System.Collections.Generic;

public class RankingListData
{
    public RankingListData()
    {
        Ranking = new List<RankData>();
        // Entry i gets rank i + 1, a name made of a fixed prefix followed by i, and a value of i *
        // 1000. For i = 3 that is rank 4 with value 3000, and the entries run in order from rank 1
        // to 50.
        for (int i = 0; i < 50; i++)
        {
            RankData r = new RankData();
            r.Rank = i + 1;
            r.Name = "测试" + i;
            r.Value = i * 1000;
            Ranking.Add(r);
        }
    }

    public string RankingId { get; set; }

    /// <summary>
    /// Not set by the constructor, so it stays null until assigned.
    /// </summary>
    public RankData MyRank { get; set; }

    public List<RankData> Ranking { get; set; }
}

public class RankData
{
    public RankData()
    {
    }

    public int Rank { get; set; }

    public string Name { get; set; }

    public int Value { get; set; }

    /// <summary>
    /// 排名变化
    /// </summary>
    public int DeltaRank { get; set; }
}

public class BhpkRoomRecordData
{
    public BhpkRoomRecordData()
    {
        Players = new List<PlayerRecordData>();
    }

    public string TableID { get; set; }

    public string Type { get; set; }

    public string Date { get; set; }

    public int Step { get; set; }

    public string RecordID { get; set; }

    public List<PlayerRecordData> Players { get; set; }
    public string ID { get; set; }

    public int OwnerUID { get; internal set; }
}

public class PlayerRecordData
{
    /// <summary>
    /// 玩家UID
    /// </summary>
    public int UID { get; set; }

    /// <summary>
    /// 昵称
    /// </summary>
    public string NickName { get; set; }

    /// <summary>
    /// 头像
    /// </summary>
    public string Avatar { get; set; }

    /// <summary>
    /// 顺序得分
    /// </summary>
    public int Score { get; set; }

    /// <summary>
    /// 总得分
    /// </summary>
    public int TotalScore { get; set; }

    public int Rank { get; set; }

    public int GroupCode{ get; set; }
}
