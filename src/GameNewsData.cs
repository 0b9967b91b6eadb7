/*
 * Announcement data: each GameNewsData pairs one type button with a list of news entries. The
 * button has text, an icon URL, and a flag with its scale; each entry has a title, content and its
 * own action buttons. The constructors create the nested button and empty lists, so a new instance
 * has no null collections.
 */
using System.Collections.Generic;

/// <summary>
/// 公告数据
/// </summary>
public class GameNewsData
{
    public GameNewsData()
    {
        Button = new GameNewsTypeButtonData();
        News = new List<NewsContentData>();
    }

    /// <summary>
    /// 新闻按钮
    /// </summary>
    public GameNewsTypeButtonData Button { get; set; }

    public List<NewsContentData> News { get; set; }
}

public class GameNewsTypeButtonData
{
    public GameNewsTypeButtonData() { }

    /// <summary>
    /// 新闻类型
    /// </summary>
    public string ID { get; set; }

    /// <summary>
    /// 按钮显示的文字
    /// </summary>
    public string Text { get; set; }

    public string IconUrl { get; set; }

    /// <summary>
    /// 标记类型
    /// </summary>
    public string Flag { get; set; }

    /// <summary>
    /// 标记大小
    /// </summary>
    public float FlagScale { get; set; }
}

public class NewsContentData
{
    public NewsContentData() { Buttons = new List<NewsButtonData>(); }

    public string Title { get; set; }

    public string Content { get; set; }

    public List<NewsButtonData> Buttons { get; set; }
}

public class NewsButtonData
{
    public NewsButtonData() { }

    public string Text { get; set; }

    public string Action { get; set; }
}
