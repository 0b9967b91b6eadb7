// The host's side of the editor: helpers that make the objects and widgets a scene or a window
// prefab holds, and wire their inspector events.
using System.Collections.Generic;
using UnityEngine;

static class Ui
{
    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(string name, GameObject parent, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    public static UILabel Label(string name, GameObject parent, string text = "")
    {
        var label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    public static UISprite Sprite(string name, GameObject parent, string sprite = "")
    {
        var s = Add<UISprite>(name, parent);
        s.spriteName = sprite;
        return s;
    }

    /// <summary>
    /// An inspector-wired call: the method of the target, with fixed arguments.
    /// </summary>
    public static void On(List<EventDelegate> list, MonoBehaviour target, string method, params object[] args)
    {
        var ev = new EventDelegate(target, method);
        ev.parameters = new EventDelegate.Parameter[args.Length];
        for (int i = 0; i < args.Length; i++)
            ev.parameters[i] = args[i] is Object ? new EventDelegate.Parameter((Object)args[i]) : new EventDelegate.Parameter(args[i]);
        list.Add(ev);
    }

    /// <summary>
    /// A sprite with a collider and a UIButton whose click calls the target's method.
    /// </summary>
    public static UIButton Button(string name, GameObject parent, MonoBehaviour target, string method, params object[] args)
    {
        var go = Obj(name, parent);
        go.AddComponent<BoxCollider>();
        go.AddComponent<UISprite>();
        var button = go.AddComponent<UIButton>();
        if (target != null)
            On(button.onClick, target, method, args);
        return button;
    }

    /// <summary>
    /// A collider that receives NGUI's OnClick message, with a label.
    /// </summary>
    public static GameObject Clickable(string name, GameObject parent, string text = "")
    {
        var go = Obj(name, parent);
        go.AddComponent<BoxCollider>();
        Label("Label", go, text);
        return go;
    }

    public static UIToggle Toggle(string name, GameObject parent, bool value, int group = 0)
    {
        var go = Obj(name, parent);
        go.AddComponent<BoxCollider>();
        var toggle = go.AddComponent<UIToggle>();
        toggle.group = group;
        toggle.value = value;
        return toggle;
    }

    public static UIInput Input(string name, GameObject parent)
    {
        var input = Add<UIInput>(name, parent);
        input.gameObject.AddComponent<BoxCollider>();
        input.label = Label("Label", input.gameObject);
        return input;
    }

    /// <summary>
    /// The top of a scene: the root with its panel and camera, the scene controller (its panel is
    /// the fade curtain), the window controller and the toasts.
    /// </summary>
    public static GameObject SceneRoot()
    {
        var root = Obj("UIRoot");
        root.AddComponent<UIRoot>();
        root.AddComponent<UIPanel>();
        var camera = Add<Camera>("Camera", root);
        camera.transform.localPosition = new Vector3(0, 0, -1000);
        camera.gameObject.AddComponent<UICamera>();
        Add<UISceneController>("SceneController", root);
        Add<UIWindowController>("Windows", root).gameObject.AddComponent<UIPanel>();
        var toasts = Add<UIGameToastController>("Toasts", root);
        var template = Add<UIGameToast>("Toast", toasts.gameObject, false);
        template.BG = Sprite("BG", template.gameObject);
        template.Content = Label("Content", template.gameObject);
        toasts.Template = template.gameObject;
        Add<UIBackKeyHelper>("BackKey", root);
        return root;
    }

    /// <summary>
    /// A window prefab: inactive, hidden, with its panel and its UIWindow named as asked.
    /// </summary>
    public static GameObject Window(string name)
    {
        var go = Obj(name, null, false);
        var window = go.AddComponent<UIWindow>();
        window.WindowName = name;
        window.IsHidden = true;
        window.WindowPanel = go.AddComponent<UIPanel>();
        return go;
    }
}
