// Stand-in for NGUI's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UILabel) and
// its sprite atlas: nothing is drawn; each widget holds what it would show (text, sprite name,
// texture, colour and alpha, size, pivot, depth) so that the host can print it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// A rectangle of the UI that has an alpha: widgets and panels.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField]
    Color _color = Color.white;
    [SerializeField]
    Pivot _pivot = Pivot.Center;
    [SerializeField]
    int _width = 100;
    [SerializeField]
    int _height = 100;
    [SerializeField]
    int _depth;
    [SerializeField]
    Material _material;

    /// <summary>
    /// A widget whose rectangle follows this one's edges plus the offsets below (left, bottom,
    /// right, top, in the parent's units), as NGUI's anchors do; updated each frame and by
    /// ResetAndUpdateAnchors.
    /// </summary>
    public UIWidget anchorTarget;
    public Vector4 anchorOffsets;

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public override float alpha
    {
        get { return _color.a; }
        set { _color.a = Mathf.Clamp01(value); }
    }

    public Pivot pivot
    {
        get { return _pivot; }
        set { _pivot = value; }
    }

    public int width
    {
        get { return _width; }
        set { _width = Math.Max(value, 2); }
    }

    public int height
    {
        get { return _height; }
        set { _height = Math.Max(value, 2); }
    }

    public int depth
    {
        get { return _depth; }
        set { _depth = value; }
    }

    public Vector2 localSize
    {
        get { return new Vector2(_width, _height); }
    }

    public virtual Material material
    {
        get { return _material; }
        set { _material = value; }
    }

    public virtual Texture mainTexture
    {
        get { return _material != null ? _material.mainTexture : null; }
        set
        {
            if (_material == null)
                throw new NotSupportedException(GetType().Name + " has no material to hold a texture");
            _material.mainTexture = value;
        }
    }

    /// <summary>
    /// The pivot as fractions of the size, from the bottom-left corner.
    /// </summary>
    internal Vector2 pivotOffset
    {
        get
        {
            var i = (int)_pivot;
            return new Vector2((i % 3) * 0.5f, 1 - (i / 3) * 0.5f);
        }
    }

    /// <summary>
    /// Bottom-left, top-left, top-right and bottom-right corners in world space.
    /// </summary>
    internal Vector3[] worldCorners
    {
        get
        {
            var p = pivotOffset;
            float left = -p.x * _width, bottom = -p.y * _height;
            float right = left + _width, top = bottom + _height;
            return new[]
            {
                transform.TransformPoint(new Vector3(left, bottom)),
                transform.TransformPoint(new Vector3(left, top)),
                transform.TransformPoint(new Vector3(right, top)),
                transform.TransformPoint(new Vector3(right, bottom)),
            };
        }
    }

    /// <summary>
    /// Unscaled and on whole units; sprites and textures also take their art's size.
    /// </summary>
    public virtual void MakePixelPerfect()
    {
        var p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), p.z);
        transform.localScale = Vector3.one;
    }

    public void ResetAndUpdateAnchors()
    {
        if (anchorTarget == null || transform.parent == null)
            return;
        var corners = anchorTarget.worldCorners.Select(c => transform.parent.InverseTransformPoint(c)).ToList();
        float left = corners.Min(c => c.x) + anchorOffsets.x, bottom = corners.Min(c => c.y) + anchorOffsets.y;
        float right = corners.Max(c => c.x) + anchorOffsets.z, top = corners.Max(c => c.y) + anchorOffsets.w;
        width = Mathf.RoundToInt(right - left);
        height = Mathf.RoundToInt(top - bottom);
        var p = pivotOffset;
        transform.localPosition = new Vector3(left + p.x * (right - left), bottom + p.y * (top - bottom), transform.localPosition.z);
    }

    protected virtual void Update()
    {
        if (anchorTarget != null)
            ResetAndUpdateAnchors();
    }
}

public class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
        Advanced,
    }

    public enum FillDirection
    {
        Horizontal,
        Vertical,
        Radial90,
        Radial180,
        Radial360,
    }

    [SerializeField]
    Type _type = Type.Simple;
    [SerializeField]
    FillDirection _fillDirection = FillDirection.Radial360;
    [SerializeField]
    float _fillAmount = 1;

    public Type type
    {
        get { return _type; }
        set { _type = value; }
    }

    public FillDirection fillDirection
    {
        get { return _fillDirection; }
        set { _fillDirection = value; }
    }

    /// <summary>
    /// The part shown of a Filled sprite, 0 to 1.
    /// </summary>
    public float fillAmount
    {
        get { return _fillAmount; }
        set { _fillAmount = Mathf.Clamp01(value); }
    }
}

