// Stand-in for NGUI's TweenAlpha: while enabled it moves the alpha of the widget or panel on its
// object from one value to another over a duration, each frame, once, looping or back and forth.
using UnityEngine;

public class TweenAlpha : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public float from = 1;
    public float to = 1;
    public float duration = 1;
    public Style style = Style.Once;

    float _time;

    /// <summary>
    /// A Once tween that has ended turns itself off; turning it on again starts it over.
    /// </summary>
    void OnEnable()
    {
        if (style == Style.Once && _time >= duration)
            _time = 0;
    }

    void Update()
    {
        var target = GetComponent<UIRect>();
        if (target == null)
            return;
        _time += Time.deltaTime;
        float factor;
        if (duration <= 0)
        {
            factor = 1;
        }
        else if (style == Style.Once)
        {
            factor = Mathf.Clamp01(_time / duration);
        }
        else
        {
            var cycles = _time / duration;
            var phase = cycles - Mathf.FloorToInt(cycles);
            factor = style == Style.Loop || Mathf.FloorToInt(cycles) % 2 == 0 ? phase : 1 - phase;
        }
        target.alpha = Mathf.Lerp(from, to, factor);
        if (style == Style.Once && factor >= 1)
            enabled = false;
    }
}
