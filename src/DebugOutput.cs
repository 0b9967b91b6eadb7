/*
 * Wraps Unity's console logging so every error, warning and plain message is written only while
 * GameConstants.IsOutputDebug is true. A small component in the same file keeps its object alive
 * across scene loads.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public static class DebugOutput
{
    /// <summary>
    /// The flag is read on every call, so changing it at runtime takes effect on the next log call.
    /// </summary>
    public static void LogError(object message)
    {
        if (GameConstants.IsOutputDebug)
            Debug.LogError(message);
    }

    public static void LogError(object message, Object context)
    {
        if (GameConstants.IsOutputDebug)
            Debug.LogError(message, context);
    }

    public static void LogWarning(object message)
    {
        if (GameConstants.IsOutputDebug)
            Debug.LogWarning(message);
    }

    public static void LogWarning(object message, Object context)
    {
        if (GameConstants.IsOutputDebug)
            Debug.LogWarning(message, context);
    }

    public static void Log(object message)
    {
        if (GameConstants.IsOutputDebug)
            Debug.Log(message);
    }

    public static void Log(object message, Object context)
    {
        if (GameConstants.IsOutputDebug)
            Debug.Log(message, context);
    }
}

public class DontDestroyOnLoad : MonoBehaviour
{
    private void Start()
    {
        // Passing the component makes Unity keep its GameObject through later scene loads.
        Object.DontDestroyOnLoad(this);
    }

    private void Update()
    {
    }
}
