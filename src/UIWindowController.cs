/*
 * Creates and tracks UI windows. The static CreateWindow raises OnCreateWindow, and each enabled
 * controller handles it by taking a matching entry from WindowTemplates or loading a prefab from
 * Resources under Window/ plus the name. The object is activated, and at the end of the frame the
 * window receives its data and is parented under the controller with its local position and scale
 * kept. It is then shown, and its panel depths are raised above the controller's current panels.
 * SetWindowState instead goes to windows already listening, and a static list of running windows
 * lets CreateWindow refuse a second copy of a Monopolize window.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;




public class UIWindowControllerMessage
{
    public UIWindow Window { get; set; }
    public object Data { get; set; }
    public string Name { get; set; }

    public int CustomDepth { get; set; }
}
public class UIWindowController : MonoBehaviour
{

    public List<UIWindow> WindowTemplates = new List<UIWindow>();

    /// <summary>
    /// Every enabled controller subscribes, so each of them handles the same creation message.
    /// </summary>
    public static event Action<UIWindowControllerMessage> OnCreateWindow;
    public static event Action<UIWindowMessage> OnSetWindowState;

    void OnEnable()
    {
        OnCreateWindow += UIWindowController_OnCreateWindow;
    }

    private void UIWindowController_OnCreateWindow(UIWindowControllerMessage msg)
    {
        if (msg != null)
        {
            if (msg.Name != null)
            {
                GameObject createdWindow = null;

                UIWindow windowTemplate = WindowTemplates.FirstOrDefault(p => p.WindowName == msg.Name);
                // Unity's object test is false for both null and destroyed templates.
                if (windowTemplate)
                {
                    if (windowTemplate.Clone)
                    {
                        createdWindow = Instantiate(windowTemplate.gameObject) as GameObject;
                    }
                    else
                    {
                        // A template used in place is kept; its hide deactivates it instead of
                        // destroying it.
                        windowTemplate.AutoDestroy = false;
                        createdWindow = windowTemplate.gameObject;
                    }
                }
                else
                {
                    // If no template matches and no prefab loads, nothing is created and
                    // msg.Window stays null.
                    var windowObj = Resources.Load("Window/" + msg.Name);
                    if (windowObj != null)
                    {
                        createdWindow = Instantiate(windowObj) as GameObject;
                    }
                }
                if (createdWindow != null)
                {
                    // Data is set and the window shown for a new copy, or for a template used in
                    // place while it is inactive; an active template in place is left unchanged.
                    if (!createdWindow.activeSelf || windowTemplate == null || windowTemplate.Clone)
                    {
                        createdWindow.SetActive(true);
                        SetWindowData(msg, createdWindow);
                    }
                }
            }
        }
    }

    void SetWindowData(UIWindowControllerMessage msg, GameObject newObj)
    {
        UIWindow window = newObj.GetComponent<UIWindow>();
        if (window != null)
        {
            // Set at once, so CreateWindow can return the window before it is shown at the end of
            // the frame.
            msg.Window = window;
            StartCoroutine(BeginSetWindowData(msg, window));
        }
    }

    private IEnumerator BeginSetWindowData(UIWindowControllerMessage msg, UIWindow window)
    {
        yield return new WaitForEndOfFrame();
        if (window == null)
        {
            // The window may have been destroyed during the wait.
            yield break;
        }

        window.gameObject.SendMessage("SetWindowData", msg.Data, SendMessageOptions.DontRequireReceiver);

        Vector3 localPosition = window.gameObject.transform.localPosition;
        Vector3 localScale = window.gameObject.transform.localScale;
        // Reparenting keeps the world transform, so the saved local values are written back to
        // keep the prefab's own layout under the controller.
        window.gameObject.transform.parent = this.transform;

        window.gameObject.transform.localPosition = localPosition;
        window.gameObject.transform.localScale = localScale;

        window.ShowWindow();
        // Taken after reparenting but before the window's depths are raised, over the active
        // panels under this controller.
        int panelDepth = GetComponentsInChildren<UIPanel>().Max(p => p.depth);
        if (msg.CustomDepth > 0)
        {
            panelDepth = msg.CustomDepth;
        }

        window.BaseDepth = panelDepth;

        int minDepth = int.MaxValue, maxDepth = int.MinValue;
        var panels = window.gameObject.GetComponentsInChildren<UIPanel>(true);
        if (panels.Length > 0)
        {
            foreach (var p in panels)
            {
                maxDepth = Math.Max(maxDepth, p.depth);
                minDepth = Math.Min(minDepth, p.depth);
                p.depth += panelDepth;
            }
            // With a base of 10 and window panels at depths 0 and 3, the panels become 10 and 13
            // and panelDepth becomes 10 + 3 - 0 + 1 = 14.
            panelDepth += maxDepth - minDepth + 1;
        }

        if (msg.CustomDepth <= 0)
        {
            _windowPanelDepth = panelDepth;
        }
    }


    void OnDisable()
    {
        OnCreateWindow -= UIWindowController_OnCreateWindow;
    }

    void OnMessageArrived(UIWindowControllerMessage msg)
    {

    }

    public static UIWindow CreateWindow(string name, UIWindowState state, object data = null)
    {
        return CreateWindow(name, state, data, 0);
    }

    public static UIWindow CreateWindow(string name, UIWindowState state, object data, int customDepth)
    {


        // Any running window with this name that is set to Monopolize blocks creation.
        foreach (var window in _runningWindows)
        {
            if (window.WindowName == name)
            {
                if (window.Monopolize)
                {
                    return null;
                }
            }
        }
        UIWindowControllerMessage msg = new UIWindowControllerMessage()
        {
            Name = name,
            Data = data,
            CustomDepth = customDepth,
        };
        if (OnCreateWindow != null)
        {
            OnCreateWindow(msg);
        }

        // Null when no controller is enabled, nothing was found or the window was blocked.
        return msg.Window;
    }

    public static bool SetWindowState(string name, UIWindowState state, object data = null)
    {
        UIWindowMessage msg = new UIWindowMessage()
        {
            Name = name,
            State = state,
            Data = data
        };
        if (OnSetWindowState != null)
        {
            OnSetWindowState(msg);
        }


        // True only if an enabled window with this name received the message.
        return msg.IsDone;
    }

    #region 管理与销毁窗口

    //运行中的窗口
    private static List<UIWindow> _runningWindows = new List<UIWindow>();

    public static void AddWindow(UIWindow window)
    {
        // The first window added after a scene change clears the entries left from the previous
        // scene.
        if (_currentStackLevelName != Application.loadedLevelName)
        {
            _runningWindows.Clear();
        }
        _currentStackLevelName = Application.loadedLevelName;

        _runningWindows.Add(window);
    }

    public static void RemoveWindow(UIWindow window)
    {
        for (int i = 0; i < _runningWindows.Count; i++)
        {
            if (_runningWindows[i] == window)
            {
                _runningWindows.RemoveAt(i);
                // Every occurrence is removed, and stepping back re-checks the index that the
                // removal shifted.
                i--;
            }
        }
    }

    private static string _currentStackLevelName = null;

    private static int _windowPanelDepth = 2000;

    #endregion
}
