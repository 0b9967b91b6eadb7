/*
 * A category button in the news list. SetButton stores its data and target window, loads the icon
 * and flag images, and writes the caption to every label. OnClick asks the target to show this
 * category's news and turns this toggle on.
 */
using UnityEngine;
using System.Collections.Generic;


public class UINewstypeButton : MonoBehaviour
{
	public UITexture		 Icon;
	public UITexture		 Mask;
	public UILabel[]		 Text;
	public UIToggle			 Toggle;
		
	private float _flagScale;
	
	private GameObject _target;
	private List<NewsContentData> _contents = new List<NewsContentData>();
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	public GameNewsTypeButtonData Data { get; private set; } 
	public void SetButton(GameNewsTypeButtonData data, List<NewsContentData> contents, GameObject target)
	{
		Data = data;
		_target = target;
		if (!string.IsNullOrEmpty(data.IconUrl))
		{ 
			CacheFileManager.SetImage(data.IconUrl, Icon);
		}
		else
		{
			// With no icon URL, the icon is collapsed to one unit wide instead of loaded.
			Icon.width = 1;
		}
		
		if (!string.IsNullOrEmpty(data.Flag))
			CacheFileManager.SetImage(data.Flag, Mask);
		foreach (var item in Text) 
		{
			item.text = data.Text;
		}
        _flagScale = data.FlagScale;
		_contents = contents;
	}
	public void OnClick ()
	{
		_target.SendMessage("CreateNewsContens", Data.ID, SendMessageOptions.DontRequireReceiver);
		Toggle.Set(true);
	}
}
