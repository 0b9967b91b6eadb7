/*
 * Builds, once from Start, a grid of chat sound entries filtered by the player's gender and hides
 * the window on close. Each entry is a Template clone aimed back at this window, and no list of
 * entries is kept.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIChatWindow : MonoBehaviour
{
	public UIGrid Container;
	public UIScrollView Scroll;
	public UIPlaySoundTrigger Template;
	public UICoolingComponent Button; 
	// Use this for initialization
	void Start ()
    {
	    Init();
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
	public void Init()
	{ 	
		IEnumerable<string> keys;
		if(GameManager.MyProfile.IsMale)
		{ 
			// Male players get keys starting with "M", and everyone else gets keys starting with
			// "F".
			keys = GameManager.GameChat.GetAllSoundKey().Where(p=>p.StartsWith("M"));
		}
		else
		{ 
			keys = GameManager.GameChat.GetAllSoundKey().Where(p=>p.StartsWith("F"));
		}
		
		foreach (var id in keys)
		{
			var goChat = NGUITools.AddChild(Container.gameObject, Template.gameObject);
			goChat.SetActive(true);
			var uiChat = goChat.GetComponent<UIPlaySoundTrigger>();
		    uiChat.Target = this.gameObject;
			uiChat.Type = "Sound";
			uiChat.Id = id;
			uiChat.Text.text = GameManager.GameChat.SoundDatas[id].Text;
			uiChat.name = "Chat_" + Container.GetChildList().Count;
		}
		// Layout and scroll reset run after all clones exist, so the grid sees every entry.
		Container.Reposition();
		Scroll.ResetPosition();
	}

	public void CloseWindow()
	{ 
		Button.StartCD();
		GetComponent<UIWindow>().HideWindow();
	}
}
