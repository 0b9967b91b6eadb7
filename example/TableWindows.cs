// What the Unity editor's table window prefabs hold (Resources/Window/<name>).
using UnityEngine;

static class TableWindows
{
    public static void Register()
    {
        EngineHost.RegisterResource("Window/UserInfoWindow", UserInfoWindow);
        EngineHost.RegisterResource("Window/LocationUI", LocationUI);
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

    /// <summary>
    /// The quick chat window: a template of the table scene (its cooling button is the scene's
    /// chat button), kept inactive under the window controller and cloned when opened.
    /// </summary>
    public static UIWindow ChatWindow(GameObject controller, UICoolingComponent button)
    {
        var go = Ui.Window("ChatWindow");
        go.transform.SetParent(controller.transform, false);
        var chat = go.AddComponent<UIChatWindow>();
        chat.Button = button;
        chat.Scroll = Ui.Add<UIScrollView>("Scroll", go);
        chat.Scroll.gameObject.AddComponent<UIPanel>();
        chat.Container = Ui.Add<UIGrid>("Grid", chat.Scroll.gameObject);
        chat.Container.arrangement = UIGrid.Arrangement.Vertical;
        chat.Template = Ui.Add<UIPlaySoundTrigger>("Line", go, false);
        chat.Template.gameObject.AddComponent<BoxCollider>();
        chat.Template.Text = Ui.Label("Label", chat.Template.gameObject);
        Ui.Button("Close", go, go.GetComponent<UIWindow>(), "HideWindow");
        return go.GetComponent<UIWindow>();
    }

    static GameObject LocationUI()
    {
        var go = Ui.Window("LocationUI");
        var location = go.AddComponent<LocationUI>();
        location._portrait1 = Ui.Add<UITexture>("Avatar1", go);
        location._portrait2 = Ui.Add<UITexture>("Avatar2", go);
        location._name1 = Ui.Label("Name1", go);
        location._name2 = Ui.Label("Name2", go);
        location._uid1 = Ui.Label("UID1", go);
        location._uid2 = Ui.Label("UID2", go);
        location._availableOfLocationIndicator1 = Ui.Sprite("Located1", go, "Location_On").gameObject;
        location._availableOfLocationIndicator2 = Ui.Sprite("Located2", go, "Location_On").gameObject;
        location._unavailableOfLocationIndicator1 = Ui.Sprite("Unlocated1", go, "Location_Off").gameObject;
        location._unavailableOfLocationIndicator2 = Ui.Sprite("Unlocated2", go, "Location_Off").gameObject;
        location._description = Ui.Label("Description", go, "两位玩家相距（米）").gameObject;
        location._distance = Ui.Label("Distance", go);
        location._unknown = Ui.Label("Unknown", go, "无法获取距离").gameObject;
        location._waitingIndicator = Ui.Label("Waiting", go, "正在获取位置...").gameObject;
        foreach (var hidden in new[] { location._name1.gameObject, location._name2.gameObject, location._uid1.gameObject,
            location._uid2.gameObject, location._availableOfLocationIndicator1, location._availableOfLocationIndicator2,
            location._unavailableOfLocationIndicator1, location._unavailableOfLocationIndicator2, location._description,
            location._distance.gameObject, location._unknown })
            hidden.SetActive(false);
        Ui.Button("Close", go, go.GetComponent<UIWindow>(), "HideWindow");
        return go;
    }
}
