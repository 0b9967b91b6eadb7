// Stand-in for the MasterAudio sound manager, played as a device: it keeps its sound groups as child
// objects, its buses and their mute state, and records and prints every sound it is asked to play.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// `using DarkTonic;` (GameSFXController.cs) needs no type of its own: the namespace exists as the
// parent of this one.
namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// A bus: sound groups are routed through it, and muting it silences them.
    /// </summary>
    public class GroupBus
    {
        public string busName;

        public bool isMuted;
    }

    /// <summary>
    /// One PlaySound call as the device took it.
    /// </summary>
    public class PlayedSound
    {
        public PlayedSound(string soundName, string busName, bool muted, bool missing)
        {
            SoundName = soundName;
            BusName = busName;
            Muted = muted;
            Missing = missing;
        }

        public string SoundName { get; private set; }

        /// <summary>
        /// The bus of the sound group; null when the group has none or does not exist.
        /// </summary>
        public string BusName { get; private set; }

        /// <summary>
        /// The group's bus was muted, so nothing was heard.
        /// </summary>
        public bool Muted { get; private set; }

        /// <summary>
        /// No sound group of that name is a child of MasterAudio, so nothing was heard.
        /// </summary>
        public bool Missing { get; private set; }

        public bool Played
        {
            get { return !Muted && !Missing; }
        }

        public override string ToString()
        {
            if (Missing)
                return SoundName + " (no such sound group)";
            if (Muted)
                return SoundName + " (muted: bus " + BusName + ")";
            return SoundName;
        }
    }

    public class MasterAudio : MonoBehaviour
    {
        static MasterAudio s_instance;

        readonly List<GroupBus> _groupBuses = new List<GroupBus>();
        readonly Dictionary<string, string> _busOfGroup = new Dictionary<string, string>();

        /// <summary>
        /// Every PlaySound call since the start, in order, whether it was heard or not.
        /// </summary>
        public static readonly List<PlayedSound> PlayedSounds = new List<PlayedSound>();

        /// <summary>
        /// The one MasterAudio object: the one a scene holds, or else a persistent object named
        /// "MasterAudio" made on first use. Its children are the sound groups.
        /// </summary>
        public static MasterAudio Instance
        {
            get
            {
                if (!s_instance)
                    s_instance = FindObjectsOfType<MasterAudio>().FirstOrDefault();
                if (!s_instance)
                {
                    var go = new GameObject("MasterAudio");
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<MasterAudio>();
                }
                return s_instance;
            }
        }

        public static List<GroupBus> GroupBuses
        {
            get { return Instance._groupBuses; }
        }

        /// <summary>
        /// Whether every playlist controller is muted (none counts as muted).
        /// </summary>
        public static bool PlaylistsMuted
        {
            get { return PlaylistController.All.All(p => p.IsMuted); }
        }

        void Awake()
        {
            if (s_instance && s_instance != this)
            {
                Destroy(gameObject);
                return;
            }
            s_instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void OnDestroy()
        {
            if (ReferenceEquals(s_instance, this))
                s_instance = null;
        }

        /// <summary>
        /// For the host: adds a sound group (a child object of that name) routed through the named
        /// bus, which is made if it is new; a null bus leaves the group on no bus.
        /// </summary>
        public static GameObject AddSoundGroup(string groupName, string busName)
        {
            var ma = Instance;
            var group = ma.transform.Find(groupName);
            if (group == null)
            {
                group = new GameObject(groupName).transform;
                group.SetParent(ma.transform, false);
            }
            if (busName != null)
            {
                if (!ma._groupBuses.Any(b => b.busName == busName))
                    ma._groupBuses.Add(new GroupBus { busName = busName });
                ma._busOfGroup[groupName] = busName;
            }
            return group.gameObject;
        }

        public static void PlaySound(string sType)
        {
            var ma = Instance;
            bool missing = ma.transform.Find(sType) == null;
            string busName;
            ma._busOfGroup.TryGetValue(sType, out busName);
            var bus = ma._groupBuses.FirstOrDefault(b => b.busName == busName);
            var record = new PlayedSound(sType, missing ? null : busName, !missing && bus != null && bus.isMuted, missing);
            PlayedSounds.Add(record);
            Console.WriteLine("[Sound] " + record);
        }

        public static void MuteBus(string busName)
        {
            SetBusMuted(busName, true);
        }

        public static void UnmuteBus(string busName)
        {
            SetBusMuted(busName, false);
        }

        static void SetBusMuted(string busName, bool muted)
        {
            var bus = GroupBuses.FirstOrDefault(b => b.busName == busName);
            if (bus == null)
            {
                Debug.LogError("Could not find bus '" + busName + "'.");
                return;
            }
            bus.isMuted = muted;
            Console.WriteLine("[Sound] bus " + busName + (muted ? " muted" : " unmuted"));
        }

        public static void MuteAllPlaylists()
        {
            foreach (var playlist in PlaylistController.All)
                playlist.SetMuted(true);
        }

        public static void UnmuteAllPlaylists()
        {
            foreach (var playlist in PlaylistController.All)
                playlist.SetMuted(false);
        }

        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
        {
            foreach (var playlist in PlaylistController.All)
                playlist.FadeToVolume(targetVolume, fadeTime);
        }

        public static void StartPlaylist(string playlistName)
        {
            PlaylistController.Main.StartPlaylist(playlistName);
        }

        public static void PausePlaylist()
        {
            PlaylistController.Main.Pause();
        }

        public static bool TriggerPlaylistClip(string clipName)
        {
            return PlaylistController.Main.PlayClip(clipName);
        }
    }
}
