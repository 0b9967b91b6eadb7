using UnityEngine;

/// <summary>
/// A keypad key; a click sends its label text to the target as InputCode, and the target needs no
/// such receiver.
/// </summary>
public class UICustomKey : MonoBehaviour
{
	public UILabel Value;
	
	public GameObject Target { get; set; }
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnClick()
	{
		if (Target != null)
		{
			Target.SendMessage("InputCode", Value.text, SendMessageOptions.DontRequireReceiver);
		}
	}
}
