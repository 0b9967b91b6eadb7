/// <summary>
/// 牌桌配置信息
/// </summary>
internal class GameTableConfigData
{
    /// <summary>
    /// Display and rule settings for a table. Feedback and Dice are set only inside this assembly.
    /// </summary>
    public GameTableConfigData() { }

    /// <summary>
    /// 标题
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// 倍率
    /// </summary>
    public int BaseRatio { get; set; }

    /// <summary>
    /// 计时
    /// </summary>
    public float BaseTimer { get; set; }

    /// <summary>
    /// 牌局信息
    /// </summary>
    public string TableInfo { get; set; }

    public string Feedback { get; internal set; }

    public int Dice { get; internal set; }
}
