/*
 * Animates a window in and out with optional offset, scale and alpha tweens over Duration, and
 * ties it into the back-key stack and UIWindowController's list of running windows. A window with
 * a WindowName listens, while enabled, to the controller's static OnSetWindowState event. It shows
 * or hides itself when a message carries its name, marking the message done. ShowWindow and
 * HideWindow are guarded by IsHidden, stop any running tweens first and notify the window's
 * components at start and finish. After the hide fade the window is destroyed; with AutoDestroy
 * off, its depths, offset and scale are undone and it is deactivated for reuse.
 */
using UnityEngine;
using DG.Tweening;

public class UIWindowMessage
{
    public UIWindowState State { get; set; }

    public bool IsDone { get; set; }

    public object Data { get; set; }

    public string Name { get; set; }
}

public class UIWindow : MonoBehaviour
{
    public string WindowName;

    public bool AutoDestroy = true;

    public bool Monopolize = false;

    /// <summary>
    /// ShowWindow acts only when this is true and HideWindow only when it is false, so a window
    /// animates in only if it starts with this set.
    /// </summary>
    public bool IsHidden = false;

    public bool AutoManagedBackKey = true;

    public UIPanel WindowPanel;

    public Vector3 ShowFromOffset = Vector3.zero;
    public Vector3 ShowFromScale = Vector3.one;
    public Vector3 HideToOffset = Vector3.zero;
    public Vector3 HideToScale = Vector3.one;

    /// <summary>
    /// Show fades over the full Duration and scales over half of it; every hide tween takes half.
    /// At 0.5, show fades for 0.5 seconds and scales for 0.25, and hide takes 0.25.
    /// </summary>
    public float Duration=0.5f;

    /// <summary>
    /// Read by UIWindowController: true instantiates a copy, false shows this object in place and
    /// forces AutoDestroy off.
    /// </summary>
    public bool Clone = true;

    private bool _isStart = false;


    // Use this for initialization
    void Start()
    {
        _isStart = true;
        if (WindowPanel == null)
        {
            WindowPanel = GetComponentInChildren<UIPanel>();
        }
        if (WindowPanel != null)
        {
            // Initial alpha is set only if no tween has started yet, so a ShowWindow that ran
            // before Start keeps its fade.
            if (_offsetTweener == null && _scaleTweener == null && _alphaTweener == null)
            {
                if (IsHidden)
                {
                    WindowPanel.alpha = 0;
                }
                else
                {
                    WindowPanel.alpha = 1;
                }
            }
        }
    }

    void OnEnable()
    {
        if (!string.IsNullOrEmpty(WindowName))
        {
            // Only named windows subscribe. OnDisable unsubscribes, so a deactivated reusable
            // window does not answer SetWindowState.
            UIWindowController.OnSetWindowState += UIWindowController_OnSetWindowState;
        }
    }

    private void UIWindowController_OnSetWindowState(UIWindowMessage msg)
    {
        if (msg != null)
        {
            if (msg.Name != WindowName)
            {
                return;
            }
            if (msg.State == UIWindowState.Show)
            {
                // Data goes out before the show so receivers can fill in content first.
                SendMessage("SetWindowData", msg.Data, SendMessageOptions.DontRequireReceiver);
                ShowWindow();
            }
            else if (msg.State == UIWindowState.Hide)
            {
                HideWindow();
            }
            msg.IsDone = true;
        }
    }

    void OnDisable()
    {
        if (!string.IsNullOrEmpty(WindowName))
        {
            UIWindowController.OnSetWindowState -= UIWindowController_OnSetWindowState;
        }
    }

    public void InitWindow(object initData)
    {

    }

    private void PlayTweeners()
    {
        if (_isStart)
        {

        }

        if (_offsetTweener != null) _offsetTweener.Play();
        if (_alphaTweener != null) _alphaTweener.Play();
        if (_scaleTweener != null) _scaleTweener.Play();

    }

    /// <summary>
    /// Kill(false) skips OnComplete, so an interrupted hide also never reaches HideFinished.
    /// </summary>
    private void StopTweeners()
    {
        if (_offsetTweener != null)
        {
            _offsetTweener.Pause();
            _offsetTweener.Kill(false);
            _offsetTweener = null;
        }

        if (_alphaTweener != null)
        {
            _alphaTweener.Pause();
            _alphaTweener.Kill(false);
            _alphaTweener = null;
        }

        if (_scaleTweener != null)
        {
            _scaleTweener.Pause();
            _scaleTweener.Kill(false);
            _scaleTweener = null;
        }



    }

