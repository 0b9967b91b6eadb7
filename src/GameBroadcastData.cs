/// <summary>
/// Payload for one scrolling broadcast. Speed and Times are stored as given; nothing here checks
/// their range.
/// </summary>
public class GameBroadcastData
{
    public GameBroadcastData() { }

    public GameBroadcastData(string text)
    {
        Text = text;
    }

    /// <summary>
    /// 广播文本
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// 广播类型
    /// </summary>
    public string Type { get; set; }

    /// <summary>
    /// 文字移动速度
    /// </summary>
    public int Speed { get; set; }

    /// <summary>
    /// 播放次数
    /// </summary>
    public int Times { get; set; }
}
