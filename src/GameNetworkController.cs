/*
 * Manages the connection to the game servers: it first reaches a gate server to get a connector
 * address, then connects to that connector. Socket failures and drops become a pending error
 * record, which callers fetch once through GetUnhandleErrorData. Request and Notify only queue
 * their messages; Update sends them once their connection and sign-in conditions hold. Sent
 * requests stay in a history list until they are answered or Update finds them expired. Server
 * pushes arrive through OnEvent, which passes each one to the callbacks registered for its route,
 * tracked per owner so they can be removed.
 */
using Pomelo.DotNetClient;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 游戏网络控制器
/// Game network controller: owns the client, queues requests and notifies until their
/// preconditions hold, and expires requests that get no reply.
/// </summary>
internal class GameNetworkController
{
    /// <summary>
    /// Listeners get the state before and after each change; the new state is the adjusted one this
    /// class stores, not always the raw client state.
    /// </summary>
    public delegate void NetworkStateChangedEventHandler(NetworkState oldState, NetworkState newState);

    public event NetworkStateChangedEventHandler NetworkStateChanged;

    /// <summary>
    /// Created on first read of CurrentClient; the gate-to-connector hop and ReConnect each swap in
    /// a fresh instance.
    /// </summary>
    private PomeloClient _currentClient;
    /// <summary>
    /// Differs from the client's own state in two cases: a connected gate client is reported as
    /// CONNECTING, and a drop while in game is reported as ERROR.
    /// </summary>
    private NetworkState _currentNetworkState;

    /// <summary>
    /// Its RegisterEvents runs inside the callback of each successful connector connection.
    /// </summary>
    private GameNetworkEventDispatcher _dispatcher = new GameNetworkEventDispatcher();

    /// <summary>
    /// Records which routes each owner registered, until that owner or all are unregistered.
    /// </summary>
    private Dictionary<object, HashSet<string>> _routesByOwner = new Dictionary<object, HashSet<string>>();

    /// <summary>
    /// Maps a route to its callbacks; a HashSet, so registering the same delegate twice for one
    /// route keeps a single copy.
    /// </summary>
    private Dictionary<string, HashSet<Action<JsonObject>>> _events = new Dictionary<string, HashSet<Action<JsonObject>>>();

    /// <summary>
    /// Requests wait here until Update sends them; any whose conditions fail are put back at the
    /// tail.
    /// </summary>
    private Queue<NetworkRequest> _networkRequestQueue = new Queue<NetworkRequest>();

    private Queue<NetworkNotify> _networkNotifyQueue = new Queue<NetworkNotify>();
    /// <summary>
    /// Reset to zero when a connector connection succeeds; not otherwise changed here.
    /// </summary>
    public int _autoReconnectTimes;

    /// <summary>
    /// Sent requests awaiting a reply, in send order; Done removes an entry on reply and Update
    /// removes it on time-out.
    /// </summary>
    private LinkedList<NetworkRequest> _requestHistoryList = new LinkedList<NetworkRequest>();

    /// <summary>
    /// Holds only the most recent error; a new one overwrites one not yet fetched.
    /// </summary>
    private GameNetworkErrorData _unhandleErrorData;
    /// <summary>
    /// Null until the gate returns a connector address. Whether it is set decides which branch
    /// Connect takes and whether a CONNECTED client counts as fully connected.
    /// </summary>
    private ConnectorServerData _connector;
    /// <summary>
    /// Set to true only after the connector connection callback runs on the main thread;
    /// IsConnected reports it, and it gates queued requests and notifies.
    /// </summary>
    private bool _isInGame;

    public PomeloClient CurrentClient
    {
        get
        {
            if (_currentClient == null)
            {
                // Assigns through the setter so the state-change handler gets attached to the new
                // client.
                this.CurrentClient = new PomeloClient();
            }
            return _currentClient;
        }
        set
        {
            if (_currentClient != null)
            {
                // The old client is unsubscribed before it is disconnected, so its own disconnect
                // event does not reach the handler.
                _currentClient.NetWorkStateChangedEvent -= _currentClient_NetworkStateChangedEvent;
                _currentClient.disconnect();
                _currentClient.Dispose();
                _currentClient.clearOnEvents();
            }
            // Resetting to CLOSED is what lets Connect run again after a swap, because Connect
            // returns early while the state is CONNECTED or CONNECTING.
            _currentNetworkState = NetworkState.CLOSED;
            _currentClient = value;
            if (_currentClient != null)
            {
                _currentClient.NetWorkStateChangedEvent += _currentClient_NetworkStateChangedEvent;
            }
        }
    }

