/*
 * Renders one news item from NewsContentData. It fills in the title and body, clones zero or more
 * action buttons from ButtonTemplate under ButtonContainer, then stretches the background to fit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class UINewsContent : MonoBehaviour
{
    public UILabel Title;
    public UILabel Content;
    public UINewsButton ButtonTemplate;
    public UITable ButtonContainer;
    public UISprite BG;
    public int ButtonHeight = 86;
    private List<UINewsButton> _buttons = new List<UINewsButton>();
    // Use this for initialization
    void Start ()
    {
        ButtonTemplate.gameObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}
    public void Init(NewsContentData data)
    {
        Title.text = data.Title;
        Content.text = data.Content;
        foreach (var buttonData in data.Buttons)
        {
            CreateButton(buttonData);
        }
        ButtonContainer.Reposition();
        // Background height is the body height plus 114, plus ButtonHeight only when at least one
        // button exists. For example, a 200-high body with buttons gives 200 + 114 + 86 = 400, and
        // without buttons it gives 314.
        BG.height = Content.height + 114 + (_buttons.Count > 0 ? ButtonHeight : 0);
    }
    private void CreateButton(NewsButtonData data)
    {
        GameObject goButton = NGUITools.AddChild(ButtonContainer.gameObject, ButtonTemplate.gameObject);
        goButton.SetActive(true);
        var uiButton = goButton.GetComponent<UINewsButton>();
        uiButton.SetButton(data.Text, data.Action);
        goButton.GetComponent<UISprite>().ResetAndUpdateAnchors();

        _buttons.Add(uiButton);
    }
}