public class UISprite : UIBasicSprite
{
    [SerializeField]
    UIAtlas _atlas;
    [SerializeField]
    string _spriteName = string.Empty;

    public UIAtlas atlas
    {
        get { return _atlas; }
        set { _atlas = value; }
    }

    public string spriteName
    {
        get { return _spriteName; }
        set { _spriteName = value ?? string.Empty; }
    }

    /// <summary>
    /// Takes the sprite's size from the atlas when the atlas knows it; missing art keeps the size.
    /// </summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        var data = _atlas != null ? _atlas.GetSprite(_spriteName) : null;
        if (data == null)
            return;
        width = data.width;
        height = data.height;
    }
}

public class UITexture : UIBasicSprite
{
    [SerializeField]
    Texture _mainTexture;
    [SerializeField]
    Material _material;

    public override Texture mainTexture
    {
        get { return _mainTexture != null ? _mainTexture : _material != null ? _material.mainTexture : null; }
        set { _mainTexture = value; }
    }

    public override Material material
    {
        get { return _material; }
        set { _material = value; }
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        var texture = mainTexture;
        if (texture == null || texture.width <= 0 || texture.height <= 0)
            return;
        width = texture.width;
        height = texture.height;
    }
}

public class UILabel : UIWidget
{
    static readonly Regex s_tag = new Regex(@"\[(-|/?[bisuc]|/?sub|/?sup|[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|/url|url=[^\]]*)\]");

    [SerializeField]
    string _text = string.Empty;
    [SerializeField]
    int _fontSize = 16;
    [SerializeField]
    int _spacingX;

    public string text
    {
        get { return _text; }
        set { _text = value ?? string.Empty; }
    }

    public int fontSize
    {
        get { return _fontSize; }
        set { _fontSize = value; }
    }

    public int spacingX
    {
        get { return _spacingX; }
        set { _spacingX = value; }
    }

    /// <summary>
    /// The URL of the "[url=...]...[/url]" link at a world point, or null when the text has none.
    /// A label here has no glyph layout, so the position is read against a plain one: the visible
    /// text's lines ("\n") share the label's height equally and each line's characters share its
    /// width equally. The link holding the character found wins; else the link nearest to it in
    /// the text (so a label with one link always gives that link).
    /// </summary>
    public string GetUrlAtPosition(Vector3 worldPos)
    {
        var visible = new StringBuilder();
        var links = new List<(int start, int end, string url)>();
        int open = -1;
        string url = null;
        int at = 0;
        foreach (Match m in s_tag.Matches(_text))
        {
            visible.Append(_text, at, m.Index - at);
            at = m.Index + m.Length;
            var tag = m.Groups[1].Value;
            if (tag.StartsWith("url="))
            {
                open = visible.Length;
                url = tag.Substring(4);
            }
            else if (tag == "/url" && url != null)
            {
                links.Add((open, visible.Length, url));
                url = null;
            }
        }
        visible.Append(_text, at, _text.Length - at);
        if (url != null)
            links.Add((open, visible.Length, url));
        if (links.Count == 0)
            return null;

        var local = transform.InverseTransformPoint(worldPos);
        var p = pivotOffset;
        var fx = Mathf.Clamp((local.x + p.x * width) / width, 0, 0.9999f);
        var fy = Mathf.Clamp((height - (local.y + p.y * height)) / height, 0, 0.9999f);
        var lines = visible.ToString().Split('\n');
        var line = (int)(fy * lines.Length);
        var index = lines.Take(line).Sum(l => l.Length + 1) + (int)(fx * lines[line].Length);

        return links.OrderBy(l => index < l.start ? l.start - index : index >= l.end ? index - l.end + 1 : 0).First().url;
    }
}

/// <summary>
/// The size of one sprite of an atlas.
/// </summary>
[Serializable]
public class UISpriteData
{
    public string name;
    public int width;
    public int height;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        return spriteList.FirstOrDefault(s => s.name == name);
    }
}
