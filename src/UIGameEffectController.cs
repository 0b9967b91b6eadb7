/*
 * Spawns UI effects on request. At Start it collects every UIGameEffectBase found on
 * TemplatesRoot's direct children and hides the root. While enabled, it listens for "CreateEffect"
 * game messages, whose text is the effect key and whose ContextData is the world position. A
 * matching template is cloned under EffectRoot, activated and played. Each clone is responsible
 * for destroying itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIGameEffectController : MonoBehaviour
{
    List<UIGameEffectBase> _templates = new List<UIGameEffectBase>();
    public Transform TemplatesRoot;
    public Transform EffectRoot;

    public bool ForceRemove;
    public bool ForceSingleEffect = true;

    public string TestEffectKey = "Bomb";
    public void Start()
    {
        for (var i = 0; i < TemplatesRoot.childCount; i++)
        {
            var child = TemplatesRoot.GetChild(i);
            var effect = child.GetComponent<UIGameEffectBase>();
            if (effect != null)
            {
                _templates.Add(effect);
            }
        }
        // Hiding the root keeps the templates from rendering; clones are activated explicitly when
        // they are created.
        TemplatesRoot.gameObject.SetActive(false);
    }

    public void OnDisable()
    {
        GameManager.UnregisterGameMessage(this);
    }
    public void OnEnable()
    {
        GameManager.RegisterGameMessage(this, "CreateEffect", OnCreateEffect);
    }

    void OnCreateEffect(GameMessage msg)
    {
        if (msg != null)
        {
            // The unboxing cast only succeeds when ContextData holds a Vector3.
            CreateEffect(msg.Message, (Vector3)msg.ContextData);
        }
    }
    [ContextMenu("Test")]
    public void TestCreateEffect()
    {
        CreateEffect(this.TestEffectKey, Vector3.zero);
    }
    void CreateEffect(string key, Vector3 position)
    {
        // If several templates share a key, the first child wins. An unknown key creates nothing.
        var effect = _templates.FirstOrDefault(p => p.Key == key);
        if (effect != null)
        {
            var go = Instantiate(effect);
            // Parent first, then world position, then local scale reset to one, so the clone lands
            // at the requested point at its native size.
            go.transform.parent = EffectRoot.transform;
            go.transform.position = position;
            go.transform.localScale = Vector3.one;
            go.gameObject.SetActive(true);
            go.Play();
        }
    }
}
