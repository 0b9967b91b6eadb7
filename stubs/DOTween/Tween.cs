// Stand-in for DOTween's tweens (DG.Tweening.Tween, Tweener, TweenCallback, Ease, RotateMode and
// DG.Tweening.Core.TweenerCore, DOGetter, DOSetter): a tween changes its target's value over time,
// ticked once a frame by the engine stand-in's loop, with ease, delay, From, relative values, start
// and complete callbacks, pause, play, kill and auto-kill.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        // The default ease of a new tween, as in the library; src does not name it.
        OutQuad,
        InCubic,
        OutCubic,
        InQuart,
        OutQuart,
        InExpo,
        OutBack
    }

    public enum RotateMode
    {
        /// <summary>
        /// The end value is added to the start rotation around the local axes, so -720 on z makes
        /// two full turns.
        /// </summary>
        LocalAxisAdd
    }

    /// <summary>
    /// A tween starts on the first tick of the loop after it is created (EngineHost.Updating, which
    /// runs after the behaviours' Update), or on the first tick after its delay: only then does it
    /// read its start value and call OnStart. It is playing from creation.
    /// </summary>
    public abstract class Tween
    {
        internal object Target;
        internal float Duration;
        internal float Delay;
        internal Ease EaseType = Ease.OutQuad;
        internal AnimationCurve Curve;
        internal bool AutoKill = true;
        internal TweenCallback StartCallback;
        internal TweenCallback CompleteCallback;
        internal bool Active = true;
        internal bool Playing = true;
        internal bool Started;
        internal bool Completed;
        float _waited;
        float _elapsed;

        internal bool IsRunning
        {
            get { return Active && Playing && !Completed; }
        }

        /// <summary>
        /// Reads the start value and works out where the tween goes from and to.
        /// </summary>
        internal abstract void Startup();

        /// <summary>
        /// Writes the value at the eased position (0 is the start, 1 the end; eases may overshoot).
        /// </summary>
        internal abstract void Apply(float position);

        internal float Position(float time)
        {
            if (Curve != null)
            {
                // The curve's own time span is stretched over the tween's duration.
                var span = Curve.keys.Length == 0 ? 0 : Curve.keys.Max(k => k.time);
                return Curve.Evaluate(time * span);
            }
            return Eases.Evaluate(EaseType, time);
        }

        internal void Tick(float deltaTime)
        {
            if (!Active)
                return;
            var unityTarget = Target as UnityEngine.Object;
            if (!ReferenceEquals(unityTarget, null) && !unityTarget)
            {
                Active = false;
                return;
            }
            if (!Playing || Completed)
                return;
            if (_waited < Delay)
            {
                _waited += deltaTime;
                if (_waited < Delay)
                    return;
                deltaTime = _waited - Delay;
            }
            if (!Started && !Begin())
                return;
            _elapsed = Math.Min(_elapsed + deltaTime, Duration);
            var done = _elapsed >= Duration;
            if (!Safely(() => Apply(Position(done ? 1 : _elapsed / Duration))))
                return;
            if (done)
                Finish();
        }

        bool Begin()
        {
            Started = true;
            if (!Safely(Startup))
                return false;
            if (StartCallback != null)
                EngineHost.Run(() => StartCallback());
            return Active;
        }

        void Finish()
        {
            Completed = true;
            if (CompleteCallback != null)
                EngineHost.Run(() => CompleteCallback());
            if (AutoKill)
                Active = false;
        }

        /// <summary>
        /// Kills the tween; when complete is set, it first jumps to its end and calls OnComplete.
        /// </summary>
        internal void KillTween(bool complete)
        {
            if (!Active)
                return;
            if (complete && !Completed && (Started || Begin()) && Active && Safely(() => Apply(Position(1))))
                Finish();
            Active = false;
        }

        /// <summary>
        /// A getter or setter that throws (its object gone, say) kills the tween with a warning,
        /// as the library's safe mode does.
        /// </summary>
        bool Safely(Action step)
        {
            try
            {
                step();
                return true;
            }
            catch (Exception e)
            {
                Active = false;
                Debug.LogWarning("DOTween: a tween was killed because its value could not be read or written: " + e.Message);
                return false;
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal bool IsFrom;
        internal bool IsRelative;

        /// <summary>
        /// Turns the tween into a From tween now: the current value becomes the end, and the target
        /// jumps to the given value.
        /// </summary>
        internal abstract void MakeFrom();

        internal abstract void RelativeChanged();
    }

    /// <summary>
    /// Every tween: runs the tweens once a frame from the engine loop, and finds them by target.
    /// </summary>
    internal static class TweenManager
    {
        static readonly List<Tween> s_tweens = new List<Tween>();

        static TweenManager()
        {
            EngineHost.Updating += Update;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            s_tweens.Add(tween);
            return tween;
        }

        internal static List<Tween> WithTarget(object target)
        {
            if (ReferenceEquals(target, null))
                return new List<Tween>();
            return s_tweens.Where(t => t.Active && t.Target != null && (ReferenceEquals(t.Target, target) || t.Target.Equals(target))).ToList();
        }

        static void Update()
        {
            var deltaTime = Time.deltaTime;
            foreach (var tween in s_tweens.ToList())
                tween.Tick(deltaTime);
            s_tweens.RemoveAll(t => !t.Active);
        }
    }

    internal static class Eases
    {
        const float Overshoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutQuad:
                    return 1 - (1 - t) * (1 - t);
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InQuart:
                    return t * t * t * t;
                case Ease.OutQuart:
                    return 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t);
                case Ease.InExpo:
                    return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutBack:
                    var u = t - 1;
                    return u * u * ((Overshoot + 1) * u + Overshoot) + 1;
                default:
                    return t;
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<T>();

    public delegate void DOSetter<T>(T pNewValue);

    /// <summary>
    /// A tween of a value of type T1 (what the getter and setter handle), worked out as T2 (the
    /// type of the end value). TPlugOptions only names the kind of value.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly DOGetter<T1> _getter;
        readonly DOSetter<T1> _setter;
        readonly TweenPlugin<T1, T2> _plugin;
        readonly T2 _endValue;
        T2 _base;
        bool _hasBase;
        T2 _from;
        T2 _to;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, TweenPlugin<T1, T2> plugin, object target)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _plugin = plugin;
            Duration = Math.Max(duration, 0);
            Target = target;
        }

        internal override void Startup()
        {
            if (!_hasBase)
            {
                _base = _plugin.Read(_getter());
                _hasBase = true;
            }
            Resolve();
        }

        void Resolve()
        {
            var given = IsRelative ? _plugin.Add(_base, _endValue) : _endValue;
            _from = IsFrom ? given : _base;
            _to = IsFrom ? _base : given;
        }

        internal override void Apply(float position)
        {
            _setter(_plugin.Evaluate(_from, _to, position, _getter));
        }

        internal override void MakeFrom()
        {
            IsFrom = true;
            _base = _plugin.Read(_getter());
            _hasBase = true;
            Resolve();
            Apply(Position(0));
        }

        internal override void RelativeChanged()
        {
            if (!IsFrom)
                return;
            Resolve();
            Apply(Position(0));
        }
    }
}
