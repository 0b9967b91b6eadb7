using UnityEngine;

/// <summary>
/// Applies renderQueue and SortingOrder to this object's renderer, and optionally to every particle
/// system below it.
/// </summary>
public class UISetParticleSystemRenderQueue : MonoBehaviour
{
    public int SortingOrder;
    public bool IncludingSubs;
    public int renderQueue = 3000;
    private int _lastRenderQueue = 3000;

    void Start()
    {
        UpdateRenderer();
    }
    [ContextMenu("UpdateRenderQueue")]
    void UpdateRenderer()
    {
        Renderer render = GetComponent<Renderer>();
        if (render == null)
        {
            var particleSystem = GetComponent<ParticleSystem>();
            if (particleSystem != null)
            {
                render = particleSystem.GetComponent<Renderer>();
            }
        }
        if (render != null && render.sharedMaterial != null)
        {
            // The renderer's own material is a copy of the shared one, made on first use and reused
            // after, so the queue change stays on this renderer and does not alter the material
            // other renderers share.
            render.material.renderQueue = renderQueue;
            render.sortingOrder = SortingOrder;
        }
        if (IncludingSubs)
        {
            // GetComponentsInChildren also returns this object's own ParticleSystem, so its
            // renderer gets set again here.
            var pss = GetComponentsInChildren<ParticleSystem>();
            foreach (var ps in pss)
            {
                render = ps.GetComponent<Renderer>();
                if (render != null && render.sharedMaterial != null)
                {
                    render.material.renderQueue = renderQueue;
                    render.sortingOrder = SortingOrder;
                }
            }
        }
    }

    void Update()
    {
        // Only a renderQueue change re-applies; a SortingOrder change alone waits for the next
        // queue change or the context menu.
        if (_lastRenderQueue != renderQueue)
        {
            _lastRenderQueue = renderQueue;
            UpdateRenderer();
        }
    }
    void OnDestroy()
    {
    }
}
