/*
 * Shows and hides a named popup panel with a 0.3 second fade and slide, and keeps a static
 * name-to-layer registry so other code can open or close a layer by name. Start registers the
 * layer, optionally hides it at once and records the start local position that both directions
 * slide relative to. Show and Hide are guarded by IsPopuped, so a repeated call does nothing. Each
 * stops any running tweens before starting new ones and sends OnPopupShowing, OnPopupShown,
 * OnPopupHiding and OnPopupHiden to the layer's own components. While shown, the layer can hold a
 * back-key action that hides it, and that action is removed again on hide.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class UIPopupLayer : MonoBehaviour
{
    public string LayerName;

    public UIPanel Panel;

    public Vector3 ShowFromOffset = Vector3.zero;
    public Vector3 HideToOffset = Vector3.zero;

    public bool HideInStart = true;

    public bool AddToBackKeyManager = true;

    public bool DisablehiddenLayer = false;

    /// <summary>
    /// Static, so it is shared by every layer in every scene. Entries are added in Start, removed
    /// in OnDestroy only if they still point at the instance being destroyed, and dropped all at
    /// once by ClearLayers.
    /// </summary>
    private static Dictionary<string, UIPopupLayer> _layerCache = new Dictionary<string, UIPopupLayer>();

    private Vector3 _startLocalPosition = Vector3.zero;

    private Tweener _alphaTweener;
    private Tweener _offsetTweener;

    // Use this for initialization
    void Start()
    {
        if (!string.IsNullOrEmpty(LayerName))
        {
            if (_layerCache.ContainsKey(LayerName))
            {
                // A second live layer with the same name throws here before it can replace the
                // registered one.
                throw new Exception("已存在名为：" + LayerName + "的弹出层，无法再添加！请检查命名后再添加！");
            }
            _layerCache.Add(LayerName, this);
        }
        if (Panel != null && HideInStart)
        {
            Panel.alpha = 0;
            if (DisablehiddenLayer)
            {
                gameObject.SetActive(false);
            }
            IsPopuped = false;
            // Listeners get the same hidden notification at startup that a finished Hide would
            // send them.
            SendMessage("OnPopupHiden", SendMessageOptions.DontRequireReceiver);
        }
        // Offsets are relative to the position at Start. With a start of (0,0,0) and a
        // ShowFromOffset of (0,-100,0), Show jumps to (0,-100,0) and slides back to (0,0,0).
        _startLocalPosition = transform.localPosition;
    }

    void OnDestroy()
    {
        // The identity test keeps a destroyed duplicate from removing the registration of the
        // layer that owns the name.
        if (!string.IsNullOrEmpty(LayerName) && _layerCache.ContainsKey(LayerName) && _layerCache[LayerName] == this)
        {
            _layerCache.Remove(LayerName);
        }
    }

    public bool IsPopuped { get; private set; }

    public void Show()
    {
        Show(null);
    }



    public void Show(object data)
    {
        if (IsPopuped)
        {
            return;
        }
        if (Panel != null)
        {
            gameObject.SetActive(true);
            IsPopuped = true;
            // Kill(false) does not complete the tweens, so a hide cut short here never sends
            // OnPopupHiden or deactivates the object.
            StopAllTweener();

            SendMessage("OnPopupShowing", data, SendMessageOptions.DontRequireReceiver);

            // The fade starts from the current alpha, so a show that interrupts a hide continues
            // from the partial fade.
            _alphaTweener = DOTween.To(() => { return Panel.alpha; }, target => Panel.alpha = target, 1, 0.3f).OnComplete(() =>
            {
                _alphaTweener = null;
            });

            transform.localPosition = _startLocalPosition + ShowFromOffset;

            _offsetTweener = Panel.transform.DOLocalMove(_startLocalPosition, 0.3f, false).OnComplete(() =>
            {
                _offsetTweener = null;
                SendMessage("OnPopupShown", data, SendMessageOptions.DontRequireReceiver);
            });

            if (AddToBackKeyManager)
            {
                // The action is keyed by this layer so Hide can remove it with
                // RemoveSenderBackKeyActions.
                BackKeyManager.InsertBackKeyAction(this, () => { Hide(); });
            }
        }
    }

    public void Hide()
    {
        Hide(null);
    }

    public void Hide(object data)
    {
        if (!IsPopuped)
        {
            return;
        }
        if (Panel != null)
        {
            IsPopuped = false;
            StopAllTweener();

            SendMessage("OnPopupHiding", data, SendMessageOptions.DontRequireReceiver);

            _alphaTweener = Panel.DOAlpha(0, 0.3f).OnComplete(() =>
            {
                _alphaTweener = null;
            });

            // Slides to the start position plus HideToOffset, as Show adds ShowFromOffset.
            _offsetTweener = Panel.transform.DOLocalMove(_startLocalPosition + HideToOffset, 0.3f, false).OnComplete(() =>
            {
                _offsetTweener = null;
                SendMessage("OnPopupHiden", data, SendMessageOptions.DontRequireReceiver);
                if (DisablehiddenLayer)
                {
                    gameObject.SetActive(false);
                }
            });
        }
        // Runs even without a Panel, because Show still registers the action in that case.
        if (AddToBackKeyManager)
        {
            BackKeyManager.RemoveSenderBackKeyActions(this);
        }
    }

    public void StopAllTweener()
    {
        if (_alphaTweener != null)
        {
            _alphaTweener.Pause();
            _alphaTweener.Kill(false);
        }
        if (_offsetTweener != null)
        {
            _offsetTweener.Pause();
            _offsetTweener.Kill(false);
        }
    }

    public static void ClearLayers()
    {
        _layerCache.Clear();
    }

    /// <summary>
    /// Unknown names give null, and ShowPopup and HidePopup then return false. A null name throws
    /// from the Dictionary lookup.
    /// </summary>
    public static UIPopupLayer GetPopupLayer(string name)
    {
        if (_layerCache.ContainsKey(name))
        {
            return _layerCache[name];
        }
        return null;
    }

    public static bool ShowPopup(string name)
    {
        UIPopupLayer popup = GetPopupLayer(name);
        if (popup != null)
        {
            popup.Show();
            return true;
        }
        return false;
    }

    public static bool HidePopup(string name)
    {
        UIPopupLayer popup = GetPopupLayer(name);
        if (popup != null)
        {
            popup.Hide();
            return true;
        }
        return false;
    }

    public static bool ShowPopup(string name, object obj)
    {
        UIPopupLayer popup = GetPopupLayer(name);
        if (popup != null)
        {
            popup.Show(obj);
            return true;
        }
        return false;
    }

    public static bool HidePopup(string name, object obj)
    {
        UIPopupLayer popup = GetPopupLayer(name);
        if (popup != null)
        {
            popup.Hide(obj);
            return true;
        }
        return false;
    }
}