    public NetworkState CurrentNetworkState
    {
        get
        {
            return _currentNetworkState;
        }
    }

    /// <summary>
    /// Turns raw client states into the stored state and error record, then raises
    /// NetworkStateChanged. The event is raised last so listeners receive the adjusted state, not
    /// the raw one.
    /// </summary>
    private void _currentClient_NetworkStateChangedEvent(NetworkState state)
    {
        NetworkState oldState = _currentNetworkState;

        if (state == NetworkState.ERROR)
        {
            // An ERROR state pulls the client's pending exceptions and turns them into an error
            // record.
            HandleExceptions(CurrentClient.GetUnhandleExceptions());
        }

        if (state == NetworkState.CONNECTED)
        {
            if (_connector != null)
            {
                //已连上connector服务器，清空自动重连倒计时
                _autoReconnectTimes = 0;
            }
        }

        // With no connector yet, CONNECTED only means the gate is reached, so the state is held at
        // CONNECTING until the connector hop completes.
        if (state == NetworkState.CONNECTED && _connector == null)
        {
            //已连接到gate服务器
            _currentNetworkState = NetworkState.CONNECTING;
        }
        else
        {
            _currentNetworkState = state;
        }

        // A drop after the session began becomes ERROR. Its retry action clears the pending
        // requests so none of them time out later, discards the client and returns to the login
        // scene.
        if (state == NetworkState.DISCONNECTED && _isInGame == true)
        {
            _currentNetworkState = NetworkState.ERROR;
            //断开连接
            _unhandleErrorData = new GameNetworkErrorData(0, string.Empty, "网络已断开，请尝试重新连接到服务器...", "重试", (data) =>
            {
                this._requestHistoryList.Clear();
                CurrentClient = null;
                _isInGame = false;
                SceneManager.LoadScene("LoginScene");
            });
        }

        if (NetworkStateChanged != null)
        {
            NetworkStateChanged(oldState, _currentNetworkState);
        }
    }

