// Stand-in for the Gotye voice chat SDK's API: there is no voice service and no microphone here, so
// it keeps the sign-in, the room, the recording and the playback as plain state and answers each
// call as the SDK would: the call returns a status, and its callbacks are queued and delivered to
// the listeners on the main thread when the game pumps MainLoop. Recording and playback lengths are
// measured on a clock. Other clients are not reachable; the host hands in their messages with
// Receive. Each call is printed as a "[Gotye]" line.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace gotye
{
    public class GotyeAPI
    {
        /// <summary>
        /// A recording shorter than this, in milliseconds, is refused as too short.
        /// </summary>
        const int MinTalkDuration = 1000;

        static GotyeAPI s_instance;

        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly object _lock = new object();
        readonly Queue<Action> _callbacks = new Queue<Action>();
        readonly List<GotyeListener> _listeners = new List<GotyeListener>();
        readonly List<GotyeMessage> _sent = new List<GotyeMessage>();
        GotyeUser _user;
        GotyeRoom _room;
        GotyeChatTarget _talkTarget;
        bool _talkRealtime;
        long _talkStart;
        int _talkMaxDuration;
        GotyeMessage _playing;
        long _playStart;
        int _playReported;

        public static GotyeAPI GetInstance()
        {
            if (s_instance == null)
                s_instance = new GotyeAPI();
            return s_instance;
        }

        /// <summary>
        /// For the host: forgets the instance with its sign-in, room, listeners and queued callbacks.
        /// </summary>
        public static void Reset()
        {
            s_instance = null;
        }

        /// <summary>
        /// The signed-in user; null when signed out.
        /// </summary>
        public GotyeUser LoginUser
        {
            get { return _user; }
        }

        /// <summary>
        /// The room entered; null when in none.
        /// </summary>
        public GotyeRoom Room
        {
            get { return _room; }
        }

        public bool IsTalking
        {
            get { return _talkTarget != null; }
        }

        /// <summary>
        /// The message being played; null when none.
        /// </summary>
        public GotyeMessage PlayingMessage
        {
            get { return _playing; }
        }

        /// <summary>
        /// The messages sent with SendMessage, in order.
        /// </summary>
        public ReadOnlyCollection<GotyeMessage> SentMessages
        {
            get { return _sent.AsReadOnly(); }
        }

        public GotyeStatusCode Init(string appKey, string packageName)
        {
            Print("Init " + appKey + " " + packageName);
            return GotyeStatusCode.CodeOK;
        }

        public GotyeStatusCode AddListener(GotyeListener listener)
        {
            if (listener == null)
                return GotyeStatusCode.CodeInvalidArgument;
            if (!_listeners.Contains(listener))
                _listeners.Add(listener);
            Print("AddListener " + listener.GetType().Name);
            return GotyeStatusCode.CodeOK;
        }

        public GotyeStatusCode RemoveListener(GotyeListener listener)
        {
            _listeners.Remove(listener);
            Print("RemoveListener " + (listener == null ? "null" : listener.GetType().Name));
            return GotyeStatusCode.CodeOK;
        }

        public GotyeStatusCode Login(string username, string password)
        {
            if (string.IsNullOrEmpty(username))
                return Refuse("Login", GotyeStatusCode.CodeInvalidArgument);
            var user = new GotyeUser(username);
            _user = user;
            Print("Login " + username);
            Queue<LoginListener>(l => l.onLogin(GotyeStatusCode.CodeOK, user));
            return GotyeStatusCode.CodeWaitingCallback;
        }

        /// <summary>
        /// Signing out drops the room and the recording, and stops the playback.
        /// </summary>
        public GotyeStatusCode Logout()
        {
            if (_user == null)
                return Refuse("Logout", GotyeStatusCode.CodeNotLoginYet);
            Print("Logout " + _user.Name);
            if (_room != null)
                CancelTalk(_room);
            if (_playing != null)
                StopPlaying();
            _user = null;
            _room = null;
            _talkTarget = null;
            Queue<LoginListener>(l => l.onLogout(GotyeStatusCode.CodeOK));
            return GotyeStatusCode.CodeWaitingCallback;
        }

        /// <summary>
        /// One room at a time: entering another leaves the one before.
        /// </summary>
        public GotyeStatusCode EnterRoom(GotyeRoom room)
        {
            if (room == null)
                return Refuse("EnterRoom", GotyeStatusCode.CodeInvalidArgument);
            if (_user == null)
                return Refuse("EnterRoom " + room.ID, GotyeStatusCode.CodeNotLoginYet);
            var old = _room;
            if (old != null && old.ID != room.ID)
            {
                CancelTalk(old);
                Queue<RoomListener>(l => l.onLeaveRoom(GotyeStatusCode.CodeOK, old));
            }
            _room = room;
            Print("EnterRoom " + room.ID);
            Queue<RoomListener>(l => l.onEnterRoom(GotyeStatusCode.CodeOK, room));
            return GotyeStatusCode.CodeWaitingCallback;
        }

        public GotyeStatusCode LeaveRoom(GotyeRoom room)
        {
            if (room == null)
                return Refuse("LeaveRoom", GotyeStatusCode.CodeInvalidArgument);
            if (_room == null || _room.ID != room.ID)
                return Refuse("LeaveRoom " + room.ID, GotyeStatusCode.CodeNotInRoom);
            CancelTalk(_room);
            _room = null;
            Print("LeaveRoom " + room.ID);
            Queue<RoomListener>(l => l.onLeaveRoom(GotyeStatusCode.CodeOK, room));
            return GotyeStatusCode.CodeWaitingCallback;
        }

        /// <summary>
        /// Starts recording a message to the target (a room must be entered); it stops with StopTalk
        /// or by itself after maxDuration milliseconds (none when not positive).
        /// </summary>
        public GotyeStatusCode StartTalk(GotyeChatTarget target, GotyeWhineMode mode, bool realtime, int maxDuration)
        {
            if (_user == null)
                return Refuse("StartTalk", GotyeStatusCode.CodeNotLoginYet);
            if (target == null)
                return Refuse("StartTalk", GotyeStatusCode.CodeInvalidArgument);
            if (target is GotyeRoom && (_room == null || _room.ID != target.ID))
                return Refuse("StartTalk " + target, GotyeStatusCode.CodeNotInRoom);
            if (_talkTarget != null)
                return Refuse("StartTalk " + target, GotyeStatusCode.CodeRecorderBusy);
            _talkTarget = target;
            _talkRealtime = realtime;
            _talkStart = _clock.ElapsedMilliseconds;
            _talkMaxDuration = maxDuration;
            Print("StartTalk " + target + " mode " + mode + (realtime ? " realtime" : string.Empty) + " max " + maxDuration + " ms");
            Queue<ChatListener>(l => l.onStartTalk(GotyeStatusCode.CodeOK, target, realtime));
            return GotyeStatusCode.CodeOK;
        }

        public GotyeStatusCode StopTalk()
        {
            if (_talkTarget == null)
                return Refuse("StopTalk", GotyeStatusCode.CodeNotRecording);
            var duration = (int)(_clock.ElapsedMilliseconds - _talkStart);
            if (_talkMaxDuration > 0)
                duration = Math.Min(duration, _talkMaxDuration);
            FinishTalk(duration);
            return GotyeStatusCode.CodeOK;
        }

        public GotyeStatusCode SendMessage(GotyeMessage message)
        {
            if (_user == null)
                return Refuse("SendMessage", GotyeStatusCode.CodeNotLoginYet);
            if (message == null)
                return Refuse("SendMessage", GotyeStatusCode.CodeInvalidArgument);
            _sent.Add(message);
            Print("SendMessage " + message);
            Queue<ChatListener>(l => l.onSendMessage(GotyeStatusCode.CodeOK, message));
            return GotyeStatusCode.CodeWaitingCallback;
        }

        /// <summary>
        /// For the host: a message from another client arrives. It reaches this client only when
        /// signed in and, for a room message, in that room; a message with no receiver goes to the
        /// room entered.
        /// </summary>
        public void Receive(GotyeMessage message)
        {
            if (message.Receiver == null)
                message.Receiver = _room;
            var room = message.Receiver as GotyeRoom;
            if (_user == null || room != null && (_room == null || _room.ID != room.ID))
            {
                Print("Receive " + message + " dropped: " + (_user == null ? "not signed in" : "not in that room"));
                return;
            }
            Print("Receive " + message);
            Queue<ChatListener>(l => l.onReceiveMessage(message));
        }

        public GotyeStatusCode DownloadMediaInMessage(GotyeMessage message)
        {
            if (message == null || message.Media == null)
                return Refuse("DownloadMediaInMessage", GotyeStatusCode.CodeInvalidArgument);
            Print("DownloadMediaInMessage " + message);
            Queue<ChatListener>(l => l.onDownloadMediaInMessage(GotyeStatusCode.CodeOK, message));
            return GotyeStatusCode.CodeWaitingCallback;
        }

        /// <summary>
        /// Plays the message's media for its duration; a message still playing is stopped first.
        /// </summary>
        public GotyeStatusCode PlayMessage(GotyeMessage message)
        {
            if (message == null || message.Media == null)
                return Refuse("PlayMessage", GotyeStatusCode.CodeInvalidArgument);
            if (_playing != null)
                StopPlaying();
            _playing = message;
            _playStart = _clock.ElapsedMilliseconds;
            _playReported = 0;
            Print("PlayMessage " + message);
            Queue<PlayListener>(l => l.onPlayStart(GotyeStatusCode.CodeOK, message));
            return GotyeStatusCode.CodeOK;
        }

        /// <summary>
        /// Called each frame by the game: ends a recording that reached its limit, reports the
        /// playback position each second and its end, then delivers the queued callbacks.
        /// </summary>
        public void MainLoop()
        {
            var now = _clock.ElapsedMilliseconds;
            if (_talkTarget != null && _talkMaxDuration > 0 && now - _talkStart >= _talkMaxDuration)
                FinishTalk(_talkMaxDuration);
            if (_playing != null)
            {
                var position = (int)(now - _playStart);
                if (position >= _playing.Media.Duration)
                {
                    StopPlaying();
                }
                else if (position / 1000 > _playReported)
                {
                    _playReported = position / 1000;
                    Queue<PlayListener>(l => l.onPlaying(GotyeStatusCode.CodeOK, position));
                }
            }
            List<Action> due;
            lock (_lock)
            {
                due = _callbacks.ToList();
                _callbacks.Clear();
            }
            foreach (var callback in due)
                callback();
        }

        void FinishTalk(int duration)
        {
            var target = _talkTarget;
            var realtime = _talkRealtime;
            _talkTarget = null;
            if (duration < MinTalkDuration)
            {
                Print("StopTalk " + duration + " ms: too short");
                Queue<ChatListener>(l => l.onStopTalk(GotyeStatusCode.CodeVoiceTooShort, realtime, null));
                return;
            }
            var message = new GotyeMessage
            {
                Type = GotyeMessageType.Audio,
                Sender = _user,
                Receiver = target,
                Media = new GotyeMedia { Duration = duration },
            };
            Print("StopTalk " + duration + " ms");
            Queue<ChatListener>(l => l.onStopTalk(GotyeStatusCode.CodeOK, realtime, message));
        }

        void CancelTalk(GotyeRoom room)
        {
            if (_talkTarget is GotyeRoom && _talkTarget.ID == room.ID)
            {
                _talkTarget = null;
                Print("StopTalk: left the room, recording dropped");
            }
        }

        void StopPlaying()
        {
            Print("PlayStop " + _playing);
            _playing = null;
            Queue<PlayListener>(l => l.onPlayStop());
        }

        GotyeStatusCode Refuse(string call, GotyeStatusCode code)
        {
            Print(call + ": " + code);
            return code;
        }

        /// <summary>
        /// Queues a callback for every listener of that kind that is registered, and still alive,
        /// when it is delivered.
        /// </summary>
        void Queue<T>(Action<T> call) where T : class, GotyeListener
        {
            lock (_lock)
            {
                _callbacks.Enqueue(() =>
                {
                    foreach (var listener in _listeners.OfType<T>().ToList())
                    {
                        var unityObject = listener as UnityEngine.Object;
                        if (!ReferenceEquals(unityObject, null) && !unityObject)
                            continue;
                        EngineHost.Run(() => call(listener));
                    }
                });
            }
        }

        static void Print(string line)
        {
            Console.WriteLine("[Gotye] " + line);
        }
    }
}
