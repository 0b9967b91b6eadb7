// Stand-in for MasterAudio's PlaylistController: the music player of the device. It keeps the
// started playlist, the clip on its AudioSource and whether it plays, its mute state and its volume,
// which fades over time in the loop; each change is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlaylistController : MonoBehaviour
    {
        AudioSource _source;
        float _volume = 1;
        float _fadeFrom;
        float _fadeTo;
        float _fadeTime;
        float _fadeElapsed;
        bool _fading;

        /// <summary>
        /// The playlist last started; null before any.
        /// </summary>
        public string PlaylistName { get; private set; }

        public bool IsMuted { get; private set; }

        public float Volume
        {
            get { return _volume; }
        }

        /// <summary>
        /// The source the music plays on: its clip is the current clip, isPlaying tells whether it
        /// plays (paused or never started: false).
        /// </summary>
        public AudioSource CurrentPlaylistSource
        {
            get
            {
                if (!_source)
                    _source = GetComponent<AudioSource>();
                if (!_source)
                    _source = gameObject.AddComponent<AudioSource>();
                return _source;
            }
        }

        /// <summary>
        /// The controller that MasterAudio's playlist calls drive: the first one alive, or else a
        /// persistent object named "PlaylistController" made on first use.
        /// </summary>
        internal static PlaylistController Main
        {
            get
            {
                var found = FindObjectsOfType<PlaylistController>().FirstOrDefault();
                if (!found)
                {
                    var go = new GameObject("PlaylistController");
                    DontDestroyOnLoad(go);
                    found = go.AddComponent<PlaylistController>();
                }
                return found;
            }
        }

        internal static IEnumerable<PlaylistController> All
        {
            get
            {
                // Main makes the first controller when there is none yet.
                var main = Main;
                return FindObjectsOfType<PlaylistController>();
            }
        }

        public static PlaylistController InstanceByName(string playlistControllerName, bool errorIfNotFound = true)
        {
            var found = All.FirstOrDefault(p => p.name == playlistControllerName);
            if (found == null && errorIfNotFound)
                Debug.LogError("Could not find Playlist Controller '" + playlistControllerName + "'.");
            return found;
        }

        void Update()
        {
            if (!_fading)
                return;
            _fadeElapsed += Time.deltaTime;
            var t = Mathf.Clamp01(_fadeElapsed / _fadeTime);
            _volume = Mathf.Lerp(_fadeFrom, _fadeTo, t);
            if (t >= 1)
                _fading = false;
        }

        internal void StartPlaylist(string playlistName)
        {
            PlaylistName = playlistName;
            var source = CurrentPlaylistSource;
            source.isPlaying = source.clip != null;
            Console.WriteLine("[Playlist] " + name + ": start " + playlistName);
        }

        internal void Pause()
        {
            CurrentPlaylistSource.isPlaying = false;
            Console.WriteLine("[Playlist] " + name + ": pause");
        }

        internal bool PlayClip(string clipName)
        {
            if (PlaylistName == null)
            {
                Debug.LogError("Playlist Controller '" + name + "' has no playlist started, so clip '" + clipName + "' cannot play.");
                return false;
            }
            var source = CurrentPlaylistSource;
            source.clip = new AudioClip { name = clipName };
            source.isPlaying = true;
            Console.WriteLine("[Playlist] " + name + ": play " + clipName + (IsMuted ? " (muted)" : string.Empty));
            return true;
        }

        internal void SetMuted(bool muted)
        {
            IsMuted = muted;
            Console.WriteLine("[Playlist] " + name + (muted ? ": muted" : ": unmuted"));
        }

        internal void FadeToVolume(float targetVolume, float fadeTime)
        {
            Console.WriteLine("[Playlist] " + name + ": fade to " + targetVolume + " in " + fadeTime + " s");
            if (fadeTime <= 0)
            {
                _volume = targetVolume;
                _fading = false;
                return;
            }
            _fadeFrom = _volume;
            _fadeTo = targetVolume;
            _fadeTime = fadeTime;
            _fadeElapsed = 0;
            _fading = true;
        }
    }
}
