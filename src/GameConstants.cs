/*
 * Central constants for server addresses, version and channel identifiers, event keys, share texts
 * and sound names, plus the global debug-output switch read by DebugOutput.
 */
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

internal class GameConstants
{

    const string GateServerIp_Dev_Default = "192.168.1.200";

    public const string GateServerIp_Online = "sceqs.sample-games.example";

    /// <summary>
    /// Static and writable, unlike the online constant, so it can be changed at runtime.
    /// </summary>
    public static string GateServerIp = "data.sample-games.example";
    /// <summary>
    /// A development address stored in PlayerPrefs under "GateServerIp_Dev" overrides the built-in
    /// default; an empty or missing entry falls back to the default.
    /// </summary>
    public static string GateServerIp_Dev
    {
        get
        {
            var ip = PlayerPrefs.GetString("GateServerIp_Dev");
            if (string.IsNullOrEmpty(ip))
            {
                ip = GateServerIp_Dev_Default;
            }
            return ip;
        }

    }

    public const int GateServerPort = 85;
    /// <summary>
    /// Off by default, which silences every DebugOutput call until code sets it to true.
    /// </summary>
    public static bool IsOutputDebug = false;

    public const int GameVersion = 1110;
    public const string GameVersionText = "v1.1.1";
    public const string ChannelId = "Tester";
    public const string GameType = "ScEqs";

    public const string Event_GameTable_OnInitTableState = "GameTable.OnInitTableState";
    public const string Event_GameTable_OnUpdatePokers = "GameTable.OnUpdatePokers";
    public const string Event_GameTable_OnUpdateTableState = "GameTable.OnUpdateTableState";
    public const string Event_GameTable_OnAction = "GameTable.OnAction";
    public const string Event_GameTable_OnUpdatePlayers = "GameTable.OnUpdatePlayers";

    public const string Event_OnGameActions = "OnGameActions";
    public const string Event_GameRoom_OnGameResult = "GameRoom.OnGameResult";

    /// <summary>
    /// Share_Title_RoomId takes one format argument and Share_Text_RoomId takes two, so
    /// string.Format calls must supply matching counts.
    /// </summary>
    public const string Share_Title_RoomId = "贰柒拾【房号:{0}】";
    public const string Share_Text_RoomId = "我在星河贰柒拾玩{0}，房号：{1}，速度来加入！";
    public const string Share_Title_History = "我在【星河贰柒拾】的最新战绩";
    public const string Share_Text_History = "星河贰柒拾，最地道的四川贰柒拾，还不快来战！";
    public const string Share_Url = "http://www.sample-games.example/sceqs.html";
    public const string Share_Url_RoomId = "http://www.sample-games.example/sceqs.html?roomId={0}";
    public const string Share_MediaPath = "http://img.sample-games.example/images/icon_sceqs_new.png";

    public const string ButtonClickSoundName = "Audio_Button_Click";
    public const string CardClickSoundName = "Audio_Card_Click";
}
