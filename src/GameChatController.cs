/*
 * Holds the table-chat catalogue and plays its entries by id. The constructor fills the sound
 * table with fifteen male entries, "M1" to "M15", and fifteen female entries, "F1" to "F15". Each
 * entry pairs an audio clip name with its display text. Play routes by type to the sound or
 * expression path. Playing a sound starts the clip through the audio library and sends an
 * OnPlayChat GameMessage with the speaker's uid and the line's text, so receivers of that key can
 * show it.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// A single instance is exposed as GameManager.GameChat.
/// </summary>
public class GameChatController
{
    public GameChatController()
    {
        SoundDatas = new Dictionary<string, PlayerChatData>();
        ExpressionDatas = new Dictionary<string, PlayerChatData>();

        // Male and female entries share their texts and clip numbers; the clip name ends in _M or
        // _W, and the key starts with M or F.
        AddData("Sound", "M1", new PlayerChatData { SoundFileName = "Audio_eqs_chat_01_M", Text = "准备好了" });
        AddData("Sound", "M2", new PlayerChatData { SoundFileName = "Audio_eqs_chat_02_M", Text = "对得好哦" });
        AddData("Sound", "M3", new PlayerChatData { SoundFileName = "Audio_eqs_chat_03_M", Text = "硬是对得安逸" });
        AddData("Sound", "M4", new PlayerChatData { SoundFileName = "Audio_eqs_chat_04_M", Text = "今天手气真顺" });
        AddData("Sound", "M5", new PlayerChatData { SoundFileName = "Audio_eqs_chat_05_M", Text = "今天硬是打不到牌哦" });
        AddData("Sound", "M6", new PlayerChatData { SoundFileName = "Audio_eqs_chat_06_M", Text = "那么快就胡了" });
        AddData("Sound", "M7", new PlayerChatData { SoundFileName = "Audio_eqs_chat_07_M", Text = "快点打出来" });
        AddData("Sound", "M8", new PlayerChatData { SoundFileName = "Audio_eqs_chat_08_M", Text = "今天坐在炮弹上咯" });
        AddData("Sound", "M9", new PlayerChatData { SoundFileName = "Audio_eqs_chat_09_M", Text = "你快点嘛，咋个半天都不出来" });
        AddData("Sound", "M10", new PlayerChatData { SoundFileName = "Audio_eqs_chat_10_M", Text = "瓜娃子，一下直接洗白咯" });
        AddData("Sound", "M11", new PlayerChatData { SoundFileName = "Audio_eqs_chat_11_M", Text = "哎，一手的瞥牌咋个的了" });
        AddData("Sound", "M12", new PlayerChatData { SoundFileName = "Audio_eqs_chat_12_M", Text = "催啥子催，各人都把眼睛放亮些" });
        AddData("Sound", "M13", new PlayerChatData { SoundFileName = "Audio_eqs_chat_13_M", Text = "莫闹了，有啥子闹的，专心耍" });
        AddData("Sound", "M14", new PlayerChatData { SoundFileName = "Audio_eqs_chat_14_M", Text = "快点打撒，紧的悬撒子" });
        AddData("Sound", "M15", new PlayerChatData { SoundFileName = "Audio_eqs_chat_15_M", Text = "脑壳今天是有点桥" });

        AddData("Sound", "F1", new PlayerChatData { SoundFileName = "Audio_eqs_chat_01_W", Text = "准备好了" });
        AddData("Sound", "F2", new PlayerChatData { SoundFileName = "Audio_eqs_chat_02_W", Text = "对得好哦" });
        AddData("Sound", "F3", new PlayerChatData { SoundFileName = "Audio_eqs_chat_03_W", Text = "硬是对得安逸" });
        AddData("Sound", "F4", new PlayerChatData { SoundFileName = "Audio_eqs_chat_04_W", Text = "今天手气真顺" });
        AddData("Sound", "F5", new PlayerChatData { SoundFileName = "Audio_eqs_chat_05_W", Text = "今天硬是打不到牌哦" });
        AddData("Sound", "F6", new PlayerChatData { SoundFileName = "Audio_eqs_chat_06_W", Text = "那么快就胡了" });
        AddData("Sound", "F7", new PlayerChatData { SoundFileName = "Audio_eqs_chat_07_W", Text = "快点打出来" });
        AddData("Sound", "F8", new PlayerChatData { SoundFileName = "Audio_eqs_chat_08_W", Text = "今天坐在炮弹上咯" });
        AddData("Sound", "F9", new PlayerChatData { SoundFileName = "Audio_eqs_chat_09_W", Text = "你快点嘛，咋个半天都不出来" });
        AddData("Sound", "F10", new PlayerChatData { SoundFileName = "Audio_eqs_chat_10_W", Text = "瓜娃子，一下直接洗白咯" });
        AddData("Sound", "F11", new PlayerChatData { SoundFileName = "Audio_eqs_chat_11_W", Text = "哎，一手的瞥牌咋个的了" });
        AddData("Sound", "F12", new PlayerChatData { SoundFileName = "Audio_eqs_chat_12_W", Text = "催啥子催，各人都把眼睛放亮些" });
        AddData("Sound", "F13", new PlayerChatData { SoundFileName = "Audio_eqs_chat_13_W", Text = "莫闹了，有啥子闹的，专心耍" });
        AddData("Sound", "F14", new PlayerChatData { SoundFileName = "Audio_eqs_chat_14_W", Text = "快点打撒，紧的悬撒子" });
        AddData("Sound", "F15", new PlayerChatData { SoundFileName = "Audio_eqs_chat_15_W", Text = "脑壳今天是有点桥" });
    }

    /// <summary>
    /// The setters are private, so only the constructor assigns the tables, but their contents can
    /// still change through AddData or direct access.
    /// </summary>
    public Dictionary<string, PlayerChatData> SoundDatas { get; private set; }
    public Dictionary<string, PlayerChatData> ExpressionDatas { get; private set; }

    /// <summary>
    /// Only "Sound" and "Expression" are recognised; any other type is ignored. Dictionary.Add
    /// throws on a key that is already present, so each key can be added only once per table.
    /// </summary>
    public void AddData(string type, string key, PlayerChatData data)
    {
        switch (type)
        {
            case "Sound":
                SoundDatas.Add(key, data);
                break;
            case "Expression":
                ExpressionDatas.Add(key, data);
                break;
        }
    }

    private void PlayChatSound(int uid, string id)
    {
        // Unknown ids do nothing: no sound is played and no message is sent.
        if (SoundDatas.ContainsKey(id))
        {
            MasterAudio.PlaySound(SoundDatas[id].SoundFileName);

            // IntValue carries the uid of the player who spoke, and Message carries the line shown
            // for it.
            var message = new GameMessage("OnPlayChat")
            {
                IntValue = uid,
                Message = SoundDatas[id].Text
            };
            GameManager.SendGameMessage(message);
        }
    }

    private void PlayExpression(int uid, string id)
    {
        
    }

    /// <summary>
    /// The type must match exactly, including case; other types are ignored.
    /// </summary>
    public void Play(int uid, string type, string id)
    {
        switch (type)
        {
            case "Sound":
                PlayChatSound(uid, id);
                break;
            case "Expression":
                PlayExpression(uid, id);
                break;
        }
    }

    /// <summary>
    /// Returns the live key collection of the sound table, so later AddData calls show up in it; it
    /// is not a snapshot.
    /// </summary>
    internal IEnumerable<string> GetAllSoundKey()
    {
        return SoundDatas.Keys;
    }
}

/// <summary>
/// One chat entry: an audio clip name, an image name and the text to display.
/// </summary>
public class PlayerChatData
{
    public string SoundFileName { get; set; }
    public string Image { get; set; }
    public string Text { get; set; }
}
