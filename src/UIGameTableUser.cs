/*
 * Drives one seat at the card table. Player identity comes from SetPlayerBaseData and
 * UIPlayerInfoSetter, and round state comes from SetGameInfo. Update turns that state into the
 * countdown, the cards-left count, the finish sign and the group signs each frame. The countdown
 * runs for the seat whose UID equals the table's PlayingUid, and "OnLeaveTip" messages report when
 * that seat loses the turn or an opponent's time runs out. Score changes animate through
 * ScoreValue and TweenValue, and bubbles pop through a coroutine.
 */
using System.Collections;
using UnityEngine;
using System;
using DG.Tweening;

public class UIGameTableUser : MonoBehaviour {

	public enum UserPosition
	{
		Default,
		Left,
		Right,
		Up,
		Down,
	}
	/// <summary>
	/// 地主、农民状态。
	/// Reset用于一局开始前所有信息重置。
	/// 在结束时，无论是地主的人赢了还是输了，
	/// 场上地主状态都不会变为农民。
	/// 当地主赢了，则变为Landlord，输了则变为Farmer
	/// </summary>
	public enum LandlordState
	{
		Landlord,
		Farmer,
		Reset
	}

	public UILabel Name;
	public UILabel UID;
	public UITexture AvatarTexture;
	public UILabel ScoreLabel;
    public UISprite Ready;
	public GameObject OfflineSign;
	public UILabel TimeLabel;
	public GameObject Bubble;
	public UILabel BubbleText;

	public GameObject InfoBG;
    //房主标志
    public UISprite OwnerSign;

	public UILabel CardsCount;
	public UISprite HuSign;
	public UISprite[] GroupSign;
	internal PlayerInfoData BaseInfo;
	internal GameInfoData GameInfo;
	private int _lastPokerCount;

	private bool _autoPlay;

	private bool _isPlaying;

	public GameObject _banker;

	public GameObject _highlighting;

	/// <summary>
	/// Banker state lives only in the _banker object's active flag, so Awake and Clear reset it.
	/// </summary>
	public bool IsBanker
	{
		get
		{
			return _banker.activeSelf;
		}
		set
		{
			_banker.SetActive(value);
		}
	}

	public bool IsHighlighting
	{
		get
		{
			return _highlighting.activeSelf;
		}
		set
		{
			_highlighting.SetActive(value);
		}
	}
    private UIPlayerInfoSetter _playerInfoSetter;
    
    /// <summary>
    /// Starts at -1, which matches no group, so the first SetGroup call with any group updates the
    /// signs.
    /// </summary>
    private int _lastGroup = -1;
    // Use this for initialization
    void Awake()
    {
        if (TimeLabel != null)
        {
            TimeLabel.text = "0";
        }
        OfflineSign.SetActive(false);
        OwnerSign.gameObject.SetActive(false);
        HuSign.gameObject.SetActive(false);
        // The bubble stays active at zero scale so that showing and hiding it is done by scaling
        // alone.
        Bubble.transform.localScale = Vector3.zero;
        Bubble.SetActive(true);

        InfoBG.SetActive(false);
        _banker.SetActive(false);
    }

