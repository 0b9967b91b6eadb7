/*
 * A button that runs Share on click. When ScreenShot is set, Share captures an image named
 * ImageName through ScreenShotController; subclasses can override Share.
 */
using UnityEngine;

public class UIShareButton : MonoBehaviour {

    public string Title;
    public string Description;

    public bool ScreenShot = false;

    public string ImageName;

    public UIScreenShotController ScreenShotController;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void OnClick()
    {
        Share();
    }

    public virtual void Share()
    {

        if (ScreenShot)
        {
            // Scale 1.0 with the screen size captures at full screen resolution, ignoring the
            // controller's own Scale and size limits.
            string path = ScreenShotController.ShotThumb(1.0f, ImageName,Screen.width,Screen.height);
        }
    }
}
