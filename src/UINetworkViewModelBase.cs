/*
 * Makes a screen react to network state while it is enabled. OnEnable subscribes to
 * GameManager.Network state changes, and OnDisable unsubscribes. Each Update pumps
 * GameManager.Network.Update before the base update. State changes are handled through Loom, which
 * shows or hides the connecting indicator and opens an error or timeout message box on entry into
 * that state. HandleOpenURL runs on enable and on every focus change, and forwards to the server
 * any URL left in PlayerPrefs.
 */
using Pomelo.DotNetClient;
using UnityEngine;

public abstract class UINetworkViewModelBase : UIViewModelBase {

    public UIPanel NetworkMaskPanel;
    public UINetworkConnecting NetworkConnecting;
    public GameObject NetworkTimeOut;

    void UpdateNetworkState()
    {
    }

    protected override void OnEnable()
    {
        GameManager.Network.NetworkStateChanged += Network_NetworkStateChanged;
        base.OnEnable();
        GameManager.UpdateWaitingMessages();

        HandleOpenURL("OnEnable");
    }

    public virtual void OnApplicationFocus(bool focus)
    {
        HandleOpenURL("Focus");
    }

    public void HandleOpenURL(string type)
    {
        string url = string.Empty;

        // Each key is deleted once it is read, so a URL is forwarded only once. If both keys are
        // present, "openURL" wins because it is read second.
        if (PlayerPrefs.HasKey("handleOpenURL"))
        {
            url = PlayerPrefs.GetString("handleOpenURL");
            PlayerPrefs.DeleteKey("handleOpenURL");
        }

        if (PlayerPrefs.HasKey("openURL"))
        {
            url = PlayerPrefs.GetString("openURL");
            PlayerPrefs.DeleteKey("openURL");
        }

        // An absent or empty URL sends nothing. Otherwise the unescaped URL is sent along with the
        // caller's type, "OnEnable" or "Focus".
        if (!string.IsNullOrEmpty(url))
        {
            url = WWW.UnEscapeURL(url);
            GameManager.Network.Notify("connector.gameHandler.handleOpenURL").Add("type", type).Add("url", url);
        }
    }


    protected virtual void Network_NetworkStateChanged(NetworkState oldState, NetworkState newState)
    {
        // The handler body is queued through Loom.QueueOnMainThread, and the closure captures
        // oldState and newState.
        Loom.QueueOnMainThread(() =>
        {
            // Leaving CONNECTING hides the indicator whatever the new state is. A CONNECTING to
            // CONNECTING change hides it here and shows it again in the branch below.
            if (oldState == NetworkState.CONNECTING)
            {
                if (NetworkConnecting != null)
                {
                    NetworkConnecting.Hide();
                }
            }

            if (newState == NetworkState.ERROR)
            {
                var errorData = GameManager.Network.GetUnhandleErrorData();
                // When no unhandled error data is returned, nothing is logged or shown.
                if (errorData != null)
                {
                    Debug.LogWarning("On network error! code:" + errorData.ErrorCode + "," + errorData.ErrorMessage);
                    // Repeated ERROR to ERROR changes do not open another box. The box's button
                    // runs the action carried by errorData.
                    if (oldState != NetworkState.ERROR)
                    {
                        UIMessageBox.ShowMessageBox("网络异常", errorData.Text)
                            .AddButton(errorData.ButtonText, data =>
                                       {
                                           errorData.Invoke();
                                       });
                    }
                }
            }
            else if (newState == NetworkState.CONNECTING)
            {
                if (NetworkConnecting != null)
                {
                    NetworkConnecting.Show();
                }
            }
            else if (newState == NetworkState.TIMEOUT)
            {
                // As with errors, only the change into TIMEOUT opens a box, so repeated TIMEOUT
                // reports show one box.
                if (oldState != NetworkState.TIMEOUT)
                {
                    UIMessageBox.ShowMessageBox("网络异常", "与服务器连接超时，请检查网络连接或稍后再试...").AddButton("确认");
                }
            }
            else if (newState == NetworkState.DISCONNECTED)
            {

            }
        });
    }

    protected override void OnDisable()
    {
        GameManager.Network.NetworkStateChanged -= Network_NetworkStateChanged;
        base.OnDisable();
    }

    protected override void Update()
    {
        // The network client is pumped from here every frame while any such view model is enabled.
        GameManager.Network.Update();

        UpdateNetworkState();
        base.Update();
    }

}