    private float _lastTime { get; set; }
    void Update()
    {
        if (BaseInfo != null)
        {
            if (TimeLabel != null)
            {
                if (GameInfo != null)
                {
                    if (GameManager.GameTable.Current != null)
                    {
                        // Another seat holds the turn: hide this countdown once and send
                        // OnLeaveTip with IntValue 0.
                        if (BaseInfo.UID != GameManager.GameTable.Current.PlayingUid)
                        {
                            if (TimeLabel.gameObject.activeSelf)
                            {
                                TimeLabel.gameObject.SetActive(false);
                                GameMessage msg = new GameMessage("OnLeaveTip");
                                msg.IntValue = 0;
                                GameManager.SendGameMessage(msg);
                            }
                        }
                        else
                        {
                            // Time left is TimeLeft minus the seconds elapsed since StartTime; for
                            // example, TimeLeft 15 with 4.2 s elapsed gives 10.8, shown as 11.
                            GameInfo.Timer = (float)(GameInfo.TimeLeft - (DateTime.Now - GameInfo.StartTime).TotalSeconds);
                            // Clamped at zero so the label never shows a negative value;
                            // TimeOutAnimation then starts the shake.
                            if (GameInfo.Timer <= 0)
                            {
                                GameInfo.Timer = 0;
                                TimeOutAnimation();
                            }
                            if (_lastTime != GameInfo.Timer)
                            {
                                _lastTime = Mathf.CeilToInt(GameInfo.Timer);
                                TimeLabel.text = _lastTime.ToString();
                                // When an online opponent's time reaches zero, OnLeaveTip is sent
                                // with IntValue 1 rather than the 0 sent when the turn moves away.
                                if (GameInfo != null && GameInfo.Timer<=0
                                    && GameInfo.UID != GameManager.MyProfile.UID
                                    && !GameInfo.IsOffline)
                                {
                                    GameMessage msg = new GameMessage("OnLeaveTip");
                                    msg.IntValue = 1;
                                    GameManager.SendGameMessage(msg);
                                }
                            }
                            // The label is shown again only during ONPLAY, and only for a player
                            // who has not finished (FinishedIndex 0 or below).
                            if (GameManager.GameTable.Current.PlayingState == GameState.ONPLAY && !TimeLabel.gameObject.activeSelf) 
                            {
                                if (GameInfo.FinishedIndex <= 0) {
                                    //正在游戏
                                    TimeLabel.gameObject.SetActive(true);
                                }
                            }
                        }
                    }else {
                        TimeLabel.gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            if (TimeLabel != null)
            {
                TimeLabel.gameObject.SetActive(false);
            }
        }

        if (CardsCount != null)
        {
            if (GameInfo != null)
            {
                // An empty seat (no BaseInfo, or UID 0) or a seat with no cards left hides the
                // count.
                if (BaseInfo == null || BaseInfo.UID == 0)
                {
                    CardsCount.gameObject.SetActive(false);
                }
                else if (GameInfo.PokersLeft > 0)
                {
                    CardsCount.gameObject.SetActive(true);
                    CardsCount.text = GameInfo.PokersLeft.ToString();
                }
                else
                {
                    CardsCount.gameObject.SetActive(false);
                }
            }
        }

        if (HuSign != null)
        {
            if (GameInfo != null)
            {
                SetFinishedIndex();
            }
            else {
                HuSign.gameObject.SetActive(false);
            }
        }
        // At least two sprites are required, because SetGroup indexes GroupSign[0] and
        // GroupSign[1] directly.
        if (GroupSign != null && GroupSign.Length >= 2)
        {
            if (GameInfo == null)
            {
                for (int i = 0; i < GroupSign.Length; i++)
                {
                    GroupSign[i].gameObject.SetActive(false);
                }
            }
            else
            {
                SetGroup();
            }
        }
    }

    /// <summary>
    /// Acts only when Group changes. Group 0 hides every sign, 1 and 2 show only the first sprite
    /// as Pub_Card1 or Pub_Card2, and 3 shows each sprite with its index number; any other value
    /// leaves the signs unchanged.
    /// </summary>
    private void SetGroup() {
        if (GameInfo.Group != _lastGroup)
        {
            _lastGroup = GameInfo.Group;
            switch (GameInfo.Group)
            {
                case 0:
                    for (int i = 0; i < GroupSign.Length; i++)
                    {
                        GroupSign[i].gameObject.SetActive(false);
                    }
                    break;
                case 1:
                    GroupSign[0].gameObject.SetActive(true);
                    GroupSign[0].spriteName = "Pub_Card1";
                    GroupSign[1].gameObject.SetActive(false);
                    break;
                case 2:
                    GroupSign[0].gameObject.SetActive(true);
                    GroupSign[0].spriteName = "Pub_Card2";
                    GroupSign[1].gameObject.SetActive(false);
                    break;
                case 3:
                    for (int i = 0; i < GroupSign.Length; i++)
                    {
                        GroupSign[i].gameObject.SetActive(true);
                        GroupSign[i].spriteName = "Pub_Card" + (i + 1);
                    }
                    break;
            }
        }
    }

    private void SetFinishedIndex () {
        // Acts only when visibility disagrees with FinishedIndex > 0, so the pop-in plays once per
        // change; FinishedIndex 2, for example, fades in sprite War_N2 while it shrinks from
        // double size over 0.3 s.
        if (HuSign.gameObject.activeSelf != (GameInfo.FinishedIndex > 0))
		{
            HuSign.gameObject.SetActive(GameInfo.FinishedIndex > 0);
            if (HuSign.gameObject.activeSelf)
            {
                HuSign.spriteName = "War_N" + GameInfo.FinishedIndex;
                // Old tweens are killed first so they cannot fight the new pop-in.
                HuSign.DOKill();
                HuSign.transform.DOKill();
                HuSign.alpha = 0;
                HuSign.transform.localScale = Vector3.one * 2;
                HuSign.DOAlpha(1, 0.3f)
                    .SetEase(Ease.Linear);
                HuSign.transform.DOScale(Vector3.one, 0.3f)
                    .SetEase(Ease.InQuart);
            }
		}
	}

	/// <summary>
	/// Stores the round data and pushes Score through ScoreValue so it animates. For an occupied
	/// seat it updates the offline sign, and if it is another player's turn with Timer already 0,
	/// it sends OnLeaveTip with 0 when offline and 1 when online.
	/// </summary>
	internal void SetGameInfo(GameInfoData data)
	{
		GameInfo = data;
		ScoreValue = GameInfo.Score;
        if (BaseInfo != null && BaseInfo.UID != 0)
        {
            OfflineSign.SetActive(GameInfo.IsOffline);
            if (GameInfo.UID != GameManager.MyProfile.UID
                && GameInfo.Timer == 0
                && BaseInfo.UID == GameManager.GameTable.Current.PlayingUid) {
                GameMessage msg = new GameMessage("OnLeaveTip");
                msg.IntValue = GameInfo.IsOffline ? 0 : 1;
                GameManager.SendGameMessage(msg);
            }
        }
	}

	public void SetReadyIcon(bool value)
	{
		Ready.gameObject.SetActive(value);
	}

	internal void SetPlayerBaseData (PlayerInfoData data)
	{
		BaseInfo = data;
		OwnerSign.gameObject.SetActive(BaseInfo != null && BaseInfo.UID == GameManager.GameTable.Current.OwnerUid);
		// A UID of 0 marks an empty seat, which clears the visuals instead of loading player info.
		if (BaseInfo.UID != 0) {
			SetPlayerInfo(BaseInfo.UID);
		} else {
			OfflineSign.SetActive(false);
			Clear();
		}
	}
	internal void SetPlayerInfo (int uid) 
	{
		if (_playerInfoSetter == null)
		{
			_playerInfoSetter = this.GetComponent<UIPlayerInfoSetter>();
		}
		_playerInfoSetter.SetPlayerInfo(uid);
	}

	/// <summary>
	/// Receives the looked-up player, copies name, avatar and gender into BaseInfo, and loads the
	/// avatar. If GameInfo belonged to a different UID, it is rebound to this player and marked
	/// online.
	/// </summary>
	internal void OnSetPlayerInfo(PlayerInfoData player)
	{
		if (player != null)
		{
				if(BaseInfo != null) {
					BaseInfo.NickName = player.NickName;
					BaseInfo.AvatarUrl = player.AvatarUrl;
                    BaseInfo.IsMale = player.IsMale;
				}
                CacheFileManager.SetImage(player.AvatarUrl, AvatarTexture);
				Name.text = BaseInfo.NickName;
				UID.text = "UID:"+ BaseInfo.UID;
                if (GameInfo != null && GameInfo.UID != BaseInfo.UID) {
                    GameInfo.UID = BaseInfo.UID;
                    GameInfo.IsOffline = false;
                    OfflineSign.SetActive(false);
                }
                InfoBG.SetActive(true);
		}
	}

	private long _scoreValue;
	///当前显示的积分，可以用tween
	public long ScoreValue
	{
		get {
			return _scoreValue;	
		}
		set {
			// An unchanged value only refreshes the label text; no tween starts.
			if (_scoreValue == value) {
				ScoreLabel.text = Utility.ConvertToSafeNumber(_scoreValue);
				return;
			}
			_scoreValue = value;
			if (_scoreTweener != null && _scoreTweener.IsPlaying ()) {
				_scoreTweener.Kill ();
			}
			// Any running score tween is killed first. The new tween runs from the number parsed
			// out of the label to the new score over 0.5 s, after a 0.5 s delay, writing each step
			// through TweenValue.
			_scoreTweener = DOTween.To (() => {
				return Int32.Parse (ScoreLabel.text);
			}, (long target) => {TweenValue = target;} , _scoreValue, 0.5f)
                .SetDelay (0.5f);
		}
	}
	private Tween _scoreTweener;
	private long _tweenValue;
	public long TweenValue
	{
		get {
			return _tweenValue;
		}
		set {
			_tweenValue = value;
			ScoreLabel.text = Utility.ConvertToSafeNumber(_tweenValue);
		}
	}

	private Tweener _bubbleTweener;
	/// <summary>
	/// 冒个泡.
	/// </summary>
	/// <param name="content">Content.</param>
	/// <param name="duration">Duration.</param>
	public void PopBubble (string content, float duration)
	{
		StartCoroutine(BeginPopBubble(content, duration));
	}

	IEnumerator BeginPopBubble (string content, float duration) {
		// A running bubble tween is cut and the bubble snaps shut; otherwise a bubble that is
		// still visible shrinks over 0.2 s, and the coroutine waits for that before setting the
		// new text.
		if (_bubbleTweener != null && _bubbleTweener.IsPlaying ()) {
			_bubbleTweener.Kill (false);
			Bubble.transform.localScale = Vector3.zero;
		}
		if (Bubble.transform.localScale != Vector3.zero) {
			_bubbleTweener = Bubble.transform.DOScale (0, 0.2f);
			while (_bubbleTweener.IsPlaying ()) {
				yield return 1;
			}
		}

		BubbleText.text = content;
		_bubbleTweener = Bubble.transform.DOScale (1, 0.2f)
			.OnComplete (() => {
				// A negative duration keeps the bubble open until it is hidden or replaced;
				// otherwise it shrinks after duration seconds.
				if (duration >= 0) {
					_bubbleTweener = Bubble.transform.DOScale (0, 0.2f)
						.SetDelay (duration);
				}
			});
	}

	/// <summary>
	/// Hides the bubble.
	/// </summary>
	public void HideBubble (float duration = 0)
	{
		// With the default duration of 0 the bubble hides at once; a running tween is cut first so
		// it cannot grow the bubble again.
		if (_bubbleTweener != null && _bubbleTweener.IsPlaying ()) {
			_bubbleTweener.Kill (false);
			Bubble.transform.localScale = Vector3.zero;
		}
		if (Bubble.transform.localScale != Vector3.zero) {
			_bubbleTweener = Bubble.transform.DOScale (0, duration);
		}
	}

	public void TimeOutAnimation()
	{
		// The IsTweening check stops a new shake from starting every frame while one is already
		// running. Vibration happens only on the local player's own seat, during ONPLAY, and when
		// it is enabled in settings.
		if (!DOTween.IsTweening(TimeLabel.transform)
            && GameInfo.Timer == 0)
		{
			TimeLabel.transform.DOPunchPosition(Vector3.left * 5, 0.7f, 10)
                .SetDelay(0.3f);
			if(GameSettingManager.VibrationEnable && GameManager.MyProfile.UID == BaseInfo.UID &&
                GameManager.GameTable.Current.PlayingState == GameState.ONPLAY)
			{
				Handheld.Vibrate();
			}
		}
	}

	public void ShowInformation ()
	{
		if (BaseInfo != null && BaseInfo.UID != 0) {
			UIWindowController.CreateWindow ("UserInfoWindow", UIWindowState.Show, BaseInfo);
		}
	}

	/// <summary>
	/// Resets the seat to empty visuals; the score and cards-left labels are left to ScoreValue and
	/// Update.
	/// </summary>
	public void Clear()
	{
		OwnerSign.gameObject.SetActive(false);
		_banker.SetActive(false);
		HuSign.gameObject.SetActive(false);
		if (TimeLabel != null)
		{
			TimeLabel.text = String.Empty;
		}
		HideBubble(0);
		Name.text = String.Empty;
		UID.text = String.Empty;
		AvatarTexture.mainTexture = null;
		Ready.gameObject.SetActive(false);
		OfflineSign.SetActive(false);
		InfoBG.SetActive(false);
	}

	/// <summary>
	/// Destroys the avatar material when the seat is disabled. The time label's shake is completed
	/// and killed here and again on enable.
	/// </summary>
	public void OnDisable() {
		TimeLabel.transform.DOKill (true);
		var mat = AvatarTexture.material;
		AvatarTexture.material = null;
		Destroy (mat);
	}

	public void OnEnable() {
		TimeLabel.transform.DOKill (true);
	}
}
