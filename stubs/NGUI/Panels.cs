// Stand-in for NGUI's panels and screen-space classes: UIPanel (alpha, depth, clip region),
// UIScrollView (content moved inside its panel's clip region, drag end notice), UIRoot (the UI's
// design size, which scales the root so that the screen's height is two world units, as the
// orthographic camera sees it), UIAnchor (keeps its object at a side of the screen) and UICamera
// (the UI camera and NGUI's event notification).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField]
    float _alpha = 1;
    [SerializeField]
    int _depth;
    [SerializeField]
    Vector4 _baseClipRegion;
    [SerializeField]
    Vector2 _clipOffset;

    public override float alpha
    {
        get { return _alpha; }
        set { _alpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return _depth; }
        set { _depth = value; }
    }

    /// <summary>
    /// Centre x, centre y, width and height of the clipped area in the panel's space; a zero size
    /// means the panel does not clip and spans the screen.
    /// </summary>
    public Vector4 baseClipRegion
    {
        get { return _baseClipRegion; }
        set { _baseClipRegion = value; }
    }

    bool clipped
    {
        get { return _baseClipRegion.z > 0 && _baseClipRegion.w > 0; }
    }

    /// <summary>
    /// How far the clipped area has moved against the panel's own position (a scroll view moves
    /// the panel one way and the area the other, so the area stays on screen).
    /// </summary>
    internal Vector2 clipOffset
    {
        get { return _clipOffset; }
        set { _clipOffset = value; }
    }

    public float width
    {
        get { return clipped ? _baseClipRegion.z : UIRoot.ScreenSize(transform).x; }
    }

    public float height
    {
        get { return clipped ? _baseClipRegion.w : UIRoot.ScreenSize(transform).y; }
    }

    internal Vector4 finalClipRegion
    {
        get
        {
            var x = clipped ? _baseClipRegion.x : 0;
            var y = clipped ? _baseClipRegion.y : 0;
            return new Vector4(x + _clipOffset.x, y + _clipOffset.y, width, height);
        }
    }

    /// <summary>
    /// Sets the clipped area: x and y are its centre, as in baseClipRegion.
    /// </summary>
    public void SetRect(float x, float y, float width, float height)
    {
        _baseClipRegion = new Vector4(x, y, width, height);
    }

    /// <summary>
    /// How far a rectangle of the panel's space (min and max corners) must move to sit within the
    /// clipped area: one smaller than the area must lie inside it, one larger must cover it. A
    /// point gives zero on an axis when it is inside the area on that axis.
    /// </summary>
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        var r = finalClipRegion;
        var x = Constrain(min.x, max.x, r.x - r.z / 2, r.x + r.z / 2);
        var y = Constrain(min.y, max.y, r.y - r.w / 2, r.y + r.w / 2);
        return new Vector3(x, y, 0);
    }

    static float Constrain(float min, float max, float areaMin, float areaMax)
    {
        float offset = 0;
        if (max - min > areaMax - areaMin)
        {
            if (min > areaMin)
                offset = areaMin - min;
            else if (max < areaMax)
                offset = areaMax - max;
        }
        else if (min < areaMin)
        {
            offset = areaMin - min;
        }
        else if (max > areaMax)
        {
            offset = areaMax - max;
        }
        return Math.Abs(offset) < 0.001f ? 0 : offset;
    }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public OnDragNotification onDragFinished;

    UIPanel _panel;

    public UIPanel panel
    {
        get
        {
            if (_panel == null)
                _panel = GetComponent<UIPanel>();
            return _panel;
        }
    }

    /// <summary>
    /// The rectangle of the active widgets under the scroll view, in its own space.
    /// </summary>
    public virtual Bounds bounds
    {
        get { return NGUITools.CalculateRelativeBounds(transform, transform); }
    }

    /// <summary>
    /// Puts the content's top-left corner at the clipped area's top-left corner.
    /// </summary>
    public void ResetPosition()
    {
        var b = bounds;
        if (panel == null || b.size == Vector3.zero)
            return;
        var r = panel.finalClipRegion;
        MoveContent(new Vector3(r.x - r.z / 2 - b.min.x, r.y + r.w / 2 - b.max.y, 0));
    }

    /// <summary>
    /// The host's drag (in the scroll view's units): moves the content, pulls it back within the
    /// clipped area as a released drag springs back, then tells onDragFinished.
    /// </summary>
    public void Drag(Vector3 delta)
    {
        if (panel != null)
        {
            MoveContent(delta);
            var b = bounds;
            if (b.size != Vector3.zero)
                MoveContent(panel.CalculateConstrainOffset(b.min, b.max));
        }
        if (onDragFinished != null)
            onDragFinished();
    }

    void MoveContent(Vector3 local)
    {
        local.z = 0;
        transform.localPosition += Vector3.Scale(local, transform.localScale);
        panel.clipOffset -= new Vector2(local.x, local.y);
    }
}

public class UIRoot : MonoBehaviour
{
    public int manualWidth = 1280;
    public int manualHeight = 720;

    float activeHeight
    {
        get { return manualHeight > 0 ? manualHeight : Screen.height; }
    }

    /// <summary>
    /// The screen's size in UI units: the root of t when it has one, else in pixels.
    /// </summary>
    internal static Vector2 ScreenSize(Transform t)
    {
        var root = t.GetComponentInParent<UIRoot>();
        var h = root != null ? root.activeHeight : Screen.height;
        return new Vector2(h * Screen.width / Screen.height, h);
    }

    void Awake()
    {
        Scale();
    }

    void Update()
    {
        Scale();
    }

    void Scale()
    {
        transform.localScale = Vector3.one * (2f / activeHeight);
    }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center,
    }

    public Side side = Side.Center;

    void OnEnable()
    {
        Place();
    }

    void Update()
    {
        Place();
    }

    void Place()
    {
        var sideName = side.ToString();
        var fx = sideName.EndsWith("Left") ? 0 : sideName.EndsWith("Right") ? 1 : 0.5f;
        var fy = sideName.StartsWith("Top") ? 1 : sideName.StartsWith("Bottom") ? 0 : 0.5f;
        var size = UIRoot.ScreenSize(transform);
        var point = new Vector3((fx - 0.5f) * size.x, (fy - 0.5f) * size.y, 0);
        var root = GetComponentInParent<UIRoot>();
        if (root != null && transform.parent != null)
            point = transform.parent.InverseTransformPoint(root.transform.TransformPoint(point));
        transform.localPosition = new Vector3(point.x, point.y, transform.localPosition.z);
    }
}

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> s_cameras = new List<UICamera>();

    /// <summary>
    /// Where the last touch or click met the UI; the host sets it before a click that needs it
    /// (Physics.Raycast(ray, out UICamera.lastHit)).
    /// </summary>
    public static RaycastHit lastHit;

    /// <summary>
    /// The Camera of the first active UICamera.
    /// </summary>
    public static Camera mainCamera
    {
        get
        {
            var ui = s_cameras.FirstOrDefault(c => c != null && c.isActiveAndEnabled);
            return ui != null ? ui.GetComponent<Camera>() : null;
        }
    }

    void OnEnable()
    {
        s_cameras.Add(this);
    }

    void OnDisable()
    {
        s_cameras.Remove(this);
    }

    /// <summary>
    /// NGUI's event delivery: the message goes to every script of an active object, and a missing
    /// receiver is no error. A host click is Notify(go, "OnClick", null).
    /// </summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy)
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}