    /// <summary>
    /// Only SocketException items are examined; other exceptions are ignored. When there are
    /// several, the last socket exception's record stays, since each one overwrites
    /// _unhandleErrorData.
    /// </summary>
    private void HandleExceptions(params Exception[] exceptions)
    {
        if (exceptions != null)
        {
            foreach (var item in exceptions)
            {
                System.Net.Sockets.SocketException exception = item as System.Net.Sockets.SocketException;
                if (exception != null)
                {
                    // The codes fall into three groups: a server that cannot be reached, whose
                    // record quits the app; a device network problem; and anything else. The last
                    // two both retry Connect.
                    switch (exception.ErrorCode)
                    {
                        case 10061:
                        case 10060:
                            //无法连接到服务器，可能是服务器已关闭（不能连接到地址）
                            _unhandleErrorData = new GameNetworkErrorData(exception.ErrorCode, item.ToString(), "游戏服务器已关闭，无法连接！", "退出", (data) =>
                            {
                                Application.Quit();
                            });
                            //如果是IP缓存问题，则清空IP地址缓存
                            if (_connector != null)
                            {
                                // Dropping the connector makes the next Connect go back through
                                // the gate. The saved keys are deleted on the main thread because
                                // PlayerPrefs is a Unity API.
                                _connector = null;
                                Loom.QueueOnMainThread(() =>
                                {
                                    PlayerPrefs.DeleteKey("cip");
                                    PlayerPrefs.DeleteKey("cport");
                                    PlayerPrefs.DeleteKey("ctag");
                                });
                            }
                            break;
                        case 10051:
                        case 10053:
                        case 10065:
                            //系统网络不通
                            _unhandleErrorData = new GameNetworkErrorData(exception.ErrorCode, item.ToString(), "设备网络连接出现问题，请检查网络设置后重试！", "重试", (data) =>
                            {
                                Connect();
                            });
                            break;

                        default:
                            //其他问题
                            _unhandleErrorData = new GameNetworkErrorData(exception.ErrorCode, item.ToString(), "设备网络连接出现未知问题，请检查网络设置后重试！", "重试", (data) =>
                            {
                                Connect();
                            });
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Read-and-clear: each error is handed out once, and further calls return null until a new
    /// error arrives.
    /// </summary>
    public GameNetworkErrorData GetUnhandleErrorData()
    {
        var data = _unhandleErrorData;
        _unhandleErrorData = null;
        return data;
    }

    /// <summary>
    /// 连接服务器
    /// </summary>
    /// <param name="ip"></param>
    /// <param name="port"></param>
    public void Connect(string ip, int port, JsonObject user, Action<JsonObject> callback)
    {
        // initClient runs on a thread-pool thread, so the callback may run off the Unity main
        // thread; callers that touch Unity state switch back through Loom.
        ThreadPool.QueueUserWorkItem((state) =>
        {
            this.CurrentClient.initClient(ip, port, () =>
            {
                CurrentClient.connect(user, (data) =>
                {
                    if (callback != null)
                    {
                        callback(data);
                    }
                });
            });
        });
    }

    /// <summary>
    /// Reports the in-game flag, not the socket state, so a client connected only to the gate still
    /// reads false.
    /// </summary>
    public bool IsConnected
    {
        get
        {
            return this._isInGame;
        }
    }

    /// <summary>
    /// 重新连接
    /// </summary>
    public void ReConnect()
    {
        // Clearing the connector and the flag makes the Connect below start from the gate.
        // Swapping the client also resets the state to CLOSED, so Connect does not return early.
        _connector = null;//清空连接器，从头重新连接
        _isInGame = false;
        this.CurrentClient = new PomeloClient();//需要重新创建Client，之前的Client不能再调用initClient方法
        Connect();
    }

    /// <summary>
    /// 连接服务器
    /// </summary>
    public void Connect()
    {
        // Ignores overlapping attempts; during the gate hop the state reads CONNECTING, so extra
        // calls do nothing until the hop finishes.
        if (this.CurrentNetworkState == NetworkState.CONNECTED || this.CurrentNetworkState == NetworkState.CONNECTING)
        {
            return;
        }

        if (_connector != null)//如果找到了connector服务器，直接连接
        {
            this.Connect(_connector.Ip, _connector.Port, JsonObjectUtility.Append("tag", _connector.Tag), (data) =>
            {
                // Event registration runs directly in the connect callback; only the in-game flag
                // and the OnConnected message are moved to the main thread.
                this._dispatcher.RegisterEvents();
                Loom.QueueOnMainThread(() =>
                {
                    this._isInGame = true;
                    GameManager.SendGameMessage(new GameMessage("OnConnected"));
                });
            });
        }
        else
        {
            try
            {
                // The stored IsOnLineMode value picks the gate host: 0 or unset gives the built-in
                // host, any other value gives GateServerIp_Dev.
                GameConstants.GateServerIp = PlayerPrefs.GetInt("IsOnLineMode", 0) == 0 ? "gate.game.example" : GameConstants.GateServerIp_Dev;
                Debug.LogWarning("GateIP:" + GameConstants.GateServerIp);
                // Host resolution that returns null ends in a message box, and one that throws
                // ends in the retry box below; neither case attempts a connection.
                var gateIp = PlatformManager.Current.GetHostAddresses(GameConstants.GateServerIp);
                if (gateIp != null)
                {
                    //连接网关服务器
                    this.Connect(gateIp.ToString(), GameConstants.GateServerPort, null, (data) =>
                    {
                        Loom.QueueOnMainThread(() =>
                        {
                            Debug.LogWarning("已连接到Gate！");
                            //向网关服务器发送连接器查询指令
                            this.Request("gate.gateHandler.entry").Add("clientInfo", GameManager.DeviceInfo.ToJsonObject()).SetNeedConnected(false).OnResponse((request, entryResult) =>
                            {
                                if (entryResult.IsOK())
                                {
                                    _connector = new ConnectorServerData();
                                    _connector.Ip = entryResult.Get<string>("ip");
                                    _connector.Port = entryResult.Get<int>("port");
                                    _connector.Tag = entryResult.Get<string>("tag");
                                    //缓存IP地址，下次可以直接连接
                                    PlayerPrefs.SetString("cip", _connector.Ip);
                                    PlayerPrefs.SetInt("cport", _connector.Port);
                                    PlayerPrefs.SetString("ctag", _connector.Tag);
                                    //重新连接网关，连接connector
                                    this.CurrentClient = new PomeloClient();//需要重新创建Client，之前的Client不能再调用initClient方法
                                    this.Connect();
                                }
                            });
                        });
                    });
                }
                else
                {
                    UIMessageBox.ShowMessageBox("连接服务器失败", "IP地址解析异常，暂时无法连接到游戏服务器！", "确定");
                }
            }
            catch (Exception)
            {
                // The retry button calls Connect again, which repeats the gate lookup.
                UIMessageBox.ShowMessageBox("连接服务器失败", "暂时无法连接到游戏服务器！请检查网络是否通畅。", new MessageBoxButtonData("重试", (data) =>
                 {
                     Connect();
                 }));
            }
        }
    }

    /// <summary>
    /// 断开连接
    /// </summary>
    public void Disconnect()
    {
        // Only closes the client connection; queued requests, history and registered callbacks
        // stay in place.
        this.CurrentClient.disconnect();
    }

    /// <summary>
    /// 注销所有游戏事件
    /// </summary>
    /// <param name="sender"></param>
    public void UnregisterEvents(object sender)
    {
        HashSet<string> routes;
        // Removes only the callbacks whose delegate Target is the sender, so other owners keep
        // theirs. The client's route subscription remains, and OnEvent then simply finds fewer
        // callbacks for that route.
        if (_routesByOwner.TryGetValue(sender, out routes))
        {
            // Only the sender's own callbacks go; other owners keep theirs on the same routes.
            foreach (var route in routes)
            {
                _events[route].RemoveWhere(callback => callback.Target == sender);
            }
            _routesByOwner.Remove(sender);
        }
    }

    /// <summary>
    /// 注销游戏事件
    /// </summary>
    public void UnregisterAllEvents()
    {
        // Drops every callback and ownership record; the routes the client subscribed to are not
        // touched here.
        _routesByOwner.Clear();
        _events.Clear();
    }

    /// <summary>
    /// 注册一个游戏事件
    /// </summary>
    /// <param name="sender">事件所有者</param>
    /// <param name="route">事件路由</param>
    /// <param name="callback">事件处理方法</param>
    public void RegisterEvent(object sender, string route, Action<JsonObject> callback)
    {
        // Ownership is recorded so UnregisterEvents can later find which routes to clean up for
        // this sender.
        if (!_routesByOwner.ContainsKey(sender))
        {
            _routesByOwner.Add(sender, new HashSet<string>());
        }
        var routes = _routesByOwner[sender];
        if (!routes.Contains(route))
        {
            routes.Add(route);
        }

        if (!_events.ContainsKey(route))
        {
            _events.Add(route, new HashSet<Action<JsonObject>>());
        }

        var events = _events[route];
        if (!events.Contains(callback))
        {
            events.Add(callback);
        }
        // The client is always pointed at the single OnEvent handler, which does the per-route
        // fan-out.
        CurrentClient.on(route, OnEvent);
    }

    private void OnEvent(JsonObject obj)
    {
        // The route is read from the payload's "__route" key; payloads for routes with no
        // registered callbacks are dropped.
        var route = obj.Get<string>("__route");
        if (_events.ContainsKey(route))
        {
            var events = _events[route];
            foreach (var item in events)
            {
                //广播各个事件到各个主要协程，然后主要协程再广播到子协程
                item(obj);
            }
        }
    }

    /// <summary>
    /// 通过网关向指定服务器发送一个请求
    /// </summary>
    /// <param name="route"></param>
    /// <returns></returns>
    public NetworkRequest Request(string route)
    {
        // Returned unsent so the caller can chain Add, OnResponse and other setters before Update
        // sends it.
        var request = new NetworkRequest(route);
        this._networkRequestQueue.Enqueue(request);
        return request;
    }

    public NetworkRequest Request(NetworkRequest request)
    {
        // A null argument is ignored and returned as is.
        if (request != null)
        {
            this._networkRequestQueue.Enqueue(request);
        }
        return request;
    }

    /// <summary>
    /// 通过网关向指定服务器发送一个消息
    /// </summary>
    /// <param name="route"></param>
    public NetworkNotify Notify(string route)
    {
        var notify = new NetworkNotify(route);
        this._networkNotifyQueue.Enqueue(notify);
        return notify;
    }

    public NetworkNotify Notify(NetworkNotify notify)
    {
        if (notify != null)
        {
            this._networkNotifyQueue.Enqueue(notify);
        }
        return notify;
    }

    /// <summary>
    /// Sends at once, bypassing the queue and its connection and sign-in checks.
    /// </summary>
    public void NotifyNow(NetworkNotify notify)
    {
        if (notify != null)
        {
            CurrentClient.notify(notify.Route, notify.Parameters);
        }
    }

    /// <summary>
    /// Must be called regularly: it is the only place queued requests and notifies get sent and
    /// expired requests get timed out.
    /// </summary>
    public void Update()
    {
        //处理消息请求
        var i = 0;
        // Each pass either sends an item or puts it back at the tail and increments i. The loop
        // stops once only the i deferred items remain, so each item is checked once per call and
        // deferred items keep their order. Example: with queue [A needs sign-in, B] while signed
        // out, A goes to the back (i=1) and B is sent. That leaves [A] with Count 1, not greater
        // than i, so the loop ends.
        while (_networkRequestQueue.Count > i)
        {
            var request = _networkRequestQueue.Dequeue();
            if (request.NeedConnected)
            {
                if (this.IsConnected)
                {
                    if (request.NeedSignIn)
                    {
                        if (GameManager.IsSignIn)
                        {
                            // The history node is stored before the client request is made, so a
                            // reply handled by Done can find the node and remove it.
                            request.HistoryNode = this.AddToHistory(request);
                            request.ReqId = CurrentClient.request(request.Route, request.Parameters, request.Done);
                        }
                        else
                        {
                            i++;
                            this._networkRequestQueue.Enqueue(request);
                        }
                    }
                    else
                    {
                        request.HistoryNode = this.AddToHistory(request);
                        request.ReqId = CurrentClient.request(request.Route, request.Parameters, request.Done);
                    }
                }
                else
                {
                    i++;
                    this._networkRequestQueue.Enqueue(request);
                }
            }
            else
            {
                // Requests that do not need a connection, such as the gate entry lookup, go out in
                // any state.
                request.HistoryNode = this.AddToHistory(request);
                request.ReqId = CurrentClient.request(request.Route, request.Parameters, request.Done);
            }
        }

        //处理消息
        i = 0;
        // Uses the same check-once scheme as requests; notifies expect no reply, so they are never
        // added to history.
        while (_networkNotifyQueue.Count > i)
        {
            var notify = _networkNotifyQueue.Dequeue();
            if (notify.NeedConnected)
            {
                if (IsConnected)
                {
                    if (notify.NeedSignIn)
                    {
                        if (GameManager.IsSignIn)
                        {
                            CurrentClient.notify(notify.Route, notify.Parameters);
                        }
                        else
                        {
                            i++;
                            this._networkNotifyQueue.Enqueue(notify);
                        }
                    }
                    else
                    {
                        CurrentClient.notify(notify.Route, notify.Parameters);
                    }
                }
                else
                {
                    i++;
                    this._networkNotifyQueue.Enqueue(notify);
                }
            }
            else
            {
                CurrentClient.notify(notify.Route, notify.Parameters);
            }
        }

        //处理超时的请求
        var it = this._requestHistoryList.First;
        while (it != null)
        {
            // Sent sets ExpiredTime before a request enters history, so every entry has one.
            // Example: a request with a 30-second limit sent at time T times out on the first
            // Update after T + 30 s.
            if (it.Value.ExpiredTime != null && it.Value.ExpiredTime < DateTime.Now)
            {
                it.Value.TimeOut();
                // Next is read before Remove, because a removed node no longer links to the rest
                // of the list.
                var item = it;
                it = it.Next;
                this._requestHistoryList.Remove(item);
            }
            else
            {
                it = it.Next;
            }
        }
    }

    private LinkedListNode<NetworkRequest> AddToHistory(NetworkRequest request)
    {
        // Stamps the expiry time before the request is appended to history.
        request.Sent();
        return this._requestHistoryList.AddLast(request);
    }

    #region debug code

    /// <summary>
    /// 更新处理委托
    /// </summary>
    /// <param name="obj"></param>
    public static void ProcessActions(JsonObject obj)
    {
    }

    /// <summary>
    /// 更新弹出窗口委托
    /// </summary>
    /// <param name="obj"></param>
    public static void ProcessMessageBox(JsonObject obj)
    {
    }

    #endregion debug code
}
