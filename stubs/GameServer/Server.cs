// Stand-in for the game's server (gate and connector): the sockets, the sessions and the pushes. It
// listens on 127.0.0.1, the gate on port 85 and the connector on the port of the data file, and speaks
// the framing of stubs/Pomelo/Framing.cs. Every message is handled under one lock, in the order it
// came; each request gets a reply carrying "code". Each request, notify, reply and push is printed as
// one line and kept (GetLog, GetReceived). Lines typed on the input (HandleInput) push bodies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>
    /// A request or notify the server got. Body is its JSON text.
    /// </summary>
    public class ReceivedMessage
    {
        public string Kind;
        public string Route;
        public int Uid;
        public string Body;

        public override string ToString()
        {
            return Kind + " " + Route + " " + Body;
        }
    }

    class Session
    {
        public int Id;
        public bool IsConnector;
        public Socket Socket;
        public NetworkStream Stream;
        public readonly object SendLock = new object();
        public int Uid;
        /// <summary>
        /// The table this client has entered (it gets that table's pushes), or null.
        /// </summary>
        public string TableId;
        public bool Closed;

        public string Name
        {
            get
            {
                return (IsConnector ? "conn#" : "gate#") + Id;
            }
        }

        public string Ip
        {
            get
            {
                var endPoint = Socket.RemoteEndPoint as IPEndPoint;
                return endPoint != null ? endPoint.Address.ToString() : "";
            }
        }
    }

    public partial class Server
    {
        readonly object _lock = new object();
        readonly object _logLock = new object();
        readonly List<Session> _sessions = new List<Session>();
        readonly Dictionary<int, Session> _byUid = new Dictionary<int, Session>();
        readonly List<KeyValuePair<Session, JsonObject>> _held = new List<KeyValuePair<Session, JsonObject>>();
        readonly List<Action> _afterReply = new List<Action>();
        readonly List<string> _log = new List<string>();
        readonly List<ReceivedMessage> _received = new List<ReceivedMessage>();
        Socket _gate;
        Socket _connector;
        CancellationTokenSource _stopping;
        int _nextSession = 1;
        bool _holdReplies;
        string _tag;

        /// <summary>
        /// Reads data.json from the program's base directory (files/ beside it).
        /// </summary>
        public Server()
            : this(AppContext.BaseDirectory)
        {
        }

        /// <summary>
        /// Reads data.json from the given folder (files/ beside it).
        /// </summary>
        public Server(string dataDirectory)
        {
            DataDirectory = dataDirectory;
            Data = GameData.Load(Path.Combine(dataDirectory, "data.json"));
            State = new State(Data);
            GatePort = 85;
            ConnectorPort = Data.ConnectorPort;
            BaseUrl = new Uri(Path.Combine(Path.GetFullPath(dataDirectory), "files") + Path.DirectorySeparatorChar).AbsoluteUri;
            Out = Console.Out;
        }

        public string DataDirectory { get; private set; }

        public GameData Data { get; private set; }

        public State State { get; private set; }

        public int GatePort { get; set; }

        public int ConnectorPort { get; set; }

        /// <summary>
        /// The file:// URL of the files folder (ends with "/"), sent as env baseUrl.
        /// </summary>
        public string BaseUrl { get; private set; }

        /// <summary>
        /// Where the log lines are printed; null prints nothing.
        /// </summary>
        public TextWriter Out { get; set; }

        public bool IsRunning
        {
            get
            {
                return _gate != null;
            }
        }

        /// <summary>
        /// While set, replies to requests are kept unsent; clearing it sends them.
        /// </summary>
        public bool HoldReplies
        {
            get
            {
                return _holdReplies;
            }
            set
            {
                lock (_lock)
                {
                    _holdReplies = value;
                    if (!value)
                    {
                        var held = _held.ToArray();
                        _held.Clear();
                        foreach (var pair in held)
                        {
                            Send(pair.Key, pair.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the gate and connector ports. Does nothing when already running; may be called again
        /// after Stop.
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_gate != null)
                {
                    return;
                }
                _tag = "connector-" + ConnectorPort;
                var gate = Listen(GatePort);
                Socket connector;
                try
                {
                    connector = Listen(ConnectorPort);
                }
                catch
                {
                    gate.Dispose();
                    throw;
                }
                _gate = gate;
                _connector = connector;
                _stopping = new CancellationTokenSource();
                Task.Run(() => AcceptLoop(gate, false, _stopping.Token));
                Task.Run(() => AcceptLoop(connector, true, _stopping.Token));
            }
            Log("server gate 127.0.0.1:" + GatePort + ", connector 127.0.0.1:" + ConnectorPort + ", files " + BaseUrl);
        }

        /// <summary>
        /// Closes the ports and every connection. The state (accounts, tables) is kept.
        /// </summary>
        public void Stop()
        {
            Session[] sessions;
            lock (_lock)
            {
                if (_gate == null)
                {
                    return;
                }
                _stopping.Cancel();
                _gate.Dispose();
                _connector.Dispose();
                _gate = null;
                _connector = null;
                sessions = _sessions.ToArray();
                _held.Clear();
            }
            foreach (var session in sessions)
            {
                Close(session);
            }
            Log("server stopped");
        }

        /// <summary>
        /// The lines printed so far.
        /// </summary>
        public string[] GetLog()
        {
            lock (_logLock)
            {
                return _log.ToArray();
            }
        }

        /// <summary>
        /// The requests and notifies received so far, oldest first.
        /// </summary>
        public ReceivedMessage[] GetReceived()
        {
            lock (_logLock)
            {
                return _received.ToArray();
            }
        }

        public void ClearLog()
        {
            lock (_logLock)
            {
                _log.Clear();
                _received.Clear();
            }
        }

        static Socket Listen(int port)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // So that a restart binds at once even while old connections linger in TIME_WAIT.
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
                socket.Listen(64);
            }
            catch
            {
                socket.Dispose();
                throw;
            }
            return socket;
        }

        async Task AcceptLoop(Socket listener, bool isConnector, CancellationToken stopping)
        {
            while (!stopping.IsCancellationRequested)
            {
                Socket socket;
                try
                {
                    socket = await listener.AcceptAsync(stopping);
                }
                catch (Exception)
                {
                    return;
                }
                socket.NoDelay = true;
                Session session;
                lock (_lock)
                {
                    session = new Session { Id = _nextSession++, IsConnector = isConnector, Socket = socket, Stream = new NetworkStream(socket, true) };
                    _sessions.Add(session);
                }
                var reader = new Thread(Receive);
                reader.IsBackground = true;
                reader.Name = "GameServer " + session.Name;
                reader.Start(session);
            }
        }

        void Receive(object state)
        {
            var session = (Session)state;
            try
            {
                while (true)
                {
                    var message = Framing.Read(session.Stream);
                    if (message == null)
                    {
                        break;
                    }
                    Handle(session, message);
                }
            }
            catch (Exception e)
            {
                if (!session.Closed && !(e is IOException || e is ObjectDisposedException))
                {
                    Log("error " + session.Name + " " + e.Message);
                }
            }
            Close(session);
        }

        void Close(Session session)
        {
            lock (_lock)
            {
                if (session.Closed)
                {
                    return;
                }
                session.Closed = true;
                try
                {
                    session.Socket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                session.Socket.Dispose();
                _sessions.Remove(session);
                if (session.IsConnector)
                {
                    Log("closed " + session.Name + " " + session.Uid);
                }
                Session current;
                if (session.Uid != 0 && _byUid.TryGetValue(session.Uid, out current) && current == session)
                {
                    _byUid.Remove(session.Uid);
                    OnOffline(session);
                }
            }
        }

        void Handle(Session session, JsonObject message)
        {
            lock (_lock)
            {
                if (session.Closed)
                {
                    return;
                }
                var type = Framing.TypeOf(message);
                var route = Framing.RouteOf(message) ?? "";
                var body = Framing.BodyOf(message) ?? new JsonObject();
                if (type == Framing.Handshake)
                {
                    var user = Framing.UserOf(message);
                    Log("handshake " + session.Name + " " + (user != null ? user.ToString() : "{}"));
                    var reply = J.Of("code", 200);
                    if (session.IsConnector && J.Str(user, "tag") != _tag)
                    {
                        Log("note " + session.Name + " handshake tag is not " + _tag);
                    }
                    Send(session, Framing.HandshakeReply(reply));
                }
                else if (type == Framing.Request)
                {
                    Record("request", session, route, body);
                    JsonObject reply;
                    try
                    {
                        reply = Request(session, route, body);
                    }
                    catch (Exception e)
                    {
                        Log("error " + session.Name + " " + route + " " + e);
                        _afterReply.Clear();
                        reply = Fail(e.Message);
                    }
                    if (!reply.ContainsKey("code"))
                    {
                        reply["code"] = 200;
                    }
                    Log("reply    " + session.Name + " " + session.Uid + " " + route + " " + reply + (_holdReplies ? " (held)" : ""));
                    var response = Framing.ResponseMessage(Framing.IdOf(message), reply);
                    if (_holdReplies)
                    {
                        _held.Add(new KeyValuePair<Session, JsonObject>(session, response));
                    }
                    else
                    {
                        Send(session, response);
                    }
                    var after = _afterReply.ToArray();
                    _afterReply.Clear();
                    foreach (var action in after)
                    {
                        try
                        {
                            action();
                        }
                        catch (Exception e)
                        {
                            Log("error " + session.Name + " " + route + " " + e);
                        }
                    }
                }
                else if (type == Framing.Notify)
                {
                    Record("notify", session, route, body);
                    try
                    {
                        Notify(session, route, body);
                    }
                    catch (Exception e)
                    {
                        Log("error " + session.Name + " " + route + " " + e);
                    }
                    _afterReply.Clear();
                }
                else
                {
                    Log("note " + session.Name + " unknown message " + message);
                }
            }
        }

        void Record(string kind, Session session, string route, JsonObject body)
        {
            var text = body.ToString();
            lock (_logLock)
            {
                _received.Add(new ReceivedMessage { Kind = kind, Route = route, Uid = session.Uid, Body = text });
            }
            Log((kind == "request" ? "request  " : "notify   ") + session.Name + " " + session.Uid + " " + route + " " + text);
        }

        void Log(string line)
        {
            lock (_logLock)
            {
                _log.Add(line);
                var writer = Out;
                if (writer != null)
                {
                    writer.WriteLine(line);
                    writer.Flush();
                }
            }
        }

        void Send(Session session, JsonObject message)
        {
            if (session.Closed)
            {
                return;
            }
            try
            {
                lock (session.SendLock)
                {
                    Framing.Write(session.Stream, message);
                }
            }
            catch (Exception e)
            {
                Log("error " + session.Name + " send: " + e.Message);
                // The reader thread sees the socket go and cleans up.
                try
                {
                    session.Socket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Pushes the body to one client, with "__route" added.
        /// </summary>
        void Push(Session session, string route, JsonObject body)
        {
            body["__route"] = route;
            Log("push     " + session.Name + " " + session.Uid + " " + route + " " + body);
            Send(session, Framing.PushMessage(route, body));
        }

        /// <summary>
        /// The clients that have entered the table.
        /// </summary>
        List<Session> AtTable(Table table)
        {
            return _sessions.Where(s => s.IsConnector && s.TableId == table.Id).ToList();
        }

        /// <summary>
        /// Pushes to every client at the table. With count set the body gets the table's next
        /// pushCount (a body typed with its own pushCount keeps it, and the table counts on from the
        /// larger); otherwise its current one.
        /// </summary>
        int PushTable(Table table, string route, JsonObject body, bool count)
        {
            if (!count)
            {
                body["pushCount"] = table.PushCount;
            }
            else if (body.ContainsKey("pushCount"))
            {
                table.PushCount = Math.Max(table.PushCount, J.Int(body, "pushCount", 0));
            }
            else
            {
                body["pushCount"] = ++table.PushCount;
            }
            var sessions = AtTable(table);
            foreach (var session in sessions)
            {
                Push(session, route, body);
            }
            return sessions.Count;
        }

        /// <summary>
        /// One line of the input: "ROUTE JSON" pushes the body to every connected client; a
        /// GameTable.* route goes to the clients at each table with that table's next pushCount (only
        /// to the table named by "tableId" in the body, if any). OnGameActions bodies may give an
        /// action's data keyed by name. "state" prints the accounts and tables. Returns the number
        /// of pushes sent (-1 for a line that is not understood).
        /// </summary>
        public int HandleInput(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0)
            {
                return 0;
            }
            lock (_lock)
            {
                if (line == "state")
                {
                    PrintState();
                    return 0;
                }
                var space = line.IndexOf(' ');
                var route = space < 0 ? line : line.Substring(0, space);
                var text = space < 0 ? "{}" : line.Substring(space + 1).Trim();
                JsonObject body;
                try
                {
                    body = JsonObject.Parse(text);
                }
                catch (Exception e)
                {
                    Log("input not understood (ROUTE JSON, or state): " + e.Message);
                    return -1;
                }
                Log("input    " + route + " " + body);
                if (route == "OnGameActions")
                {
                    var acts = J.Arr(body, "acts");
                    if (acts != null)
                    {
                        foreach (var act in acts.OfType<JsonObject>())
                        {
                            Actions.Normalize(act);
                        }
                    }
                }
                var sent = 0;
                if (route.StartsWith("GameTable.", StringComparison.Ordinal))
                {
                    var tableId = J.Str(body, "tableId");
                    var tables = State.Tables.Values.Where(t => tableId == null || t.Id == tableId).ToList();
                    if (tables.Count == 0)
                    {
                        Log("note no table" + (tableId != null ? " " + tableId : "") + " to push to");
                    }
                    foreach (var table in tables)
                    {
                        var copy = J.Copy(body);
                        if (route == "GameTable.OnInitTableState")
                        {
                            var typed = copy;
                            copy = InitTableState(table);
                            foreach (var pair in typed)
                            {
                                var inner = pair.Value as JsonObject;
                                if (inner != null && copy[pair.Key] is JsonObject)
                                {
                                    foreach (var field in inner)
                                    {
                                        ((JsonObject)copy[pair.Key])[field.Key] = field.Value;
                                    }
                                }
                                else
                                {
                                    copy[pair.Key] = pair.Value;
                                }
                            }
                        }
                        Mirror(table, route, copy);
                        sent += PushTable(table, route, copy, route != "GameTable.OnUpdatePlayers");
                    }
                }
                else
                {
                    foreach (var session in _sessions.Where(s => s.IsConnector).ToList())
                    {
                        Push(session, route, J.Copy(body));
                        sent++;
                    }
                }
                return sent;
            }
        }

        /// <summary>
        /// Keeps the table's state and seats' data as a typed body sets them, for a later
        /// OnInitTableState. A typed OnInitTableState gives only what changes (an object's fields,
        /// or a whole array); the rest is the table as it stands.
        /// </summary>
        void Mirror(Table table, string route, JsonObject body)
        {
            if (route == "GameTable.OnUpdateTableState")
            {
                foreach (var key in table.State.Keys.ToList())
                {
                    if (body.ContainsKey(key))
                    {
                        table.State[key] = body[key];
                    }
                }
            }
            else if (route == "GameTable.OnUpdatePokers")
            {
                if (body.ContainsKey("round"))
                {
                    table.State["round"] = body["round"];
                }
                var users = J.Arr(body, "users");
                if (users != null)
                {
                    foreach (var user in users.OfType<JsonObject>())
                    {
                        var seat = table.SeatOf(J.Int(user, "uid", 0));
                        if (seat >= 0 && J.Int(user, "uid", 0) != 0)
                        {
                            table.Users[seat] = J.Copy(user);
                        }
                    }
                }
            }
            else if (route == "GameTable.OnInitTableState")
            {
                table.Step = J.Int(body, "step", table.Step);
                table.State = J.Obj(body, "state");
                var users = J.Arr(body, "users").OfType<JsonObject>().ToList();
                for (var i = 0; i < users.Count && i < Table.SeatCount; i++)
                {
                    table.Users[i] = users[i];
                }
            }
        }

        void PrintState()
        {
            foreach (var account in State.Accounts)
            {
                Log("account " + account.Uid + " " + account.NickName + " money " + account.Money + " cards " +
                    string.Join(",", account.Cards.Select(p => p.Key + "=" + p.Value)) + (_byUid.ContainsKey(account.Uid) ? " online" : ""));
            }
            foreach (var table in State.Tables.Values)
            {
                Log("table " + table.Id + " " + table.Type + " owner " + table.OwnerUid + " seats " + string.Join(",", table.Seats) +
                    " pushCount " + table.PushCount + " at table " + string.Join(",", AtTable(table).Select(s => s.Uid)));
            }
            if (State.Accounts.Count == 0 && State.Tables.Count == 0)
            {
                Log("no accounts, no tables");
            }
        }
    }
}
