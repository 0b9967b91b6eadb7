/*
 * Extension methods that animate a widget's or rect's alpha, or a widget's color, by giving
 * DOTween getter and setter closures over the object.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

public static class DOTweenHelper
{
    /// <summary>
    /// The returned tweener can be further configured with DOTween's usual chained settings.
    /// </summary>
    public static TweenerCore<float, float, FloatOptions> DOAlpha(this UIWidget widget, float endValue, float duration)
        => DOTween.To(() => widget.alpha, target => widget.alpha = target, endValue, duration);

    public static TweenerCore<float, float, FloatOptions> DOAlpha(this UIRect rect, float endValue, float duration)
        => DOTween.To(() => rect.alpha, target => rect.alpha = target, endValue, duration);

    public static TweenerCore<Color, Color, ColorOptions> DOColor(this UIWidget widget, Color endValue, float duration)
        => DOTween.To(() => widget.color, target => widget.color = target, endValue, duration);
}
