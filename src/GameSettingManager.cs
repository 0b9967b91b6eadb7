/*
 * Stores audio, vibration and character settings in PlayerPrefs and applies the audio ones to
 * MasterAudio. Music, sound and vibration are saved inverted, 0 for on and 1 for off, so a missing
 * key (default 0) reads as enabled. IsMartianCharacter is stored directly and also defaults to
 * true. Setting music or sound saves at once and reapplies it; UpdateSettings reapplies both from
 * the stored values.
 */
using System;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;

public static class GameSettingManager
{
    private const string MusicEnableKey = "MusicEnable";
    private const string SoundEnableKey = "SoundEnable";
    private const string SoundBusName = "Sound";
    private const string VibrationEnableKey = "VibrationEnable";
    private const string IsMartianCharacterKey = "IsMartianCharacter"; 

    public static bool MusicEnable
    {
        get
        {
            return PlayerPrefs.GetInt(MusicEnableKey, 0) == 0;
        }
        set
        {
            PlayerPrefs.SetInt(MusicEnableKey, value ? 0 : 1);
            PlayerPrefs.Save();
            UpdateMusic();
        }
    }

    /// <summary>
    /// Mutes or unmutes all playlists and, when a BGMController exists, its BGM; any exception is
    /// caught and ignored, leaving the audio as far as it got.
    /// </summary>
    public static void UpdateMusic()
    {

        try
        {
            if (MusicEnable)
            {
                MasterAudio.UnmuteAllPlaylists();
            }
            else
            {
                MasterAudio.MuteAllPlaylists();
            }
            if (BGMController.Current != null)
            {
                BGMController.Current.MuteBGM(!MusicEnable);
            }
        }
        catch
        {
        }
    }

    public static bool SoundEnable
    {
        get
        {
            return PlayerPrefs.GetInt(SoundEnableKey, 0) == 0;
        }
        set
        {
            PlayerPrefs.SetInt(SoundEnableKey, value ? 0 : 1);
            PlayerPrefs.Save();
            UpdateSound();
        }
    }

    /// <summary>
    /// Affects only buses whose name contains "Sound", e.g. "Sound" or "SoundFx", and leaves other
    /// buses alone; exceptions are ignored.
    /// </summary>
    public static void UpdateSound()
    {
        try
        {
            if (SoundEnable)
            {
                var buses = MasterAudio.GroupBuses.Where(p => p.busName.Contains(SoundBusName));
                foreach (var bus in buses)
                {
                    MasterAudio.UnmuteBus(bus.busName);
                }
            }
            else
            {
                var buses = MasterAudio.GroupBuses.Where(p => p.busName.Contains(SoundBusName));
                foreach (var bus in buses)
                {
                    MasterAudio.MuteBus(bus.busName);
                }
            }
        }
        catch
        {
        }
    }

    public static void UpdateSettings()
    {
        UpdateMusic();
        UpdateSound();
    }

    /// <summary>
    /// Only stored; nothing in this class applies it.
    /// </summary>
    public static bool VibrationEnable
    {
        get
        {
            return PlayerPrefs.GetInt(VibrationEnableKey, 0) == 0;
        }
        set
        {
            PlayerPrefs.SetInt(VibrationEnableKey, value ? 0 : 1);
            PlayerPrefs.Save();
        }
    }

    public static bool IsMartianCharacter
    {
        get
        {
            return PlayerPrefs.GetInt(IsMartianCharacterKey, 1) != 0;
        }
        set
        {
            PlayerPrefs.SetInt(IsMartianCharacterKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

}
