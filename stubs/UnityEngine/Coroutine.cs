// Stand-in for Unity's coroutines and yield instructions: null and numbers wait a frame,
// WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, a nested IEnumerator or Coroutine runs to
// its end first, and a CustomYieldInstruction (WWW, AsyncOperation) waits while it keeps waiting.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            Frame,
            EndOfFrame,
            FixedUpdate,
        }

        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        Wait _wait;
        float _resumeTime;
        int _stepFrame;
        Func<bool> _waitWhile;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            _stack.Push(routine);
        }

        internal MonoBehaviour Owner { get; private set; }

        internal bool Done { get; private set; }

        internal void Stop()
        {
            Done = true;
            EngineHost.Finished(this);
        }

        internal bool CanResume(Wait kind)
        {
            if (kind != _wait)
                return false;
            if (kind == Wait.Frame && (_stepFrame == Time.frameCount || Time.time < _resumeTime))
                return false;
            return _waitWhile == null || !_waitWhile();
        }

        internal void Step()
        {
            _stepFrame = Time.frameCount;
            while (!Done)
            {
                if (Owner == null)
                {
                    Stop();
                    return;
                }
                if (_stack.Count == 0)
                {
                    Stop();
                    return;
                }
                var top = _stack.Peek();
                bool moved = false;
                EngineHost.Run(() => moved = top.MoveNext());
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                var current = top.Current;
                _wait = Wait.Frame;
                _resumeTime = 0;
                _waitWhile = null;
                if (current is IEnumerator && !(current is CustomYieldInstruction))
                {
                    _stack.Push((IEnumerator)current);
                    continue;
                }
                if (current is WaitForSeconds)
                    _resumeTime = Time.time + ((WaitForSeconds)current).Seconds;
                else if (current is WaitForEndOfFrame)
                    _wait = Wait.EndOfFrame;
                else if (current is WaitForFixedUpdate)
                    _wait = Wait.FixedUpdate;
                else if (current is Coroutine)
                    _waitWhile = () => !((Coroutine)current).Done;
                else if (current is CustomYieldInstruction)
                    _waitWhile = () => ((CustomYieldInstruction)current).keepWaiting;
                return;
            }
        }
    }
}
