/*
 * Base for pooled-by-template UI effects: Key names the template and Play starts its animation.
 */
using UnityEngine;

public abstract class UIGameEffectBase : MonoBehaviour
{
    public string Key;
    public bool DoNotRemove;
    public abstract void Play();
}
