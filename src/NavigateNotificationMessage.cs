/// <summary>
/// 跳转通知事件消息
/// </summary>
/// <typeparam name="T1">参数类型</typeparam>
public class NavigateNotificationMessage<T1>
{
    public NavigateNotificationMessage(T1 content1)
    {
        Content1 = content1;
    }

    public T1 Content1 { get; set; }
}

/// <summary>
/// 跳转通知事件消息
/// </summary>
/// <typeparam name="T1">参数1类型</typeparam>
/// <typeparam name="T2">参数2类型</typeparam>
public class NavigateNotificationMessage<T1, T2> : NavigateNotificationMessage<T1>
{
    /// <summary>
    /// Derives from the one-value message, so code that handles
    /// NavigateNotificationMessage&lt;T1&gt; also receives this one and sees Content1.
    /// </summary>
    public NavigateNotificationMessage(T1 content1, T2 content2) : base(content1)
    {
        Content2 = content2;
    }
    public T2 Content2 { get; set; }
}