    private DG.Tweening.Tweener _offsetTweener;
    private DG.Tweening.Tweener _alphaTweener;
    private DG.Tweening.Tweener _scaleTweener;
    private Vector3 _scaleBeforeHide;



    public void ShowWindow()
    {
        if (!IsHidden)
        {
            return;
        }

        gameObject.SetActive(true);

        SendMessage("OnShowingWindow", SendMessageOptions.DontRequireReceiver);

        if (WindowPanel != null)
        {
            StopTweeners();

            WindowPanel.enabled = true;
            WindowPanel.alpha = 0;


            if (ShowFromOffset != Vector3.zero)
            {
                Vector3 pos = WindowPanel.gameObject.transform.localPosition - ShowFromOffset;
                // From() jumps to pos and animates back to the current position. At (0,0,0) with
                // an offset of (0,200,0), the window starts at (0,-200,0) and moves to the origin.
                _offsetTweener = WindowPanel.gameObject.transform.DOLocalMove(pos, Duration, false).From();
            }

            if (ShowFromScale != Vector3.one)
            {
                // Starts at ShowFromScale and eases back to the current scale, with OutBack
                // overshooting slightly at the end.
                _scaleTweener = (WindowPanel.gameObject.transform.DOScale(ShowFromScale, Duration / 2)
                    .SetEase(Ease.OutBack)).From();
            }

            _alphaTweener = DOTween.To(() => { return WindowPanel.alpha; }, target => WindowPanel.alpha = target, 1, Duration)
                .OnComplete(ShowFinished);
        }
        IsHidden = false;
        if (AutoManagedBackKey)
        {
            BackKeyManager.InsertBackKeyAction(this, () => { HideWindow(); }, false);
        }
        // Registering the window lets CreateWindow see it and refuse a second copy of a Monopolize
        // window.
        UIWindowController.AddWindow(this);
    }

    private void ShowFinished()
    {
        SendMessage("OnShowWindowFinished", SendMessageOptions.DontRequireReceiver);
    }

    public void HideWindow()
    {
        if (IsHidden)
        {
            return;
        }

        gameObject.SetActive(true);

        SendMessage("OnHidingWindow", SendMessageOptions.DontRequireReceiver);

        if (WindowPanel != null)
        {
            // A show still running stops here, so its tweens and ShowFinished don't follow the
            // hide.
            StopTweeners();

            if (HideToOffset != Vector3.zero)
            {
                Vector3 pos = WindowPanel.gameObject.transform.localPosition - HideToOffset;
                // With the panel at (0,0,0) and a HideToOffset of (0,100,0), it slides to
                // (0,-100,0).
                _offsetTweener = WindowPanel.gameObject.transform.DOLocalMove(pos, Duration * 0.5f, false);  
            }

            if (HideToScale != Vector3.one)
            {
                // Saved so HideFinished can restore the pre-hide scale.
                _scaleBeforeHide = WindowPanel.gameObject.transform.localScale;
                _scaleTweener = WindowPanel.gameObject.transform.DOScale(HideToScale, Duration * 0.5f);
            }

            _alphaTweener = WindowPanel.DOAlpha(0, Duration * 0.5f)
                .OnComplete(HideFinished);
        }

        // Set before the fade ends, so a ShowWindow during the fade stops the hide and shows the
        // window again.
        IsHidden = true;
        BackKeyManager.RemoveSenderBackKeyActions(this);
        UIWindowController.RemoveWindow(this);
    }

    private void HideFinished()
    {
        SendMessage("OnHideWindowFinished", SendMessageOptions.DontRequireReceiver);
        // Only reached through the hide fade, which exists only when WindowPanel was set.
        if (AutoDestroy)
        {
            transform.parent = null;
            Destroy(gameObject);
        }
        else
        {
            var panels = GetComponentsInChildren<UIPanel>(true);
            if (panels.Length > 0)
            {
                foreach (var p in panels)
                {
                    // Removes the BaseDepth that UIWindowController added, returning the child
                    // panels to their own depths for the next show.
                    p.depth -= BaseDepth;
                }
            }
            // The hide offset and scale are undone, so the next show starts from the same place.
            WindowPanel.gameObject.transform.localPosition += HideToOffset;
            if (HideToScale != Vector3.one)
            {
                WindowPanel.gameObject.transform.localScale = _scaleBeforeHide;
            }
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The depth offset UIWindowController added to every child panel when it last showed this
    /// window.
    /// </summary>
    public int BaseDepth { get; set; }
}
