using System;
using UnityEngine;


public static class NavigateManager
{
    /// <summary>
    /// Raised for user and uid links, and only when the content parses as an int.
    /// </summary>
    public static event Action<int> OnNavigateToUid;

    public static event Action<string> OnNavigateToChat;

    public static event Action<string> OnNavigateToChatChannel;

    /// <summary>
    /// Held as an array because the string-separator overload of Split takes one.
    /// </summary>
    private static string[] _splitContent = new string[] { "://" };

    public static void Navigate(string url)
    {
        if(string.IsNullOrEmpty(url) == false)
        {
            string[] parts = url.Split(_splitContent, StringSplitOptions.None);
            string action = parts.Length > 0 ? parts[0] : string.Empty;
            string content = parts.Length > 1 ? parts[1] : string.Empty;
            switch (action.ToLower())
            {
                case "http":
                case "https":
                    // Passes the full url rather than content, so the scheme stays intact;
                    // matching above is case-insensitive.
                    Application.OpenURL(url);
                    break;
                case "exit":
                case "quit":
                    Application.Quit();
                    break;
                case "chat":
                    if (OnNavigateToChat != null)
                    {
                        OnNavigateToChat(content);
                    }
                    break;
                case "channel":
                    if (OnNavigateToChatChannel != null)
                    {
                        OnNavigateToChatChannel(content);
                    }
                    break;
                case "scene"://说明："scene://model/uiname/image"
                    string[] contentParts = content.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    if (contentParts.Length > 1) {
                        bool show = contentParts.Length <= 2;
                        UISceneController.LoadScene(contentParts[0], contentParts[1], show);
                    } else {
                        UISceneController.LoadScene(content);
                    }
                    break;
                case "msg":
                    string[] msgParts = content.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    string title = msgParts.Length > 0 ? msgParts[0] : "通知";
                    string text = msgParts.Length > 1 ? msgParts[1] : "*隐藏的内容*";
                    string ok = msgParts.Length > 2 ? msgParts[2] : "好的";
                    UIWindowController.CreateWindow("MessageBox", UIWindowState.Show, new MessageBoxData(title, text, new[] { ok }));
                    break;
                case "show":
                    UIWindowController.SetWindowState(content, UIWindowState.Show);
                    break;
                case "hide":
                    UIWindowController.SetWindowState(content, UIWindowState.Hide);
                    break;
                case "create":
                    UIWindowController.CreateWindow(content, UIWindowState.None);
                    break;
                case "showpop":
                    UIPopupLayer.ShowPopup(content);
                    break;
                case "hidepop":
                    UIPopupLayer.HidePopup(content);
                    break;
                case "user":
                case "uid":
                    int uid = 0;
                    if (int.TryParse(content, out uid) && OnNavigateToUid != null)
                    {
                        OnNavigateToUid(uid);
                    }
                    break;
                case "call":
                    string[] callParts = content.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    string funcName = callParts.Length > 0 ? callParts[0] : string.Empty;
                    string parm = callParts.Length > 1 ? callParts[1] : string.Empty;
                    // Segments beyond the second are ignored, and an empty function name skips the
                    // call.
                    if (string.IsNullOrEmpty(funcName) == false)
                    {
                        if (string.IsNullOrEmpty(parm))
                        {
                            Utility.CallViewModel(funcName);
                        }
                        else
                        {
                            Utility.CallViewModel(funcName, parm);
                        }
                    }
                    break;

            }
        }
    }
}
