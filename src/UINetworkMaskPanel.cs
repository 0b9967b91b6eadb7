/*
 * Fades its UIPanel in while any watched object is active and out when none are, checking every
 * frame. Show and Hide each kill the opposite tween and start their own only when none is running
 * and alpha is not already at the target, so per-frame calls do not restart the fade.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UINetworkMaskPanel : MonoBehaviour
{
    public GameObject[] WatchingObjects;
    public GameObject Mask;

    private UIPanel     _panel;
    private Tweener     _showTween;
    private Tweener     _hideTween;

    private void Start()
    {
        _panel = GetComponent<UIPanel>();
        // Start sets alpha directly so the first frame does not fade.
        _panel.alpha = WatchingObjects.Any(p => p.activeSelf) ? 1 : 0;
    }

    private void Update()
    {
        if (WatchingObjects.Any(p => p.activeSelf))
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    public void Show()
    {
        if (_hideTween != null)
        {
            // Kill(false) skips OnComplete, so an interrupted fade leaves Mask as it was; Mask
            // changes only when a fade finishes.
            _hideTween.Kill(false);
            _hideTween = null;
        }

        if (_showTween == null && _panel.alpha < 1)
        {
            _showTween = _panel.DOAlpha(1, 0.5f).
                OnComplete(() =>
                {
                    _showTween = null;
                    _panel.alpha = 1;

                    if (Mask != null)
                    {
                        Mask.SetActive(true);
                    }
                });
        }
    }

    public void Hide()
    {
        if (_showTween != null)
        {
            _showTween.Kill(false);
            _showTween = null;
        }

        if (_hideTween == null && _panel.alpha > 0)
        {
            _hideTween = _panel.DOAlpha(0, 0.5f).
                OnComplete(() =>
                    {
                        _hideTween = null;
                        _panel.alpha = 0;

                        if (Mask != null)
                        {
                            Mask.SetActive(false);
                        }
                    });
        }
    }
}
