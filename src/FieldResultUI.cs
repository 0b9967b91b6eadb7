/*
 * Shows the result window for one finished game. SetWindowData stores the ResultData as Context
 * and then fills, in order, the win/lose/draw title, the table type label, the winner's melds and
 * score details, and one row per player. A WinnerUid of -1 is treated throughout as a draw with no
 * winner. The share and continue buttons work on the stored Context and on GameManager's current
 * result.
 */
using System;
using System.Linq;

using UnityEngine;

/// <summary>
/// The window of the result of one game. 
/// </summary>
public class FieldResultUI : MonoBehaviour
{
	public GameObject _win;

	public GameObject _lose;

	public GameObject _draw;

	public UILabel _type;

	public GameObject _playCardsInfoUI;

	public UILabel _totalPointLabel;

	public PlayCardsAndPointUI[] _playCardsAndPointUIs;

	public UILabel[] _scoreDetailLabels;

	public UserInfoInResultUI[] _userInfoInResultUIs;
	
	public ResultData Context { get; private set; }

	public void SetWindowData(ResultData data)
	{
		// Context must be set before Init, because every Init step reads it.
		Context = data;
		
		Init();
	}

	public void OnClickShare()
	{
		GameScreenShotMessage message = new GameScreenShotMessage("History");
		GameManager.SendGameMessage(message);
		// The share runs only after the screenshot message has been sent through GameManager,
		// using that message's text.
		PlatformManager.Current.Share(null, null, null, message.Message);
	}

	public void OnClickContinue()
	{
		GC.Collect();

		// When the game has ended, the finish window gets each player's FinalData in PlayerResults
		// order, and GameManager's result is then cleared. The ready-button message is sent in
		// either case.
		if (GameManager.GameResult.End)
		{
			UIWindowController.CreateWindow("FinishWindow", UIWindowState.Show, Context.PlayerResults.Select(p => p.FinalData).ToList());
			GameManager.GameResult = null;
		}

		GameManager.SendGameMessage("OnSetReadyButton");
	}

	private void Init()
	{
		InitTitle();
		InitType();
		InitPlayCardsInfoUI();
		InitUserInfos();
	}

	private void InitTitle()
	{
		// Exactly one of the three title objects is active: my UID wins, -1 draws, and any other
		// winner UID loses.
		_win.SetActive(Context.WinnerUid == GameManager.MyProfile.UID);
		_lose.SetActive(Context.WinnerUid != GameManager.MyProfile.UID && Context.WinnerUid != -1);
		_draw.SetActive(Context.WinnerUid == -1);
	}

	private void InitType()
	{
		_type.text = GameManager.GameTable.Current.GetTypeName();
	}

	private void InitPlayCardsInfoUI()
	{
		// On a draw there is no winner's hand to show, so the panel is hidden and left unfilled.
		_playCardsInfoUI.SetActive(Context.WinnerUid != -1);

		if (Context.WinnerUid == -1)
		{
			return;
		}

		// First throws if no player's UID equals WinnerUid. The meld and detail arrays must hold
		// at least as many slots as the winner has melds and details.
		var playerResultData = Context.PlayerResults.First(x => x.UID == Context.WinnerUid);

		// Total Point
		_totalPointLabel.text = playerResultData.TotalPoint.ToString();

		// Melds
		for (var i = 0; i < playerResultData.Melds.Count; i++)
		{
			_playCardsAndPointUIs[i].Init(playerResultData.Melds[i], playerResultData.KeyCardCodeOfWin);
		}

		// Detail
		ClearScoreDetailLabels();
		for (var i = 0; i < playerResultData.ScoreDetails.Count; i++)
		{
			_scoreDetailLabels[i].text = playerResultData.ScoreDetails[i];
		}
	}

	private void ClearScoreDetailLabels()
	{
		foreach (var label in _scoreDetailLabels)
		{
			label.text = string.Empty;
		}
	}

	private void InitUserInfos()
	{
		// Slots are filled by the index in PlayerResults, so _userInfoInResultUIs needs at least
		// that many entries.
		for (var i = 0; i < Context.PlayerResults.Count; i++)
		{
			var playerResultData = Context.PlayerResults[i];
			var isWinner = playerResultData.UID == Context.WinnerUid;

			_userInfoInResultUIs[i].Init(playerResultData, isWinner);
		}
	}
}
