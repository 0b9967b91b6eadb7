// Stand-in for the Unity modules that the scripts name: SceneManagement, Events, Analytics (events
// are printed) and Advertisements (no ad is ever ready on this platform).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// A plain swap at the end of the frame, with no fade and no loading scene.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            EngineHost.LoadScene(sceneName);
        }
    }
}

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<Action<T0>> _listeners = new List<Action<T0>>();

        public void AddListener(Action<T0> call)
        {
            _listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (var listener in _listeners.ToArray())
                listener(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2>
    {
        readonly List<Action<T0, T1, T2>> _listeners = new List<Action<T0, T1, T2>>();

        public void AddListener(Action<T0, T1, T2> call)
        {
            _listeners.Add(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var listener in _listeners.ToArray())
                listener(arg0, arg1, arg2);
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("[Analytics] " + customEventName);
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }

        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady()
        {
            return false;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            showOptions?.resultCallback?.Invoke(ShowResult.Failed);
        }
    }
}
