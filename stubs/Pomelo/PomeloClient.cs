// Stand-in for the Pomelo .NET client (Pomelo.DotNetClient.PomeloClient and its NetworkState): a real
// TCP client speaking the framing of Framing.cs with the stand-in game server. Requests are matched to
// their replies by id, notifies are sent without one, pushes go to the handlers of their route with the
// route written under "__route". Replies, pushes and the handshake reply are posted to the
// SynchronizationContext of the thread that made the client (the engine's main thread); the initClient
// callback runs on the thread that called initClient and state events on the thread that saw the change
// (the caller's, or the socket's receive thread). Time-outs of requests are the game's job.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Pomelo.DotNetClient
{
    public enum NetworkState
    {
        CLOSED,
        CONNECTING,
        CONNECTED,
        DISCONNECTED,
        TIMEOUT,
        ERROR
    }

    public class PomeloClient : IDisposable
    {
        /// <summary>
        /// Seconds a TCP connect may take before it fails with 10060, about what Windows allows.
        /// </summary>
        const double ConnectSeconds = 20;

        /// <summary>
        /// The last main-thread context seen by any client, for a client that was made on a pool
        /// thread (the game makes one lazily wherever it first reads CurrentClient).
        /// </summary>
        static volatile SynchronizationContext s_mainContext;

        readonly object _lock = new object();
        readonly object _sendLock = new object();
        readonly Dictionary<uint, Action<JsonObject>> _pending = new Dictionary<uint, Action<JsonObject>>();
        readonly Dictionary<string, List<Action<JsonObject>>> _handlers = new Dictionary<string, List<Action<JsonObject>>>();
        readonly List<Exception> _exceptions = new List<Exception>();
        SynchronizationContext _context;
        NetworkState _state = NetworkState.CLOSED;
        Socket _socket;
        NetworkStream _stream;
        Action<JsonObject> _handshakeCallback;
        uint _lastId;
        bool _initialised;
        bool _closing;
        bool _disposed;

        public event Action<NetworkState> NetWorkStateChangedEvent;

        public PomeloClient()
        {
            CaptureContext();
        }

        /// <summary>
        /// Connects to host:port, blocking the calling thread, and then calls back on it. A failure
        /// keeps its SocketException for GetUnhandleExceptions and raises ERROR instead. A client
        /// that is connected (or connecting) can't be initialised again: the call is refused and
        /// logged, as an exception thrown on a pool thread is in Unity; a failed one may try again.
        /// </summary>
        public void initClient(string host, int port, Action callback)
        {
            CaptureContext();
            lock (_lock)
            {
                if (_disposed || _initialised)
                {
                    UnityEngine.Debug.LogException(new InvalidOperationException(_disposed ? "PomeloClient: initClient on a disposed client" : "PomeloClient: a client can't be initialised twice; make a new PomeloClient"));
                    return;
                }
                _initialised = true;
                _closing = false;
            }
            SetState(NetworkState.CONNECTING);

            Socket socket = null;
            int error = 0;
            string where = host + ":" + port;
            try
            {
                var address = Resolve(host);
                where = new IPEndPoint(address, port).ToString();
                socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                socket.NoDelay = true;
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(ConnectSeconds)))
                {
                    socket.ConnectAsync(new IPEndPoint(address, port), cts.Token).AsTask().GetAwaiter().GetResult();
                }
            }
            catch (OperationCanceledException)
            {
                error = (int)SocketError.TimedOut;
            }
            catch (SocketException e)
            {
                error = WindowsCode(e.SocketErrorCode);
            }
            catch (ArgumentException)
            {
                error = (int)SocketError.AddressNotAvailable;
            }

            NetworkStream stream = null;
            lock (_lock)
            {
                if (_closing || _disposed)
                {
                    // disconnect or Dispose came while connecting: the attempt is dropped quietly.
                    if (socket != null)
                    {
                        socket.Dispose();
                    }
                    return;
                }
                if (error != 0)
                {
                    if (socket != null)
                    {
                        socket.Dispose();
                    }
                    _initialised = false;
                    _exceptions.Add(new WinsockException(error, where));
                }
                else
                {
                    _socket = socket;
                    _stream = new NetworkStream(socket, true);
                    stream = _stream;
                }
            }
            if (error != 0)
            {
                SetState(NetworkState.ERROR);
                return;
            }

            // CONNECTED comes before the receiver starts, so a link dropped at once ends DISCONNECTED.
            SetState(NetworkState.CONNECTED);
            var receiver = new Thread(Receive);
            receiver.IsBackground = true;
            receiver.Name = "PomeloClient " + where;
            receiver.Start(stream);
            Invoke(callback);
        }

        /// <summary>
        /// Sends the handshake with the user object (null for the gate); the server's reply body is
        /// handed to the callback.
        /// </summary>
        public void connect(JsonObject user, Action<JsonObject> handshakeCallback)
        {
            CaptureContext();
            lock (_lock)
            {
                _handshakeCallback = handshakeCallback;
            }
            if (!Send(Framing.HandshakeMessage(user)))
            {
                UnityEngine.Debug.LogError("PomeloClient: connect on a client that is not connected");
            }
        }

        /// <summary>
        /// Sends a request and returns its id; the reply with that id goes to the action. A request
        /// that can't be sent gets no reply (the game times it out).
        /// </summary>
        public uint request(string route, JsonObject msg, Action<JsonObject> action)
        {
            CaptureContext();
            uint id;
            lock (_lock)
            {
                id = ++_lastId;
                if (id == 0)
                {
                    id = ++_lastId;
                }
                if (action != null)
                {
                    _pending[id] = action;
                }
            }
            Send(Framing.RequestMessage(id, route, msg));
            return id;
        }

        public void notify(string route, JsonObject msg)
        {
            CaptureContext();
            Send(Framing.NotifyMessage(route, msg));
        }

        /// <summary>
        /// Adds a handler for the pushes of a route; the same handler is kept once per route.
        /// </summary>
        public void on(string route, Action<JsonObject> action)
        {
            CaptureContext();
            lock (_lock)
            {
                List<Action<JsonObject>> list;
                if (!_handlers.TryGetValue(route, out list))
                {
                    list = new List<Action<JsonObject>>();
                    _handlers.Add(route, list);
                }
                if (!list.Contains(action))
                {
                    list.Add(action);
                }
            }
        }

        public void clearOnEvents()
        {
            lock (_lock)
            {
                _handlers.Clear();
            }
        }

        /// <summary>
        /// Closes the connection; a client that was connected or connecting raises DISCONNECTED.
        /// Replies still owed are forgotten.
        /// </summary>
        public void disconnect()
        {
            bool wasOpen;
            lock (_lock)
            {
                wasOpen = !_closing && (_state == NetworkState.CONNECTED || _state == NetworkState.CONNECTING);
                _closing = true;
                CloseLocked();
            }
            if (wasOpen)
            {
                SetState(NetworkState.DISCONNECTED);
            }
        }

        /// <summary>
        /// Closes the connection without any state event; the client can't be used again.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                _closing = true;
                _disposed = true;
                CloseLocked();
                _state = NetworkState.CLOSED;
            }
        }

        /// <summary>
        /// The socket errors seen since the last call, each a SocketException whose ErrorCode is the
        /// Windows (Winsock) code: 10061 refused, 10060 timed out, 10051 network unreachable, 10065
        /// host unreachable, 10053 link dropped.
        /// </summary>
        public Exception[] GetUnhandleExceptions()
        {
            lock (_lock)
            {
                var result = _exceptions.ToArray();
                _exceptions.Clear();
                return result;
            }
        }

        void CaptureContext()
        {
            var context = SynchronizationContext.Current;
            if (context != null)
            {
                s_mainContext = context;
                if (_context == null)
                {
                    _context = context;
                }
            }
        }

        static IPAddress Resolve(string host)
        {
            IPAddress address;
            if (IPAddress.TryParse(host, out address))
            {
                return address;
            }
            var addresses = Dns.GetHostAddresses(host);
            if (addresses.Length == 0)
            {
                throw new SocketException((int)SocketError.HostNotFound);
            }
            return addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses[0];
        }

        /// <summary>
        /// SocketError's values are the Winsock codes; the ways a link goes down are all reported as
        /// 10053 (connection aborted), which the game treats as a network fault.
        /// </summary>
        static int WindowsCode(SocketError error)
        {
            switch (error)
            {
                case SocketError.ConnectionAborted:
                case SocketError.ConnectionReset:
                case SocketError.Shutdown:
                case SocketError.NotConnected:
                case SocketError.Disconnecting:
                case SocketError.OperationAborted:
                    return (int)SocketError.ConnectionAborted;
                default:
                    return (int)error;
            }
        }

        bool Send(JsonObject message)
        {
            NetworkStream stream;
            lock (_lock)
            {
                stream = _closing ? null : _stream;
            }
            if (stream == null)
            {
                return false;
            }
            try
            {
                lock (_sendLock)
                {
                    Framing.Write(stream, message);
                }
                return true;
            }
            catch (Exception e)
            {
                if (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                    Dropped(stream, e);
                    return false;
                }
                throw;
            }
        }

        void Receive(object state)
        {
            var stream = (NetworkStream)state;
            Exception error = null;
            try
            {
                while (true)
                {
                    var message = Framing.Read(stream);
                    if (message == null)
                    {
                        break;
                    }
                    Dispatch(message);
                }
            }
            catch (Exception e)
            {
                error = e;
            }
            Dropped(stream, error);
        }

        /// <summary>
        /// The link went down under us (not by disconnect or Dispose): the error is kept as 10053 (or
        /// the socket's own code) and DISCONNECTED is raised once.
        /// </summary>
        void Dropped(NetworkStream stream, Exception error)
        {
            lock (_lock)
            {
                if (_closing || stream != _stream)
                {
                    return;
                }
                _closing = true;
                var socketError = error as SocketException ?? (error != null ? error.InnerException as SocketException : null);
                var code = socketError != null ? WindowsCode(socketError.SocketErrorCode) : (int)SocketError.ConnectionAborted;
                _exceptions.Add(new WinsockException(code, error != null ? error.Message : "closed by the server"));
                CloseLocked();
            }
            SetState(NetworkState.DISCONNECTED);
        }

        void CloseLocked()
        {
            if (_stream != null)
            {
                _stream.Dispose();
            }
            else if (_socket != null)
            {
                _socket.Dispose();
            }
            _stream = null;
            _socket = null;
            _pending.Clear();
            _handshakeCallback = null;
        }

        void Dispatch(JsonObject message)
        {
            var type = Framing.TypeOf(message);
            var body = Framing.BodyOf(message) ?? new JsonObject();
            if (type == Framing.Handshake)
            {
                Action<JsonObject> callback;
                lock (_lock)
                {
                    callback = _handshakeCallback;
                    _handshakeCallback = null;
                }
                if (callback != null)
                {
                    Deliver(() => callback(body));
                }
            }
            else if (type == Framing.Response)
            {
                var id = Framing.IdOf(message);
                Action<JsonObject> action;
                lock (_lock)
                {
                    if (_pending.TryGetValue(id, out action))
                    {
                        _pending.Remove(id);
                    }
                }
                if (action != null)
                {
                    Deliver(() => action(body));
                }
            }
            else if (type == Framing.Push)
            {
                var route = Framing.RouteOf(message);
                if (!body.ContainsKey("__route"))
                {
                    body.Add("__route", route);
                }
                // The handlers are looked up when the push is delivered, so those added by a handshake
                // callback delivered just before it are found.
                Deliver(() => Push(route, body));
            }
            else
            {
                UnityEngine.Debug.LogError("PomeloClient: unknown message " + message);
            }
        }

        void Push(string route, JsonObject body)
        {
            Action<JsonObject>[] handlers;
            lock (_lock)
            {
                List<Action<JsonObject>> list;
                if (route == null || !_handlers.TryGetValue(route, out list))
                {
                    return;
                }
                handlers = list.ToArray();
            }
            foreach (var handler in handlers)
            {
                handler(body);
            }
        }

        void Deliver(Action action)
        {
            var context = _context ?? s_mainContext;
            if (context != null)
            {
                context.Post(state => action(), null);
            }
            else
            {
                Invoke(action);
            }
        }

        void SetState(NetworkState state)
        {
            lock (_lock)
            {
                if (_state == state)
                {
                    return;
                }
                _state = state;
            }
            var handler = NetWorkStateChangedEvent;
            if (handler != null)
            {
                Invoke(() => handler(state));
            }
        }

        /// <summary>
        /// Runs a callback off the main thread; an exception is logged, as Unity logs what a
        /// thread throws.
        /// </summary>
        static void Invoke(Action action)
        {
            if (action == null)
            {
                return;
            }
            try
            {
                action();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }

    /// <summary>
    /// A SocketException whose ErrorCode is the Winsock code, as on Windows; .NET on other systems
    /// gives the native errno there (111 for a refused connection instead of 10061).
    /// </summary>
    sealed class WinsockException : SocketException
    {
        readonly int _code;
        readonly string _where;

        public WinsockException(int code, string where) : base(code)
        {
            _code = code;
            _where = where;
        }

        public override int ErrorCode
        {
            get
            {
                return _code;
            }
        }

        public override string Message
        {
            get
            {
                return base.Message + " (" + _where + ")";
            }
        }

        public override string ToString()
        {
            return typeof(SocketException).FullName + " (" + _code + "): " + Message;
        }
    }
}
