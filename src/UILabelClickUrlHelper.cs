/*
 * When a label is clicked, finds the link URL at the last touch point and navigates to it, or only
 * logs it when IsDebug is set. If no Label is assigned, it falls back to this object's UILabel.
 */
using UnityEngine;

public class UILabelClickUrlHelper : MonoBehaviour
{
    public UILabel Label;
    public bool IsDebug;
	// Use this for initialization
	void Start ()
	{
	    if (Label == null)
	    {
	        Label = GetComponent<UILabel>();
	    }
	}

    void OnClick()
    {
        if (Label != null)
        {
            string url = Label.GetUrlAtPosition(UICamera.lastHit.point);
            if (!string.IsNullOrEmpty(url))
            {
                    // 打开URL
                if (IsDebug)
                {
                    UnityEngine.Debug.Log(url);
                }
                else
                {
                    NavigateManager.Navigate(url);
                }
            }
        }
    }
}
