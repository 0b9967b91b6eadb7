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
            // Copy the shared material so the queue change stays on this renderer and does not
            // alter the material other renderers share.
            var mat = new Material(render.sharedMaterial);
            mat.renderQueue = renderQueue;
            render.material = mat;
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
                    var mat = new Material(render.sharedMaterial);
                    mat.renderQueue = renderQueue;
                    render.material = mat;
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
