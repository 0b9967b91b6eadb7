/*
 * Editor helper that swaps the atlas on scene sprites between two atlases through inspector
 * context-menu commands.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 转换挂到sprite上的图集。
/// 要把出现在场景中的图集该为prefab中的。
/// </summary>
public class UIChangeAtlas : MonoBehaviour
{
    public UIAtlas TargetAtlas;

    public UIAtlas NewAtlas;

    // Use this for initialization
    void Start()
    {

    }

    [ContextMenu("ChangeAtlas")]
    public void ChangeAtlas()
    {
        // FindObjectsOfType only returns active loaded objects, so inactive sprites keep their
        // atlas.
        var sprites = FindObjectsOfType<UISprite>().Where(p => p.atlas == TargetAtlas);
        foreach (UISprite sprite in sprites)
            sprite.atlas = NewAtlas;
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset,
    /// which runs this swap back too.
    /// </summary>
    [ContextMenu("Reset")]
    public void Reset()
    {
        var sprites = FindObjectsOfType<UISprite>().Where(p => p.atlas == NewAtlas);
        foreach (UISprite sprite in sprites)
            sprite.atlas = TargetAtlas;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
