using UnityEngine;

/// <summary>
/// Background music played by an AudioSource of a scene, beside the Master Audio playlists.
/// </summary>
public class BGMController : MonoBehaviour
{
    public static BGMController Current { get; private set; }

    void Awake()
    {
        Current = this;
    }

    void OnDestroy()
    {
        if (Current == this)
        {
            Current = null;
        }
    }

    public void MuteBGM(bool mute)
    {
        GetComponent<AudioSource>().enabled = !mute;
    }
}
