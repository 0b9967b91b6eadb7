// Stand-in for NGUI's NGUITools helpers: adding a prefab's copy under a parent, an inclusive random
// range, and the rectangle that a set of widgets covers.
using System;
using System.Linq;
using UnityEngine;

public static class NGUITools
{
    /// <summary>
    /// A copy of the prefab as the parent's child, at its origin, unrotated, unscaled, on the
    /// parent's layer.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        if (prefab == null)
            throw new ArgumentException("The Object you want to instantiate is null.");
        var go = UnityEngine.Object.Instantiate(prefab);
        if (parent != null)
        {
            var t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>
    /// Both ends included.
    /// </summary>
    public static int RandomRange(int min, int max)
    {
        if (min >= max)
            return min;
        return UnityEngine.Random.Range(min, max + 1);
    }

    /// <summary>
    /// The rectangle covered by the enabled widgets of the active objects under content (itself
    /// included), in relativeTo's space; zero size when there are none.
    /// </summary>
    internal static Bounds CalculateRelativeBounds(Transform relativeTo, Transform content)
    {
        var points = content.GetComponentsInChildren<UIWidget>()
            .Where(w => w.enabled)
            .SelectMany(w => w.worldCorners)
            .Select(p => relativeTo.InverseTransformPoint(p))
            .ToList();
        if (points.Count == 0)
            return new Bounds(Vector3.zero, Vector3.zero);
        var b = new Bounds();
        b.SetMinMax(new Vector3(points.Min(p => p.x), points.Min(p => p.y), points.Min(p => p.z)),
            new Vector3(points.Max(p => p.x), points.Max(p => p.y), points.Max(p => p.z)));
        return b;
    }
}
