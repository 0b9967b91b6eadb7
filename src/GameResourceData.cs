/// <summary>
/// 游戏资源数据
/// </summary>
internal class GameResourceData
{
    /// <summary>
    /// Tracks whether the resource named by Key is cached at the given Version.
    /// </summary>
    public GameResourceData() { }

    /// <summary>
    /// 资源标识
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 版本
    /// </summary>
    public int Version { get; set; }

    /// <summary>
    /// 是否已缓存
    /// </summary>
    public bool Cached { get; set; }
}
