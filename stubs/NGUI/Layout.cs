// Stand-in for NGUI's layout containers: UIGrid places its active children in fixed-size cells,
// UITable in rows and columns sized by the widgets each child holds; both can sort their children
// by name, and lay them out at Start, on Reposition, and in the frame after repositionNow is set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public enum Sorting
    {
        None,
        Alphabetic,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;

    /// <summary>
    /// Cells per row (or column when vertical); 0 is no limit.
    /// </summary>
    public int maxPerLine;
    public float cellWidth = 200;
    public float cellHeight = 200;
    public bool repositionNow;

    /// <summary>
    /// The active children, in sibling order or by name.
    /// </summary>
    public List<Transform> GetChildList()
    {
        return ActiveChildren(transform, sorting == Sorting.Alphabetic);
    }

    internal static List<Transform> ActiveChildren(Transform parent, bool byName)
    {
        var list = new List<Transform>();
        for (int i = 0; i < parent.childCount; i++)
        {
            var child = parent.GetChild(i);
            if (child.gameObject.activeSelf)
                list.Add(child);
        }
        if (byName)
            list = list.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
        return list;
    }

    public void AddChild(Transform trans)
    {
        if (trans == null)
            return;
        if (trans.parent != transform)
            trans.SetParent(transform, false);
        Reposition();
    }

    /// <summary>
    /// Cell i sits at (column * cellWidth, -row * cellHeight) from the grid's origin.
    /// </summary>
    public virtual void Reposition()
    {
        repositionNow = false;
        var children = GetChildList();
        for (int i = 0; i < children.Count; i++)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i;
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            var p = children[i].localPosition;
            children[i].localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(along * cellWidth, -line * cellHeight, p.z)
                : new Vector3(line * cellWidth, -along * cellHeight, p.z);
        }
    }

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
            Reposition();
    }
}

public class UITable : MonoBehaviour
{
    public enum Sorting
    {
        None,
        Alphabetic,
    }

    /// <summary>
    /// Children per row; 0 puts them all in one row.
    /// </summary>
    public int columns;
    public Vector2 padding = Vector2.zero;
    public Sorting sorting = Sorting.None;
    public bool repositionNow;

    public List<Transform> GetChildList()
    {
        return UIGrid.ActiveChildren(transform, sorting == Sorting.Alphabetic);
    }

    /// <summary>
    /// Each column is as wide as its widest child and each row as tall as its tallest, plus the
    /// padding around every cell; a child's widgets start at its cell's top-left corner.
    /// </summary>
    public virtual void Reposition()
    {
        repositionNow = false;
        var children = GetChildList();
        if (children.Count == 0)
            return;
        var bounds = children.Select(c => NGUITools.CalculateRelativeBounds(transform, c)).ToList();
        int cols = columns > 0 ? columns : children.Count;
        int rows = (children.Count + cols - 1) / cols;
        var widths = new float[cols];
        var heights = new float[rows];
        for (int i = 0; i < children.Count; i++)
        {
            widths[i % cols] = Math.Max(widths[i % cols], bounds[i].size.x);
            heights[i / cols] = Math.Max(heights[i / cols], bounds[i].size.y);
        }
        for (int i = 0; i < children.Count; i++)
        {
            int col = i % cols, row = i / cols;
            var x = padding.x + widths.Take(col).Sum(w => w + padding.x * 2);
            var y = padding.y + heights.Take(row).Sum(h => h + padding.y * 2);
            children[i].localPosition += new Vector3(x - bounds[i].min.x, -y - bounds[i].max.y, 0);
        }
    }

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
            Reposition();
    }
}
