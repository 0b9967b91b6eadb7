/*
 * Fills one player's row in the result window. The name and portrait come from GameManager's local
 * player info for the row's UID. The UID and scores come from the result data, and the winner and
 * host markers are shown from the flags.
 */
using UnityEngine;

public class UserInfoInResultUI : MonoBehaviour
{
	public UILabel _uidLabel;

	public UILabel _nameLabel;

	public UITexture _portraitTexture;

	public UILabel _scoreLabel;

	public UILabel _totalScoreLabel;

	public GameObject _winGameObject;

	public GameObject _hostGameObject;

	public void Init(PlayerResultData data, bool isWinner)
	{
		var playerInfo = GameManager.Players.GetPlayerInfoLocal(data.UID);

		_uidLabel.text = $"UID: {data.UID}";
		_nameLabel.text = playerInfo.NickName;
		
		CacheFileManager.SetImage(playerInfo.AvatarUrl, _portraitTexture);

		_totalScoreLabel.text = data.TotalScore.ToString();
		
		_winGameObject.SetActive(isWinner);
		
		_hostGameObject.SetActive(data.Host);

		InitScore(data.Score);
	}

	private void InitScore(int score)
	{
		var scoreStr = score.ToString();
		// A positive score gets a leading "+". Each sign (above, at or below zero) gets its own
		// fixed label color, and zero uses white.
		if(score > 0)
		{
			_scoreLabel.text = "+" + scoreStr;
			_scoreLabel.color = new Color(250 / 255.0f, 91 / 255.0f, 91 / 255.0f);
		}
		else if(score == 0)
		{
			_scoreLabel.text = scoreStr;
			_scoreLabel.color = new Color(255 / 255.0f, 255 / 255.0f, 255 / 255.0f);
		}
		else
		{
			_scoreLabel.text = scoreStr;
			_scoreLabel.color = new Color((255 / 255.0f), (248 / 255.0f), (57 / 255.0f));
		}

	}
}
