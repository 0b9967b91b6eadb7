// What the Unity editor's table window prefabs hold (Resources/Window/<name>).
using UnityEngine;

static class TableWindows
{
    public static void Register()
    {
        EngineHost.RegisterResource("Window/UserInfoWindow", UserInfoWindow);
    }

    static GameObject UserInfoWindow()
    {
        var go = Ui.Window("UserInfoWindow");
        var info = go.AddComponent<UIUserInfoWindow>();
        info.Avatar = Ui.Add<UITexture>("Avatar", go);
        info.Name = Ui.Label("Name", go);
        info.UID = Ui.Label("UID", go);
        info.IPAdress = Ui.Label("IP", go);
        info.Button = Ui.Button("Kick", go, info, "OnClickButton");
        Ui.Label("Label", info.Button.gameObject, "踢出房间");
        Ui.Button("Close", go, go.GetComponent<UIWindow>(), "HideWindow");
        return go;
    }
}
