using UnityEngine;

public class UINewsButton : MonoBehaviour
{
    public UILabel Text;
    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    private string _action;
    public void SetButton(string text, string action)
    {
        Text.text = text;
        _action = action;
    }

    /// <summary>
    /// NGUI calls OnClick through a message, so this method stays private.
    /// </summary>
    void OnClick()
    {
        // The action string stored by SetButton is passed on unchanged; it is null if SetButton
        // was never called.
        GameActionManager.Invoke(_action);
    }
}
