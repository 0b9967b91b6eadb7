/*
 * A create-room option button with a normal and a selected label, both filled by SetButtonData; a
 * click runs the stored action and then sends OnSelected to the stored target.
 */
using UnityEngine;
using System;

public class UICreateRoomButton : MonoBehaviour
{
	public UILabel Text;
	public UILabel TextSelected;

	Action _onClick;
	GameObject _target;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetButtonData(string text, Action onClick, GameObject target)
	{
		Text.text = text;
		// The single-text overload shows the same text in both states.
		TextSelected.text = text;

		_onClick = onClick;
		_target = target;
	}

	public void SetButtonData(string text, string textSelected, Action onClick, GameObject target)
	{
		Text.text = text;
		TextSelected.text = textSelected;

		_onClick = onClick;
		_target = target;
	}

	void OnClick()
	{
		if (_onClick != null)
		{
			_onClick();
		}
		if (_target != null)
		{
			_target.SendMessage("OnSelected");
		}
	}
}
