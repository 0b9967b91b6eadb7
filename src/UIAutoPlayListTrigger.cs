using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class UIAutoPlayListTrigger : MonoBehaviour
{
	
	public string      StartPlaylist;
	public string      PlaylistClip;
	public bool  PlayOnlyStoped;

    void Start()
    {

    }

    void Update()
    {

    }

    public void OnEnable()
    {
        StartCoroutine(BeginPlaylist());
    }

    public void OnDisable()
    {
    }

    public IEnumerator BeginPlaylist()
    {
        // Waits for the end of the frame so that MasterAudio is set up before the playlist calls
        // run.
        yield return new WaitForEndOfFrame();
       

        // Without PlayOnlyStoped the clip always restarts. With it, the clip restarts only when a
        // different track is playing or nothing is.
        if (!PlayOnlyStoped)
        {
            MasterAudio.StartPlaylist(StartPlaylist);
            MasterAudio.PausePlaylist();
            MasterAudio.TriggerPlaylistClip(PlaylistClip);
        }
		else
		{
			// if we have a big scene, we might prefer not to restart the theme if it was already playing.
			var playlist = PlaylistController.InstanceByName("PlaylistController", true);
			if (playlist != null) {
				// restart the playlist because music was off or a different track
				if (playlist.CurrentPlaylistSource && playlist.CurrentPlaylistSource.clip) {

					if (playlist.CurrentPlaylistSource.clip.name != PlaylistClip || !playlist.CurrentPlaylistSource.isPlaying)
					{
						MasterAudio.PausePlaylist();
						MasterAudio.TriggerPlaylistClip(PlaylistClip);
					}
				} else {
					// start the playlist because music was off or playlist not started this instance
					MasterAudio.StartPlaylist(StartPlaylist);
					MasterAudio.PausePlaylist();
					MasterAudio.TriggerPlaylistClip(PlaylistClip);
				}
			}
		}


    }
}
