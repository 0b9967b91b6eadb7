/*
 * Receives platform callbacks, each as a single string argument, and turns them into game actions:
 * sign-in, toasts, battery changes, and pause or resume. One instance is kept as Current for the
 * whole run.
 */
using UnityEngine;

public class PlatformBridgeMessageHandler : MonoBehaviour
{
    public static PlatformBridgeMessageHandler Current { get; private set; }

    void Awake()
    {
        // The first instance survives scene loads. Any later one destroys its whole GameObject at
        // once, so Current stays the original.
        if (Current == null)
        {
            Current = this;
            DontDestroyOnLoad(this);
        }
        else {
            GameObject.DestroyImmediate(this.gameObject);
        }
    }


    public void OnSendAuthResp(string code)
    {
        //第三方登录授权返回。
        if (!string.IsNullOrEmpty(code))
        {
            // Signs in with the code prefixed by wx: and sends the device info. An OK reply is
            // passed on as a SetPlayerLoginInfo message; any other reply shows an error box.
            GameManager.Network.Request("connector.gameHandler.entry")
                .Add("token", "wx:" + code)
                .Add("clientInfo", GameManager.DeviceInfo.ToJsonObject())
                .Add("deviceId", GameManager.DeviceInfo.DeviceId)
                .OnResponse((request, result) =>
            {
                if (JsonObjectUtility.IsOK(result))
                {
                    GameManager.SendGameMessage(new GameMessage("SetPlayerLoginInfo") { ContextData = result });
                }
                else {
                    UIMessageBox.ShowMessageBox("登录发生异常", "暂时无法登录，请稍后再试...", new MessageBoxButtonData("确定"));
                }
            });
        }
        else
        {
            // An empty or null code only shows a box with the code text.
            UIMessageBox.ShowMessageBox("OnSendAuthResp", "code:" + code);
        }
    }

    public void ShowToast(string message)
    {
        UIGameToastController.AddToast(new GameToastData(message));
    }

    public void OnBatteryChanged(string battery)
    {
        float b = 0;
        // A string that doesn't parse as a float is ignored.
        if (float.TryParse(battery, out b))
        {
            GameManager.SendGameMessage(new GameMessage("OnBatteryChanged") { Value = b });
        }
    }

    public void OnPause()
    {
        // While a GameTableViewModel is current, it receives the pause instead, and the platform
        // bridge is not called here.
        if (UIViewModelBase.Current != null && UIViewModelBase.Current is GameTableViewModel)
        {
            UIViewModelBase.Current.SendMessage("OnPause");
        }
        else
        {
            PlatformManager.Current.OnPause();
        }
    }

    public void OnResume()
    {
        if (UIViewModelBase.Current != null && UIViewModelBase.Current is GameTableViewModel)
        {
            UIViewModelBase.Current.SendMessage("OnResume");
        }
        else
        {
            PlatformManager.Current.OnResume();
        }
    }
}
