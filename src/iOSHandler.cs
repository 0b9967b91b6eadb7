/*
 * Handles an authorization response string. When the string parses as an integer, it is prefixed
 * and sent in an entry request along with device details. A successful reply updates the profile,
 * environment settings, stored table id, news version and saved token; otherwise a message box is
 * shown.
 */
using UnityEngine;

public class iOSHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void OnSendAuthResp(string data)
	{
		int code = 0;
		// Non-numeric data is never sent; it is shown as-is in a message box instead.
		if (int.TryParse(data, out code))
		{
			string wxCode = "wx:" + code;
			GameManager.Network
				.Request("connector.gameHandler.entry")
				.Add("token", wxCode)
				.Add("clientInfo", GameManager.DeviceInfo.ToJsonObject())
				.Add("deviceId", GameManager.DeviceInfo.DeviceId)
				.OnResponse((request, result) => {
					if (result.IsOK()) {
						PlayerInfoData profile = result.GetPlayerInfoData("player");
						GameManager.UpdateMyProfile(profile);
						JsonObject env = result.GetJsonObject("env");
						GameManager.EnvironmentVariable.FillDatas(env);
						
						// 是否有开房间
						PlayerPrefs.DeleteKey("myCreateTableId");
						// The stored table id was deleted just before, so a reply without tableId
						// leaves none saved from an earlier login.
						string createTableId = result.Get<string>("tableId");
						if (createTableId != null) {
							PlayerPrefs.SetString("myCreateTableId", createTableId);
							PlayerPrefs.Save();
						}
							
						GameManager.NewsVersion = result.Get<int>("newsVer");


						// 本次登录成功后的服务器生成的token
						string token = result.Get<string>("token");
						if (!string.IsNullOrEmpty(token))
						{
							PlayerPrefs.SetString("token", token);
						}
					} else {
						UIMessageBox.ShowMessageBox ("登录发生异常", "暂时无法登录，请稍后再试...",
						                             new MessageBoxButtonData("确定", 0));
					}
				});
		}
		else
		{
			UIMessageBox.ShowMessageBox("OnSendAuthResp", data);
		}
	}
}
