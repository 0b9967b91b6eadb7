// Stand-in for DOTween's entry points (DG.Tweening.DOTween, ShortcutExtensions,
// TweenSettingsExtensions, TweenExtensions): creating tweens of values and of Transforms, setting
// them up in chains, and controlling them.
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, new FloatPlugin(), null));
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration, new IntPlugin(), null));
        }

        public static TweenerCore<long, long, NoOptions> To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<long, long, NoOptions>(getter, setter, endValue, duration, new LongPlugin(), null));
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, new ColorPlugin(), null));
        }

        /// <summary>
        /// A "virtual" tween: no value is read; the setter gets the values from start to end.
        /// </summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return To(() => startValue, setter, endValue, duration);
        }

        /// <summary>
        /// Whether a live tween has this target; with alsoCheckIfIsPlaying, one that is also playing.
        /// </summary>
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            return TweenManager.WithTarget(targetOrId).Any(t => !alsoCheckIfIsPlaying || t.IsRunning);
        }
    }

    /// <summary>
    /// Tweens of a Transform have it as target: DOKill, DOPlay and IsTweening find them by it, and
    /// they die when it is destroyed. Moves and scales are local except DOMove (world position).
    /// </summary>
    public static class ShortcutExtensions
    {
        static TweenerCore<Vector3, Vector3, VectorOptions> Vector(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            Vector3 endValue, float duration, AxisConstraint axis, bool snapping)
        {
            return TweenManager.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration,
                new VectorPlugin(axis, snapping), target));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, v => target.position = v, endValue, duration, AxisConstraint.None, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, AxisConstraint.None, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, new Vector3(endValue, 0, 0), duration,
                AxisConstraint.X, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0, endValue, 0), duration,
                AxisConstraint.Y, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration, AxisConstraint.None, false);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, Vector3.one * endValue, duration);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return TweenManager.Add(new TweenerCore<Quaternion, Vector3, QuaternionOptions>(() => target.localRotation, q => target.localRotation = q,
                endValue, duration, new RotateAddPlugin(), target));
        }

        /// <summary>
        /// Shakes the local position by punch and brings it back to where it was.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            return TweenManager.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.localPosition, v => target.localPosition = v,
                punch, duration, new PunchPlugin(vibrato, elasticity, snapping), target));
        }

        /// <summary>
        /// Kills the tweens whose target is this component (jumping each to its end first when
        /// complete is set) and tells how many.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            var tweens = TweenManager.WithTarget(target);
            foreach (var tween in tweens)
                tween.KillTween(complete);
            return tweens.Count;
        }

        /// <summary>
        /// Resumes the paused tweens whose target is this component and tells how many.
        /// </summary>
        public static int DOPlay(this Component target)
        {
            var paused = TweenManager.WithTarget(target).Where(t => !t.Playing && !t.Completed).ToList();
            foreach (var tween in paused)
                tween.Playing = true;
            return paused.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease;
            t.Curve = null;
            return t;
        }

        /// <summary>
        /// The curve gives the eased position; its time span is stretched over the duration. A
        /// null curve leaves the ease as it was.
        /// </summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (animCurve != null)
                t.Curve = animCurve;
            return t;
        }

        /// <summary>
        /// Seconds to wait before starting; the start value is read after the wait.
        /// </summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.Started)
                t.Delay = delay;
            return t;
        }

        /// <summary>
        /// The end value is added to the start value (for a From tween, the value it comes from).
        /// </summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tweener
        {
            if (t.Started)
                return t;
            t.IsRelative = isRelative;
            t.RelativeChanged();
            return t;
        }

        /// <summary>
        /// False keeps the tween after it completes, so it can still be paused, played and killed.
        /// </summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.AutoKill = autoKillOnCompletion;
            return t;
        }

        /// <summary>
        /// Called after the last step has been written.
        /// </summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.CompleteCallback = action;
            return t;
        }

        /// <summary>
        /// Called when the tween really starts: on its first tick, after any delay.
        /// </summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.StartCallback = action;
            return t;
        }

        /// <summary>
        /// Tweens from the given value to the current one: the target jumps to the given value now.
        /// </summary>
        public static T From<T>(this T t) where T : Tweener
        {
            if (!t.Started && !t.IsFrom)
                t.MakeFrom();
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Kills the tween; with complete, it first jumps to its end and calls OnComplete.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            t.KillTween(complete);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.Playing = false;
            return t;
        }

        /// <summary>
        /// Resumes a paused tween; a completed one stays where it ended.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.Active)
                t.Playing = true;
            return t;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t.IsRunning;
        }
    }
}
