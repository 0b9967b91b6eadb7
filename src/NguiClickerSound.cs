/*
 * Plays the MasterAudio sound named in SoundName when OnClick is called. An empty or unset name
 * plays nothing.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class NguiClickerSound : MonoBehaviour
{

    public string SoundName;

    void Start()
    {

    }

    void Update()
    {

    }

    public void OnClick()
    {
        if (!string.IsNullOrEmpty(SoundName))
        {
            MasterAudio.PlaySound(SoundName);
        }
    }

}
