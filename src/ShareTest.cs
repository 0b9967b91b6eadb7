/*
 * Shares Text, Title and Url through the platform. An explicit MediaPath wins; otherwise, if
 * ScreenShot is set, a screenshot is requested and its path is read back from the message once
 * SendGameMessage returns.
 */
using UnityEngine;

public class ShareTest : MonoBehaviour {
    public string Title;
    public string Text;
    public string Url;
    public string MediaPath;
    public bool ScreenShot;

    void Start () {	
    }

    void Update () {	
    }
    
    public void Share() {
        string path = string.Empty;
        if(ScreenShot) {
            GameScreenShotMessage msg = new GameScreenShotMessage("test");
            GameManager.SendGameMessage(msg);
            path = msg.Message;
        }
        PlatformManager.Current.Share(Text, Title, Url, string.IsNullOrEmpty(MediaPath) ? path : MediaPath);
    }
}
