/*
 * Scales this object uniformly by the gap between the Left and Right anchors divided by
 * Root.manualWidth, times Rate. The scale is recomputed whenever that gap changes.
 */
using UnityEngine;

public class UIScaleController : MonoBehaviour {

    public UIAnchor Left;
    public UIAnchor Right;
    public UIRoot Root;
    public float Rate = 1.0f;

    float _currentWidth = 0f;
	// Use this for initialization
	void Start () {
        ChangeScale();

	}
	
	// Update is called once per frame
	void Update () {
        if (_currentWidth != Right.transform.localPosition.x - Left.transform.localPosition.x)
        {
            ChangeScale();
        }
	}

    public void ChangeScale()
    {
        _currentWidth = (Right.transform.localPosition.x - Left.transform.localPosition.x);
        // For example, a gap of 640 with manualWidth 1280 and Rate 1 gives a scale of 0.5.
        var scaleRate = _currentWidth / Root.manualWidth;
        transform.localScale = scaleRate * Vector3.one * Rate;
    }
}
