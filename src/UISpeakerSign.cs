using UnityEngine;

public class UISpeakerSign : MonoBehaviour {

    public UILabel Duration;
    public UISprite Icon;

    public GameObject Container;

    float _duration;

    // Use this for initialization
    void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {
	    if (_duration > 0)
        {
            // Counts down by the frame time, so the sign hides when the clip ends.
            _duration -= Time.deltaTime;

        }
        else
        {
            Container.SetActive(false);
        }
	}

    public void Show(string duration)
    {
        // The duration string is in milliseconds; for example "4500" shows 4" and hides after
        // about 4.5 s. A non-numeric string throws.
        _duration = float.Parse(duration) / 1000.0f;
        Duration.text = (int)_duration + "\"";
        Container.SetActive(true);
    }

    public void Stop()
    {
        Container.SetActive(false);
    }
}
