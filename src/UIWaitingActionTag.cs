using UnityEngine;

/// <summary>
/// Only holds a sprite reference for the waiting tag.
/// </summary>
public class UIWaitingActionTag : MonoBehaviour {

    public UISprite Text;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
