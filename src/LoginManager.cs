/*
 * Describes connector server endpoints and the client device. DeviceInfoData reads version and
 * channel from GameConstants, caches the platform and model on first read, and serialises them
 * into a JSON object for the server.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.UI;

internal class ConnectorServerData
{
    public string Ip { get; set; }
    public int Port { get; set; }
    public string Tag { get; set; }
}

internal class DeviceInfoData
{
    private string _deviceType;
    private string _deviceModel;

    public int GameVersion
    {
        get { return GameConstants.GameVersion; }
    }

    public string GameVersionText
    {
        get { return GameConstants.GameVersionText; }
    }

    public string DeviceType
    {
        // Cached after the first non-empty read, whereas DeviceId is read fresh from SystemInfo
        // every time.
        get
        {
            if (string.IsNullOrEmpty(_deviceType))
            {
                _deviceType = Application.platform.ToString(); 
            }
            return _deviceType;
        }
    }

    public string DeviceId
    {
        get
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }

    public string DeviceModel
    {
        get
        {
            if (string.IsNullOrEmpty(_deviceModel))
            {
                _deviceModel = SystemInfo.deviceModel;
            }
            return _deviceModel;
        }
    }

    public string ChannelId
    {
        get { return GameConstants.ChannelId; }
    }

    /// <summary>
    /// Includes the version number, platform, model, channel and game type; the device id and
    /// version text are left out.
    /// </summary>
    public JsonObject ToJsonObject()
    {
        return new JsonObject()
            {
                {"gameVersion", GameVersion},
                {"deviceType", DeviceType},
                {"deviceModel", DeviceModel},
                {"channelId", ChannelId},
                {"game", GameConstants.GameType}
            };
    }
}
