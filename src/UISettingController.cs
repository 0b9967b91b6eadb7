/*
 * Mirrors three settings (music, sound effects and vibration) in toggles. Start loads the current
 * values from GameSettingManager. OnToggelChanged writes the changed toggle's value back, reports
 * it as an Analytics custom event with an "on" flag, and shows that setting's off marker when it
 * is switched off.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Analytics;

public class UISettingController : MonoBehaviour {

    public UIToggle BGM;
	public GameObject BGM_Off;
	public UIToggle SFX;
	public GameObject SFX_Off;
	public UIToggle Vibrate;
	public GameObject Vibrate_Off;

	// Use this for initialization
	void Start ()
    {
        BGM.value = GameSettingManager.MusicEnable;
        SFX.value = GameSettingManager.SoundEnable;
        Vibrate.value = GameSettingManager.VibrationEnable;

	}

    public void OnToggelChanged(UIToggle toggle)
    {
        // The toggle is matched by reference; a null toggle or one that matches none of the three
        // does nothing.
        if (toggle != null)
        {
            if (toggle == BGM)
            {
                GameSettingManager.MusicEnable = toggle.value;

                Analytics.CustomEvent("SetBGM", new Dictionary<string, object>()
                {
                { "on", toggle.value},
                });


				// The off marker is active exactly when the toggle is off.
				BGM_Off.SetActive (!toggle.value);

            }
            else if (toggle == SFX)
            {
                GameSettingManager.SoundEnable = toggle.value;
                Analytics.CustomEvent("SetSFX", new Dictionary<string, object>()
                {
                { "on", toggle.value},
                });

				SFX_Off.SetActive (!toggle.value);

            }
            else if (toggle == Vibrate)
            {
                GameSettingManager.VibrationEnable = toggle.value;
                Analytics.CustomEvent("SetVibrate", new Dictionary<string, object>()
                {
                { "on", toggle.value },
                });

				Vibrate_Off.SetActive (!toggle.value);

            }
        }
    }
}
