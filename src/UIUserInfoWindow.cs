/*
 * A player profile window. SetWindowData stores the player and fills the avatar, name, UID and IP
 * labels. It enables the button only for a player other than the local one, and the button sends a
 * kick action for that player. OnDisable clears the stored player.
 */
using UnityEngine;

public class UIUserInfoWindow : MonoBehaviour
{
	public UITexture Avatar;
	public UILabel Name;
	public UILabel UID;
	public UILabel IPAdress;

	public UIButton Button;

	internal PlayerInfoData DataContext { get; private set; }
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
	}

	internal void SetWindowData(PlayerInfoData data)
	{
		DataContext = data;
		RefreshWindow();
		// The button is disabled when the window shows the local player's own profile.
		Button.isEnabled = (DataContext.UID != GameManager.MyProfile.UID);
	}
	void RefreshWindow()
	{
		if (DataContext != null)
		{
			CacheFileManager.SetImage(DataContext.AvatarUrl, Avatar);
			Name.text = DataContext.NickName;
				UID.text = "UID:" + DataContext.UID;
			// A null or empty IP shows the fallback text instead.
			IPAdress.text = "IP地址 : \n" + (string.IsNullOrEmpty(DataContext.IP) ? "未知IP" : DataContext.IP);
		}
	}
	public void OnDisable()
	{
		DataContext = null;
	}

    public void OnClickButton()
    {
        // Relies on SetWindowData having run since the window was last enabled, because OnDisable
        // clears DataContext.
        GameManager.Network.Request("game.gameHandler.action").Add("action", "kick").Add("target", DataContext.UID);
    }
}
