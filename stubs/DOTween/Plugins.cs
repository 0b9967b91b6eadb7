// Stand-in for DOTween's value plugins and their option types (DG.Tweening.Plugins.Options): how
// each kind of value goes from its start to its end, and the placeholder types that make the
// namespaces named only in using lines (DG.Tweening.Plugins, DG.Tweening.Core.Easing) exist.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// How a tween reads its target's value, adds a relative end to it, and works out the value at
    /// an eased position between start and end.
    /// </summary>
    internal abstract class TweenPlugin<T1, T2>
    {
        public abstract T2 Read(T1 value);

        public abstract T2 Add(T2 a, T2 b);

        /// <summary>
        /// The getter is there for the plugins that change only part of the current value.
        /// </summary>
        public abstract T1 Evaluate(T2 from, T2 to, float position, DOGetter<T1> getter);
    }

    internal sealed class FloatPlugin : TweenPlugin<float, float>
    {
        public override float Read(float value)
        {
            return value;
        }

        public override float Add(float a, float b)
        {
            return a + b;
        }

        public override float Evaluate(float from, float to, float position, DOGetter<float> getter)
        {
            return from + (to - from) * position;
        }
    }

    internal sealed class IntPlugin : TweenPlugin<int, int>
    {
        public override int Read(int value)
        {
            return value;
        }

        public override int Add(int a, int b)
        {
            return a + b;
        }

        public override int Evaluate(int from, int to, float position, DOGetter<int> getter)
        {
            return (int)Math.Round(from + ((double)to - from) * position);
        }
    }

    internal sealed class LongPlugin : TweenPlugin<long, long>
    {
        public override long Read(long value)
        {
            return value;
        }

        public override long Add(long a, long b)
        {
            return a + b;
        }

        public override long Evaluate(long from, long to, float position, DOGetter<long> getter)
        {
            return (long)Math.Round(from + ((double)to - from) * position);
        }
    }

    internal sealed class ColorPlugin : TweenPlugin<Color, Color>
    {
        public override Color Read(Color value)
        {
            return value;
        }

        public override Color Add(Color a, Color b)
        {
            return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        }

        public override Color Evaluate(Color from, Color to, float position, DOGetter<Color> getter)
        {
            return new Color(
                from.r + (to.r - from.r) * position,
                from.g + (to.g - from.g) * position,
                from.b + (to.b - from.b) * position,
                from.a + (to.a - from.a) * position);
        }
    }

    internal enum AxisConstraint
    {
        None,
        X,
        Y
    }

    /// <summary>
    /// Positions and scales. With an axis constraint only that axis changes, and the others keep
    /// what the target has at each step (so an X and a Y tween can move one object together).
    /// </summary>
    internal sealed class VectorPlugin : TweenPlugin<Vector3, Vector3>
    {
        readonly AxisConstraint _axis;
        readonly bool _snapping;

        public VectorPlugin(AxisConstraint axis, bool snapping)
        {
            _axis = axis;
            _snapping = snapping;
        }

        public override Vector3 Read(Vector3 value)
        {
            return value;
        }

        public override Vector3 Add(Vector3 a, Vector3 b)
        {
            return a + b;
        }

        public override Vector3 Evaluate(Vector3 from, Vector3 to, float position, DOGetter<Vector3> getter)
        {
            var value = from + (to - from) * position;
            if (_axis != AxisConstraint.None)
            {
                var current = getter();
                if (_axis == AxisConstraint.X)
                    current.x = value.x;
                else
                    current.y = value.y;
                value = current;
            }
            return _snapping ? Snap(value) : value;
        }

        internal static Vector3 Snap(Vector3 v)
        {
            return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
        }
    }

    /// <summary>
    /// RotateMode.LocalAxisAdd: the angles go from zero to the end value and are applied on top of
    /// the rotation the target had when the tween started.
    /// </summary>
    internal sealed class RotateAddPlugin : TweenPlugin<Quaternion, Vector3>
    {
        Quaternion _start = Quaternion.identity;

        public override Vector3 Read(Quaternion value)
        {
            _start = value;
            return Vector3.zero;
        }

        public override Vector3 Add(Vector3 a, Vector3 b)
        {
            return a + b;
        }

        public override Quaternion Evaluate(Vector3 from, Vector3 to, float position, DOGetter<Quaternion> getter)
        {
            return _start * Quaternion.Euler(from + (to - from) * position);
        }
    }

    /// <summary>
    /// A punch: the end value is the punch offset; the target swings towards it and back
    /// (elasticity sets how far it swings past the start, vibrato how many times), dying down, and
    /// ends where it started.
    /// </summary>
    internal sealed class PunchPlugin : TweenPlugin<Vector3, Vector3>
    {
        readonly int _vibrato;
        readonly float _elasticity;
        readonly bool _snapping;

        public PunchPlugin(int vibrato, float elasticity, bool snapping)
        {
            _vibrato = Math.Max(vibrato, 1);
            _elasticity = Mathf.Clamp01(elasticity);
            _snapping = snapping;
        }

        public override Vector3 Read(Vector3 value)
        {
            return value;
        }

        public override Vector3 Add(Vector3 a, Vector3 b)
        {
            return a + b;
        }

        public override Vector3 Evaluate(Vector3 from, Vector3 to, float position, DOGetter<Vector3> getter)
        {
            if (position >= 1)
                return from;
            var wave = (float)Math.Sin(position * _vibrato * Math.PI);
            if (wave < 0)
                wave *= _elasticity;
            var value = from + to * (wave * (1 - position));
            return _snapping ? VectorPlugin.Snap(value) : value;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    // Each names, as TweenerCore's third type argument, the kind of value a tween handles; src
    // reads nothing from them.
    public struct FloatOptions
    {
    }

    public struct ColorOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct QuaternionOptions
    {
    }

    public struct NoOptions
    {
    }
}

namespace DG.Tweening.Plugins
{
    // src names this namespace only in a using line (DOTweenHelper.cs). A referenced assembly shows
    // a namespace only through a type declared in it, so this placeholder keeps that line valid.
    internal static class PluginsPlaceholder
    {
    }
}

namespace DG.Tweening.Core.Easing
{
    // src names this namespace only in a using line (UIRecordSign.cs). A referenced assembly shows
    // a namespace only through a type declared in it, so this placeholder keeps that line valid.
    internal static class EasingPlaceholder
    {
    }
}
