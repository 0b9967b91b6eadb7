// What the Unity editor's window prefabs hold (Resources/Window/<name>): a builder per window name,
// registered with the engine stand-in's Resources.
using System;
using UnityEngine;

static class Windows
{
    /// <summary>
    /// Registers MessageBox, then lets HallWindows register its own windows.
    /// </summary>
    public static void Register()
    {
        Prefab("MessageBox", MessageBox);
        HallWindows.Register();
    }

    static void Prefab(string name, Func<GameObject> builder)
    {
        // The "Window/" prefix is added here, so callers pass bare window names.
        EngineHost.RegisterResource("Window/" + name, builder);
    }

    static GameObject MessageBox()
    {
        var go = Ui.Window("MessageBox");
        var box = go.AddComponent<UIMessageBox>();
        box.Title = Ui.Label("Title", go);
        box.Content = Ui.Label("Content", go);
        box.ButtonGrid = Ui.Add<UIGrid>("Buttons", go);
        // The template button is made inactive and the Cancel button active.
        box.ButtonTemplate = MessageBoxButton("Button", go, false);
        box.CanselButton = MessageBoxButton("Cancel", go, true);
        return go;
    }

    static UIMessageBoxButton MessageBoxButton(string name, GameObject parent, bool active)
    {
        var go = Ui.Clickable(name, parent);
        go.SetActive(active);
        var button = go.AddComponent<UIMessageBoxButton>();
        // Passing true lets the lookup find Clickable's Label child even when the object is
        // inactive.
        button.Content = go.GetComponentInChildren<UILabel>(true);
        // Clickable adds no sprite, so one is added here.
        button.Sprite = go.AddComponent<UISprite>();
        return button;
    }
}
