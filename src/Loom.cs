using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from other threads on the main thread, in its Update. It makes itself on
/// first use and lives across scenes, so it must first be touched on the main thread.
/// </summary>
public class Loom : MonoBehaviour
{
    static Loom _current;
    static readonly List<Action> _actions = new List<Action>();

    public static Loom Current
    {
        get
        {
            if (_current == null)
            {
                var go = new GameObject("Loom");
                DontDestroyOnLoad(go);
                _current = go.AddComponent<Loom>();
            }
            return _current;
        }
    }

    /// <summary>
    /// Safe to call from any thread; the action runs in the next Update.
    /// </summary>
    public static void QueueOnMainThread(Action action)
    {
        lock (_actions)
        {
            _actions.Add(action);
        }
    }

    void Update()
    {
        Action[] actions;
        lock (_actions)
        {
            actions = _actions.ToArray();
            _actions.Clear();
        }
        foreach (var action in actions)
        {
            action();
        }
    }
}
