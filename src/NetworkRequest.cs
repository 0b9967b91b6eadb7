/*
 * Builder and life-cycle record for a request that expects a reply. Callers chain parameter and
 * option setters, then Update sends it and calls Sent to stamp the expiry time. A reply arrives
 * through Done; an expired request gets TimeOut instead. Whichever of Done and TimeOut runs first
 * sends the timing event; the other still runs its callback.
 */
using System;
using System.Collections.Generic;


/// <summary>
/// 网络请求
/// </summary>
internal class NetworkRequest
{
    private Action<NetworkRequest, JsonObject> _onResponseCallback;
    private bool _sentEvent;
    /// <summary>
    /// Number of seconds Sent adds to compute ExpiredTime; 30 unless the two-argument constructor
    /// or SetTimeoutLimit changes it before sending.
    /// </summary>
    private float _timeoutLimit = 30f;

    internal NetworkRequest(string route)
    {
        this.Route = route;
        this.Parameters = new JsonObject();
        this.NeedConnected = true;
        this.AutoDisconnected = true;
        // BeginTime is taken at construction, so the reported cost includes any time spent waiting
        // in the queue.
        this.BeginTime = DateTime.Now;
        this.NeedSignIn = false;
    }

    internal NetworkRequest(string route, float timeoutLimit)
    {
        this.Route = route;
        this._timeoutLimit = timeoutLimit;
        this.Parameters = new JsonObject();
        this.NeedConnected = true;
        this.AutoDisconnected = true;
        this.BeginTime = DateTime.Now;
        this.NeedSignIn = false;
    }

    /// <summary>
    /// 历史记录为节点
    /// </summary>
    public LinkedListNode<NetworkRequest> HistoryNode { get; set; }

    public Action<NetworkRequest> OnTimeOutCallback { get; set; }

    /// <summary>
    /// When true, as by default, a time-out also disconnects the network client.
    /// </summary>
    public bool AutoDisconnected { get; set; }

    public bool NeedConnected { get; private set; }

    /// <summary>
    /// 路由
    /// </summary>
    public string Route { get; private set; }

    /// <summary>
    /// 请求参数
    /// </summary>
    public JsonObject Parameters { get; private set; }

    /// <summary>
    /// 超时时间
    /// </summary>
    public DateTime? ExpiredTime { get; private set; }

    /// <summary>
    /// 标签
    /// </summary>
    public object Tag { get; private set; }

    public DateTime BeginTime { get; private set; }

    public bool NeedSignIn { get; private set; }

    /// <summary>
    /// 添加请求参数
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public NetworkRequest Add(string key, object value)
    {
        this.Parameters.Add(key, value);
        return this;
    }

    /// <summary>
    /// 添加请求参数
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public NetworkRequest Add(KeyValuePair<string, object> item)
    {
        this.Parameters.Add(item);
        return this;
    }

    /// <summary>
    /// 设置超时时间
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public NetworkRequest SetTimeoutLimit(float time)
    {
        // Only affects a request not yet sent, because Sent reads the limit once.
        this._timeoutLimit = time;
        return this;
    }

    public NetworkRequest SetTag(object tag)
    {
        this.Tag = tag;
        return this;
    }

    public NetworkRequest SetNeedConnected(bool need)
    {
        this.NeedConnected = need;
        return this;
    }

    public NetworkRequest SetNeedSignIn(bool need)
    {
        this.NeedSignIn = need;
        return this;
    }

    internal void Done(JsonObject data)
    {
        if (this.HistoryNode != null)
        {
            // HistoryNode.List is null once Update has already removed the node on time-out, so a
            // late reply does not try to remove it a second time.
            if (this.HistoryNode.List != null)
            {
                this.HistoryNode.List.Remove(this.HistoryNode);
            }
            this.HistoryNode = null;
        }

        // A null reply skips the callback but still reports the timing event.
        if (data != null && _onResponseCallback != null)
        {
            _onResponseCallback(this, data);
        }

        this.SendEvent(false);
    }

    private void SendEvent(bool timeOut)
    {
        // Only the first of a time-out and a late reply is reported.
        if (_sentEvent)
        {
            return;
        }
        _sentEvent = true;

        // Cost is milliseconds since construction; for example, a reply 1.5 s after the request
        // was created gives 1500.
        var cost = (int)(DateTime.Now - BeginTime).TotalMilliseconds;

        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("Route", this.Route);
        if (this.Tag != null)
        {
            dict.Add("Tag", Tag.ToString());
        }

        // A time-out reports two events, OnTimeOut and then OnRequest. The TimeOut entry is added
        // after the first one is sent, so only OnRequest carries it.
        if (timeOut)
        {
            PlatformManager.Current.SendEvent("OnTimeOut", dict, cost);
        }

        dict.Add("TimeOut", timeOut.ToString());
        PlatformManager.Current.SendEvent("OnRequest", dict, cost);
    }

    internal void Sent()
    {
        // Example: with the default limit, a request sent at time T expires at T + 30 s.
        ExpiredTime = DateTime.Now + TimeSpan.FromSeconds(this._timeoutLimit);
    }

    public NetworkRequest OnResponse(Action<NetworkRequest, JsonObject> callback)
    {
        _onResponseCallback = callback;
        return this;
    }

    public NetworkRequest OnTimeOut(Action<NetworkRequest> callback)
    {
        OnTimeOutCallback = callback;
        return this;
    }

    public void TimeOut()
    {
        // Disconnect is called before the time-out callback runs, so the callback runs after the
        // disconnect call.
        if (this.AutoDisconnected)
        {
            GameManager.Network.Disconnect();
        }
        if (OnTimeOutCallback != null)
        {
            OnTimeOutCallback(this);
        }

        this.SendEvent(true);
    }

    public NetworkRequest SetDisconnected(bool value)
    {
        AutoDisconnected = value;
        return this;
    }

    public uint ReqId
    {
        get; set;
    }
}
