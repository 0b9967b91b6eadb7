/*
 * Requests the game news list from the server on Start, parses the reply into GameNewsData
 * entries, and builds a column of category buttons plus a table of news items for the chosen
 * category. A clicked category button sends CreateNewsContens back to this window by message,
 * which destroys the current items and builds the ones for that category. SetWindowArgs can
 * preselect a category by ID before the reply arrives; otherwise the first button is chosen.
 * _currentID stops the same category from being rebuilt twice in a row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using System.Linq;

public class UINewsWindow : MonoBehaviour
{
	public UILabel Title;
	public UISprite Mask;
	public UIGrid ButtonContainer;
	public UITable NewsContainer;
	public UINewstypeButton ButtonTemplate;
	public UINewsContent NewsTemplate;
	public UIScrollView S_btn;
	public UIScrollView S_news;
						
	private List<GameNewsData> _gameNewsList = new List<GameNewsData>();
	private List<UINewstypeButton> _buttons = new List<UINewstypeButton>();
	private List<UINewsContent> _newsContents = new List<UINewsContent>();
	public void Awake()
	{ 
	}
	// Use this for initialization
	void Start ()
	{
		ButtonTemplate.gameObject.SetActive(false);
		NewsTemplate.gameObject.SetActive(false);
		ToLoadData();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	public void SetTitle(string title)
	{ 
		Title.text = title;
	}

	private string _defaultButtonID;
	private string _currentID;
	public void SetWindowArgs(string datas)
	{ 
		_defaultButtonID = datas;
	}
	
	private void ToLoadData()
	{
		GameManager.Network.Request("connector.gameHandler.getGameNews").OnResponse(OnGameNewsResponse);
	}
	private void CreateButtons()
	{ 
		foreach(var gameNews in _gameNewsList)
		{
			CreateButton(gameNews);
		}
		ButtonContainer.Reposition();
		S_btn.ResetPosition();

		// Falls back to the first button when no ID matches or none was set. _buttons is non-empty
		// here because CreateButtons only runs after a non-empty items array, and each item yields
		// one button.
		var baseButton = _buttons.FirstOrDefault(p=>p.Data.ID == _defaultButtonID);
		if(baseButton == null)
			baseButton = _buttons[0];
		baseButton.OnClick();
		// Button scrolling is only enabled with seven or more buttons, so a short list stays
		// fixed.
		S_btn.enabled = _buttons.Count >= 7;
	}
	
	private void CreateButton(GameNewsData data)
	{ 
		GameObject goButton = NGUITools.AddChild(ButtonContainer.gameObject, ButtonTemplate.gameObject);
		goButton.gameObject.SetActive(true);
		// Names get a two-digit index, so the fourth button becomes NewsButton_03.
		goButton.name = "NewsButton_" + _buttons.Count.ToString("D2");
		var uiButton = goButton.GetComponent<UINewstypeButton>(); 
		uiButton.SetButton(data.Button, data.News,this.gameObject);
		_buttons.Add(uiButton);
	}
	
	private void CreateNewsContens(string id)
	{
		// Repeated clicks on the category already shown return here, so its items are not
		// destroyed and rebuilt.
		if(_currentID == id)
			return;
		
		_currentID = id;
		TryClear();
		var gameNewsData = _gameNewsList.FirstOrDefault(p=>p.Button.ID == id);
		foreach (var news in gameNewsData.News)
		{ 
			CreateNewsContent(news);
		}
	
		// Marked for layout on the table's next update rather than laid out at once.
		NewsContainer.repositionNow = true;
		S_news.ResetPosition();
	}
	
	private void TryClear ()
	{
		if (_newsContents.Count > 0)
		{ 
			foreach (var news in _newsContents)
			{ 
				Destroy(news.gameObject);
			}
			_newsContents.Clear();
		}
	}
	
	private void CreateNewsContent(NewsContentData data)
	{
		GameObject goNews = NGUITools.AddChild(NewsContainer.gameObject, NewsTemplate.gameObject);
		goNews.SetActive(true);
		goNews.name = "News_" + NewsContainer.GetChildList().Count.ToString("D2");
		var uiNews = goNews.GetComponent<UINewsContent>();
		uiNews.Init(data);
		_newsContents.Add(uiNews);
	}
	
	private void OnGameNewsResponse(NetworkRequest response, JsonObject data)
	{
		Title.text = data.Get<string>("title");
		var items = data.GetArray( "items");
		if (items != null && items.Count > 0)
		{
			// A fresh list replaces any earlier one. An empty or missing items array leaves the
			// old list and the buttons untouched.
			_gameNewsList = new List<GameNewsData>();
			foreach (JsonObject eventData in items)
			{
				var gameNewsData = new GameNewsData();
				gameNewsData.Button.ID	= eventData.Get<string>("_id");
				gameNewsData.Button.IconUrl = eventData.Get<string>("icon");
				gameNewsData.Button.Text = eventData.Get<string>("text");
                gameNewsData.Button.Flag = eventData.Get<string>("flag");
                gameNewsData.Button.FlagScale = eventData.Get<float>("flagScale");
				var contents = eventData.GetArray( "contents");
                if (contents != null)
				{
					foreach (JsonObject newsData in contents)
					{ 
						var newsContent = new NewsContentData();
						newsContent.Title = newsData.Get<string>("title");
						newsContent.Content = newsData.Get<string>("text");
						var buttons = newsData.GetArray("buttons");
						if (buttons != null && buttons.Count > 0)
						{ 
							foreach (JsonObject buttonData in buttons)
							{
								var newsButton = new NewsButtonData();

								newsButton.Text = buttonData.Get<string>("text");
								newsButton.Action = buttonData.Get<string>("action");
								newsContent.Buttons.Add(newsButton);
							}
						}
						
						gameNewsData.News.Add(newsContent);
					}
				}
				_gameNewsList.Add(gameNewsData);
			}
			CreateButtons();
		}
	}
}
