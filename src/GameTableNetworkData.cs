/// <summary>
/// 牌桌网络数据
/// </summary>
public class GameTableNetworkData
{
    /// <summary>
    /// Wraps one raw server message. DataType is set separately after construction.
    /// </summary>
    public GameTableNetworkData(JsonObject data)
    {
        Data = data;
    }

    /// <summary>
    /// 数据类型
    /// </summary>
    public string DataType { get; set; }

    /// <summary>
    /// 数据
    /// </summary>
    public JsonObject Data { get; set; }

    public int PushCount
    {
        get
        {
            // Reads the "pushCount" field on every access, so it reflects any change to Data.
            return Data.Get<int>("pushCount");
        }
    }
}
