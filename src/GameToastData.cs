/// <summary>
/// 游戏Toast信息
/// </summary>
public class GameToastData
{
    /// <summary>
    /// Defaults are a target controller id of -1 and a LifeTime of 2. The one- and two-argument
    /// constructors chain here, so they keep these defaults for any field they do not set.
    /// </summary>
    public GameToastData()
    {
        TargetControllerId = -1;
        LifeTime = 2f;
    }

    /// <summary>
    /// Does not chain to the default constructor; all three values come from the arguments.
    /// </summary>
    public GameToastData(int controllerId, float duration, string content)
    {
        TargetControllerId = controllerId;
        this.LifeTime = duration;
        this.Content = content;
    }

    public GameToastData(string content)
        : this()
    {
        this.Content = content;
    }

    public GameToastData(int controllerId, string content)
        : this()
    {
        TargetControllerId = controllerId;
        this.Content = content;
    }

    /// <summary>
    /// 目标控件ID
    /// </summary>
    public int TargetControllerId { get; set; }

    /// <summary>
    /// 生命周期
    /// </summary>
    public float LifeTime { get; set; }

    /// <summary>
    /// 文本
    /// </summary>
    public string Content { get; set; }
}
