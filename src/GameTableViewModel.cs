/*
 * Drives the client view of a three-seat card table. It waits for the first round of network data,
 * builds every panel from the shared GameTable state, and then reacts to the game messages
 * registered in OnEnable. Most handlers read PokerTable and refresh the hands, played-card rows,
 * meld slots, countdown and action buttons; several run as coroutines that animate a single
 * floating card first. Handlers fed by network data end with CurrentEventDone, which clears the
 * current network data so that later messages are not blocked. Player choices go back to the
 * server as "game.gameHandler.action" requests, and a set of card codes on display catches any
 * card shown twice, which triggers a full re-init.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class GameTableViewModel : UINetworkViewModelBase {
	/// <summary>
	/// The chat API instance is fetched once when the component is created. Update uses it to enter
	/// a room whenever GameManager.ChatRoomId is set.
	/// </summary>
	private gotye.GotyeAPI api = gotye.GotyeAPI.GetInstance();
	// ==========================================
	internal GameTableBase PokerTable { get { return GameManager.GameTable.Current; } }

	/// <summary>
	/// My played cards are split over two rows. For example, 6 played cards become 4 in the first
	/// row and 2 in the second.
	/// </summary>
	const int MaxCountOfCardInCardsUIOfPlayedOfMine = 4; //预配牌区的每行最大数量
	const float DurationOfCardActionAnimation = 0.3f; //出牌用时
	const float DurationOfShowCard = 1.0f; //明牌时长
	const float DurationOfBubble = 2.0f; //表情冒泡时长
	const float DurationOfWinEffect = 5.0f; //胜利特效播放时间

	DateTime _startInitTime;
	/// <summary>
	/// Null until the first Update, which only records the time, so the first delta passed to
	/// GameTable.Update is never measured from an unset value.
	/// </summary>
	DateTime? _lastUpdateTime;
	/// <summary>
	/// Captured in Awake from the layout position of the current card, so drawn-card animations
	/// always start from that spot.
	/// </summary>
	Vector3 _drawCardPosition; // 玩家起牌位置
	/// <summary>
	/// Set each time the floating card is shown for a player. StealCurrentCard reads it to know
	/// whose played row the card goes to.
	/// </summary>
	int _uidOfCurrentCardOwner; // 当前抓牌或偷到的牌的持有者的Uid
	/// <summary>
	/// Action前缀
	/// </summary>
	int _actionRound;
	/// <summary>
	/// Filled by ShowButtons from declarations with types 100–199. At most one pong, kong and win
	/// declaration is kept; a later one of the same type overwrites the earlier.
	/// </summary>
	List<Declaration> _chowActions;
	Declaration _pongAction;
	Declaration _kongAction;
	Declaration _winAction;
	/// <summary>
	/// 本轮出现过的牌，检测会不会有同一张牌出现两次
	/// </summary>
	HashSet<int> _appearedDeck;
	public GameObject _waitingInitUI; //等待信号完成初始化的UI
	public UIGameTableUser[] _users; //玩家
	public UITableTitleBoard _title; // 标题
	public GameObject _invitationButton; // 邀请好友按钮
	public GameObject _readyButton; // 准备按钮
	public GameObject _actionButtons; // 操作按钮Root
	public UIButton _chowButton;
	public UIButton _pongButton;
	public UIButton _kongButton;
	public UIButton _winButton;
	public UIButton _passButton;
	public CardUI _currentCardUI; // 当前摸到或打出的牌
	public HandsUI _handsUI; // 自己的手牌
	public CardsUI _cardsUIOfPlayedOfMine1; // 自己打出的牌
	public CardsUI _cardsUIOfPlayedOfMine2; // 自己打出的牌的另一行
	public CardsUI _cardsUIOfPlayedOf1; // 其你打出的牌
	public CardsUI _cardsUIOfPlayedOf2; // 其他玩家打出的牌
	public CardsUI[] _cardsUIsOfPlayCardsOfMine; // 自己的专案区
	public CardsUI[] _cardsUIsOfPlayCardsOf1; // 其他玩家一的专案区
	public CardsUI[] _cardsUIsOfPlayCardsOf2; // 其他玩家二的专案区
	public UILabel _declaredPointsOfMine; // 自己声明的点数
	public UILabel _declaredPointsOf1; // 其他玩家一声明的点数
	public UILabel _declaredPointsOf2; // 其他玩家二声明的点数
	public Transform[] _discardCardAnchors; // 牌的各个方向出牌方向锚点
	public Transform[] _stealCardAnchors; // 偷到的牌的位置锚点
	public Transform[] _effectAnchors; //胡、冲等特效播放锚点
	public GameObject _remainCounter; // 剩余牌数计数器
	public UILabel _remainCountLabel; // 剩余牌数文本
	public GameObject _countdownTimer; //倒计时
	public UILabel _countDownTimerLabel;//倒计时显示
	public GameObject _tip; //出牌提示
	public ChowUI _chowUI; // 供选择吃牌窗口
	public FieldResultUI _resultUI; // 结算UI
	public UILabel _version;
	public UILabel _type;
	float _timeRemaining;
	/// <summary>
	/// The setter skips unchanged values and rounds up for display. For example, 3.2 shows "4" and
	/// any value at or below zero shows "0".
	/// </summary>
	float TimeRemaining {
		get { return _timeRemaining; }
		set {
			if (_timeRemaining == value)
				return;
			_timeRemaining = value;
			_countDownTimerLabel.text = _timeRemaining > 0 ? Mathf.CeilToInt(_timeRemaining).ToString() : "0";
		}
	}
	#region 基本方法
	void Awake() {
		_drawCardPosition = _currentCardUI.transform.position;
		_version.text = GameConstants.GameVersionText;
	}

	protected void Start() {
		StartCoroutine(InitTable());
	}

	protected override void Update() {
		base.Update();
		// Loads the next queued network data each frame, before the table is advanced by the
		// elapsed time.
		GameManager.TableNetworkDatas.ToLoadNetworkData();
		if (_lastUpdateTime == null) {
			_lastUpdateTime = DateTime.Now;
			// 这一帧啥也不做
		} else {
			// Elapsed time is measured with DateTime rather than Time.deltaTime. For example,
			// frames 16 ms apart pass 0.016 seconds to GameTable.Update.
			var deltaTime = DateTime.Now - _lastUpdateTime;
			GameManager.GameTable.Update((float)deltaTime.Value.TotalSeconds);
			_lastUpdateTime = DateTime.Now;
		}
		// The pending room id is consumed once: it is cleared before entering, so later frames do
		// not enter the room again.
		if (GameManager.ChatRoomId != null){
			gotye.GotyeRoom room = new gotye.GotyeRoom((int) GameManager.ChatRoomId);
			GameManager.ChatRoomId = null;
			Debug.Log("EnterRoom:"+ api.EnterRoom(room));
		}

		UpdateTimeRemaining();
	}

	protected override void OnEnable() {
		// Each message name routes to the handler of the same name. OnDisable undoes every
		// registration with a single UnregisterGameMessage call.
		GameManager.RegisterGameMessage(this, "OnSetPlayersDatas", OnSetPlayersDatas);
		GameManager.RegisterGameMessage(this, "OnInitTableState", OnInitTableState);
		GameManager.RegisterGameMessage(this, "OnUpdateTableState", OnUpdateTableState);
		GameManager.RegisterGameMessage(this, "OnUpdatePokers", OnUpdatePokers);
		GameManager.RegisterGameMessage(this, "OnReady", OnReady);
		GameManager.RegisterGameMessage(this, "OnSetReadyButton", OnSetReadyButton);
		GameManager.RegisterGameMessage(this, "OnShowResult", OnShowResult);
		GameManager.RegisterGameMessage(this, "OnWaitingAction", OnWaitingAction);
		GameManager.RegisterGameMessage(this, "OnAction", OnAction);
		GameManager.RegisterGameMessage(this, "OnBubble", OnBubble);
		GameManager.RegisterGameMessage(this, "OnPlayChat", OnPlayChat);
		GameManager.RegisterGameMessage(this, "OnPlayStart", OnPlayStart);
		GameManager.RegisterGameMessage(this, "OnPlayStop", OnPlayStop);
		base.OnEnable();
	}
		
	private void OnPlayChat(GameMessage obj) {
		// Matches the sender by UID among seats that have base info. An unknown UID shows no
		// bubble.
		var user = _users.FirstOrDefault(p => p.BaseInfo != null && p.BaseInfo.UID == obj.IntValue);
		if (user != null)
			user.PopBubble(obj.Message, 3.0f);
	}

	protected override void OnDisable() {
		// Teardown resets the queued network data and deletes the table, then leaves the chat room
		// if one is current.
		GameManager.UnregisterGameMessage(this);
		GameManager.TableNetworkDatas.Reset();
		GameManager.GameTable.DeleteTable();
		base.OnDisable();
		if(UIGotyeLitsener.CurrentRoom != null)
			gotye.GotyeAPI.GetInstance().LeaveRoom(UIGotyeLitsener.CurrentRoom);
	}
	// =========================================
	protected IEnumerator InitTable() {
		_waitingInitUI.SetActive(true);
		// 等待收到信号
		_startInitTime = DateTime.Now;
		TimeSpan deltaTime = TimeSpan.FromSeconds(0);
		// This if governs the whole while loop, so the wait happens only when no table exists yet.
		// Each check after 5 seconds calls LoadScene for the hall, and the loop polls once per
		// FixedUpdate.
		if(GameManager.GameTable.Current==null)
		while (GameManager.TableNetworkDatas.CurrentRound < 0) {
			deltaTime = DateTime.Now - _startInitTime;
			if (deltaTime.TotalSeconds >= 5)
				SceneManager.LoadScene("HallScene");
			yield return new WaitForFixedUpdate(); // 等下一个FixedUpdate退出这次受到的信号
		}
		_waitingInitUI.SetActive(false);
		// 收到消息退出后所有GameMessage全部执行完毕
		Init();
		CurrentEventDone();
	}

	private void Init() {
		// Resetting the duplicate set must come first, because the hand and meld rebuilds below
		// register every visible card again. Otherwise cards kept from the previous init would be
		// flagged and trigger another RequestInit.
		InitSameCardPreventor();
		_title.SetRoomInfo();
		_type.text = PokerTable.GetTypeName();

		UpdateTablePlayersDatas();
		UpdateRemainCounter();
		InitHandsUI();
		UpdateIndication();
		InitPlayedCardsOfPlayers();
		InitPlayCardsesOfPlayers();
		InitCurrentCard();
		UpdateDeclaredPoints();
		AutoDiscardDrawnCard();
	}

	private void InitSameCardPreventor() {
		_appearedDeck = new HashSet<int>();
	}

	bool CheckHasSameCard(Card card){
		// A second sighting of a code asks the server for a re-init and reports true; otherwise
		// the code is recorded. For example, if code 12 is in my hand and then appears among
		// discards without being removed, RequestInit is called.
		if (_appearedDeck.Contains(card.Code)) {
			GameManager.RequestInit();
			return true;
		}
		_appearedDeck.Add(card.Code);
		return false;
	}
	/// <summary>
	/// Stops at the first duplicate, so cards after it in the list are not recorded.
	/// </summary>
	bool CheckHasSameCard(List<Card> cards){
		foreach (Card card in cards) {
			if (CheckHasSameCard(card))
				return true;
		}
		return false;
	}

	protected virtual void UpdateTablePlayersDatas() {
		var playerBaseDatas = PokerTable.PlayerBaseData;
		var gameInfos = PokerTable.GameInfo;
		if (playerBaseDatas != null) {
			// Seats beyond the player data are cleared. GameInfo is indexed in parallel with
			// PlayerBaseData. The ready icon shows only below state 10 and for seats with a
			// nonzero UID.
			for (var i = 0; i < _users.Length; ++i) {
				if (i < playerBaseDatas.Length) {
					_users[i].SetPlayerBaseData(playerBaseDatas[i]);
					_users[i].SetGameInfo(gameInfos[i]);
					_users[i].SetReadyIcon(_users[i].GameInfo.HasReady && PokerTable.PlayingState<10 && _users[i].BaseInfo.UID!=0);
					_users[i].IsBanker = playerBaseDatas[i].UID == PokerTable.ZUID;
				} else {
					_users[i].Clear();
				}
			}
		}
		_readyButton.SetActive(! PokerTable.Me.HasReady);
		// The invitation button is hidden once no seat has UID 0. This method never shows it
		// again; OnReady does.
		if (playerBaseDatas != null && !playerBaseDatas.Any(p=>p.UID==0))
		{
			_invitationButton.SetActive(false);
		}
	}
	private void UpdateRemainCounter() {
		// The counter is hidden while PlayingState is below 10 and shows PokerTable.Left from 10
		// upward.
		if (PokerTable.PlayingState < 10) {
			_remainCounter.SetActive(false);
		} else {
			_remainCountLabel.text = string.Format("剩余{0}张", PokerTable.Left);
			_remainCounter.SetActive(true);
		}
	}

	private void InitHandsUI() {
		// Rebuilds the hand and replaces PlayContext with a fresh copy of the hand list.
		// ProcessUpdatePokers and ProcessOnAction later remove cards from this copy.
		if (PokerTable.PlayingState >= 10) {
			_handsUI.Init(PokerTable.Me.HandPokers);
			CheckHasSameCard(PokerTable.Me.HandPokers);
			GameManager.PlayContext = new PlayContext();
			GameManager.PlayContext.MyCards = PokerTable.Me.HandPokers.ToList();
		} else {
			_handsUI.Clear();
		}
		UpdateHandsUI();
	}

	private void InitPlayedCardsOfPlayers() {
		// Uses > 10 where the hand uses >= 10, so at exactly state 10 the played rows are cleared
		// while the hand is shown.
		if (PokerTable.PlayingState > 10) {
			UpdatePlayedCardsOfPlayers();
		} else {
			ClearPlayedCards();
		}
	}

	private void InitPlayCardsesOfPlayers() {
		if (PokerTable.PlayingState > 10) {
			UpdatePlayCardsesOfPlayers();
		} else {
			ClearPlayCardses();
		}
	}

	private void UpdateHandsUI() {
		// It is my turn only when the state is ONPLAY and the playing UID equals mine. This
		// enables card play and the play tip.
		bool isMyTurn = PokerTable.PlayingState == GameState.ONPLAY && PokerTable.PlayingUid == GameManager.MyProfile.UID;
		_handsUI._playCardEnable = isMyTurn;
		_tip.SetActive(isMyTurn);
	}

	private void UpdateIndication() {
		// A nonzero PlayingUid highlights that player. If no one is playing and the table is
		// waiting, round 0 highlights the banker (ZUID) and later rounds use the waiting view.
		// Otherwise nothing is highlighted.
		if (PokerTable.PlayingState == GameState.ONPLAY) {
			if (PokerTable.PlayingUid != 0) {
				ShowIndication(PokerTable.PlayingTimeLeft, PokerTable.PlayingUid);
			} else if (PokerTable.Waiting) {
				if(PokerTable.Round == 0)
					ShowIndication(PokerTable.PlayingTimeLeft, PokerTable.ZUID);
				else
				ShowIndicationForWaiting(PokerTable.PlayingTimeLeft);
			} else {
				HideIndication();
			}
		} else {
			HideIndication();
		}
	}

	// 显示当前运行UID
	private void ShowIndication(float timeRemaining, int uid) {
		ShowCountdownTimer(timeRemaining);
		foreach (var user in _users) {
			user.IsHighlighting = (user.BaseInfo.UID == uid);
		}
	}

	// 显示胡等待动作
	private void ShowIndicationForWaiting(float timeRemaining) {
		ShowCountdownTimer(timeRemaining);
		foreach (var user in _users) {
			// Highlights everyone except me. If any player holds a drawn card it stops there;
			// otherwise it un-highlights the first player with a last card. First throws if no
			// player has one.
			user.IsHighlighting = (user.BaseInfo.UID != PokerTable.Me.UID);
		}
		if (PokerTable.GameInfo.Any(x => x.NextPoker != null))
		{
			return;
		}
		var lastDiscarderUid = PokerTable.GameInfo.First(x => x.LastPokers.Count > 0).UID;
		_users[GetIndexOfPlayer(lastDiscarderUid)].IsHighlighting = false;
	}

	private void ShowCountdownTimer(float timeRemaining) {
		TimeRemaining = timeRemaining;
		_countdownTimer.SetActive(true);
	}

	private void HideIndication() {
		_countdownTimer.SetActive(false);
		foreach (var user in _users) {
			user.IsHighlighting = false;
		}
	}

	private void UpdateTimeRemaining() {
		// Counting stops once the value is negative. The last step can go slightly below zero,
		// which the label shows as "0".
		if (TimeRemaining < 0) return;
		TimeRemaining -= Time.deltaTime;
	}

	private void InitCurrentCard() {
		if (PokerTable.PlayingState == GameState.ONPLAY) {
			int uid = 0;
			Card card = null;
			// GameInfo is scanned in order, and the first player with either a drawn card or a
			// last card wins. For that player, the drawn card takes precedence.
			foreach (var x in PokerTable.GameInfo) {
				if (x.NextPoker != null) {
					uid = x.UID;
					card = x.NextPoker;
					break;
				} else if (x.LastPokers.Count > 0) {
					uid = x.UID;
					card = x.LastPokers[0];
					break;
				}
			}
			if (card == null) {
				_currentCardUI.gameObject.SetActive(false);
			} else {
				_uidOfCurrentCardOwner = uid;
				_currentCardUI.Card = card;
				_currentCardUI.transform.position = GetDiscardCardPosition(_uidOfCurrentCardOwner);
				_currentCardUI.gameObject.SetActive(true);
			}
		} else {
			_currentCardUI.gameObject.SetActive(false);
		}
	}
	#endregion
	#region 刷新消息
	void OnSetPlayersDatas(GameMessage obj) {
		UpdateTablePlayersDatas();
	}

	void OnInitTableState(GameMessage obj) {
		Init();
		//最后都要CurrentEventDone，否则会阻挡后续消息
		CurrentEventDone();
	}

	IEnumerator ShowOffLastDrawCardOfBanker() {
		if (PokerTable.PlayingState != 10) {
			CurrentEventDone();
			yield break;
		}

		// 播放打出并偷回的动画及特效，之后AutoDraw完成
		yield return DiscardCardAnimation(PokerTable.ZUID, PokerTable.ZCard, true);
		yield return new WaitForSeconds(DurationOfShowCard);
		yield return StealCardAnimation(PokerTable.ZUID, PokerTable.ZCard);
		if (PokerTable.ZUID == PokerTable.Me.UID)
			_handsUI.Init(PokerTable.Me.HandPokers);

		CurrentEventDone();
	}

	void CurrentEventDone() {
		// Clearing the current network data lets GameManager.TableNetworkDatas load the next one
		// on a later Update.
		GameManager.TableNetworkDatas.CurrentNetworkData = null;
	}

	private IEnumerator DiscardCardAnimation(int uid, Card card, bool drawn) {
		// 打出牌
		_currentCardUI.transform.DOKill();
		_currentCardUI.Card = card;
		_currentCardUI.gameObject.SetActive(true);
		// Drawn cards start from the draw position; discarded cards start from the player's steal
		// anchor.
		Vector3 from = drawn ? _drawCardPosition : GetStealCardPosition(uid);
		_currentCardUI.transform.position = from;
		Vector3 to = GetDiscardCardPosition(uid);
		_currentCardUI.transform.DOMove(to, DurationOfCardActionAnimation); // 单纯移动牌至打出位置

		// Waits 0.4 s, longer than the 0.3 s tween, so the move has finished before the caller
		// continues.
		yield return new WaitForSeconds(0.4f);
	}

	private IEnumerator StealCardAnimation(int uid, Card card) {
		_currentCardUI.transform.DOKill();
		_currentCardUI.Card = card;
		_currentCardUI.gameObject.SetActive(true);
		_currentCardUI.transform.DOMove(GetStealCardPosition(uid), DurationOfCardActionAnimation); // 单纯移动牌至偷牌位置
		yield return new WaitForSeconds(DurationOfCardActionAnimation);
		// The card is hidden once it reaches the steal anchor. PlayerAddPlayedCard or a meld slot
		// shows it from then on.
		_currentCardUI.gameObject.SetActive(false);
	}

	/// <summary>
	/// 获取发牌位置
	/// </summary>
	/// <returns>The discard card position.</returns>
	/// <param name="uid">Uid.</param>
	private Vector3 GetDiscardCardPosition(int uid) {
		// The uid must belong to a seated player; its PlayerBaseData index picks the anchor.
		return _discardCardAnchors[GetIndexOfPlayer(uid)].position;
	}

	/// <summary>
	/// 获取偷牌位置
	/// </summary>
	/// <returns>The steal card position.</returns>
	/// <param name="uid">Uid.</param>
	private Vector3 GetStealCardPosition(int uid) {
		return _stealCardAnchors[GetIndexOfPlayer(uid)].position;
	}

	void OnUpdateTableState(GameMessage obj) {
		UpdateState();
	}

	void OnUpdatePokers(GameMessage msg) {
		StartCoroutine(ProcessUpdatePokers(msg));
	}

	IEnumerator ProcessUpdatePokers(GameMessage msg) {
		// Runs in two phases. A discarded card, if any, is shown first, then a drawn card, if any.
		// The message's IntValue and ContextData2 then feed the action buttons.
		var infos = msg.ContextData as List<GameInfoData>;
		var infoOfLastCard = infos.FirstOrDefault(x => x.LastPokers.Count > 0);
		var infoOfNextCard = infos.FirstOrDefault(x => x.NextPoker != null);
		if (infoOfLastCard != null) {
			var lastCard = infoOfLastCard.LastPokers [0];
			// Skips the discard phase when the floating card already shows this code, so a
			// repeated update does not replay the animation.
			if (!_currentCardUI.gameObject.activeSelf || lastCard.Code != _currentCardUI.Card.Code) {
				// When the discard is mine, its code is first removed from my hand, the duplicate
				// set and PlayContext. CheckHasSameCard then registers it again as a discard
				// without flagging the old hand copy.
				if (infoOfLastCard.UID == PokerTable.Me.UID) {
					_handsUI.Remove (infoOfLastCard.LastPokers);
					_appearedDeck.Remove (infoOfLastCard.LastPokers [0].Code);
					GameManager.PlayContext.MyCards.RemoveAll (x => x.Code == lastCard.Code);
				}
				CheckHasSameCard (infoOfLastCard.LastPokers [0]);
				PlaySoundOfCard (infoOfLastCard.UID, lastCard);
				_uidOfCurrentCardOwner = infoOfLastCard.UID;
				yield return DiscardCardAnimation (_uidOfCurrentCardOwner, infoOfLastCard.LastPokers [0], false);
				// The 1-second show pause is added only when a draw follows the discard.
				if (infoOfNextCard != null) {
					yield return new WaitForSeconds (DurationOfShowCard);
				}
			}
		}
		if (infoOfNextCard != null) {
			// A card still visible from the previous step is first moved into its owner's played
			// row before the new draw is shown.
			if (_currentCardUI.gameObject.activeSelf) {
				yield return StealCurrentCard ();
			}
			UpdateRemainCounter ();
			CheckHasSameCard (infoOfNextCard.NextPoker);
			PlaySoundOfCard (infoOfNextCard.UID, infoOfNextCard.NextPoker);
			_uidOfCurrentCardOwner = infoOfNextCard.UID;
			yield return DiscardCardAnimation (_uidOfCurrentCardOwner, infoOfNextCard.NextPoker, true);
			AutoDiscardDrawnCard ();
			if (PokerTable.Waiting == false) {
				yield return new WaitForSeconds(DurationOfShowCard);
			}
		} else {
			// With no draw, only my turn state and the play tip are refreshed.
			UpdateHandsUI ();
		}
		UpdateIndication ();
		ShowButtons (msg.ContextData2 as List<Declaration>, msg.IntValue);
		CurrentEventDone ();
	}
	void RequestInitIfAppearingSameCard() {
		
	}

	IEnumerator StealCurrentCard() {
		yield return StealCardAnimation(_uidOfCurrentCardOwner, _currentCardUI.Card);
		PlayerAddPlayedCard(_uidOfCurrentCardOwner, _currentCardUI.Card);
	}

	void PlaySoundOfCard(int uid, Card card) {
		// Little 1–10 map to suffixes 1–10 and big 1–10 to 11–20, followed by a gender suffix. For
		// example, a big Three from a male player plays "Audio_eqs_readcard_13_M". Any other
		// combination adds no number.
		string sound = "Audio_eqs_readcard_";
		if (card.Number == CardNumber.One && card.Type == CardType.Little) {
			sound += "1";
		} else if (card.Number == CardNumber.Two && card.Type == CardType.Little) {
			sound += "2";
		} else if (card.Number == CardNumber.Three && card.Type == CardType.Little) {
			sound += "3";
		} else if (card.Number == CardNumber.Four && card.Type == CardType.Little) {
			sound += "4";
		} else if (card.Number == CardNumber.Five && card.Type == CardType.Little) {
			sound += "5";
		} else if (card.Number == CardNumber.Six && card.Type == CardType.Little) {
			sound += "6";
		} else if (card.Number == CardNumber.Seven && card.Type == CardType.Little) {
			sound += "7";
		} else if (card.Number == CardNumber.Eight && card.Type == CardType.Little) {
			sound += "8";
		} else if (card.Number == CardNumber.Nine && card.Type == CardType.Little) {
			sound += "9";
		} else if (card.Number == CardNumber.Ten && card.Type == CardType.Little) {
			sound += "10";
		} else if (card.Number == CardNumber.One && card.Type == CardType.Big) {
			sound += "11";
		} else if (card.Number == CardNumber.Two && card.Type == CardType.Big) {
			sound += "12";
		} else if (card.Number == CardNumber.Three && card.Type == CardType.Big) {
			sound += "13";
		} else if (card.Number == CardNumber.Four && card.Type == CardType.Big) {
			sound += "14";
		} else if (card.Number == CardNumber.Five && card.Type == CardType.Big) {
			sound += "15";
		} else if (card.Number == CardNumber.Six && card.Type == CardType.Big) {
			sound += "16";
		} else if (card.Number == CardNumber.Seven && card.Type == CardType.Big) {
			sound += "17";
		} else if (card.Number == CardNumber.Eight && card.Type == CardType.Big) {
			sound += "18";
		} else if (card.Number == CardNumber.Nine && card.Type == CardType.Big) {
			sound += "19";
		} else if (card.Number == CardNumber.Ten && card.Type == CardType.Big) {
			sound += "20";
		}

		sound += PokerTable.GetPlayerInfo(uid).IsMale ? "_M" : "_W";
		DarkTonic.MasterAudio.MasterAudio.PlaySound(sound);
	}

	void ShowButtons(List<Declaration> actions, int actionRound) {
		// A null list leaves the current buttons and actions untouched.
		if (actions == null) { return; }
		ClearActions();
		_actionRound = actionRound;
		foreach (var action in actions) {
			int type = action.Type;
			if (100 <= type && type < 200) { // 吃
				_chowActions.Add(action);
			} else if (type == 200) { // 碰
				_pongAction = action;
			} else if (type == 300) { // 开
				_kongAction = action;
			} else if (type == 400) { // 胡
				_winAction = action;
			}
		}
		HandleChow();
		_pongButton.isEnabled = (_pongAction != null);
		_kongButton.isEnabled = (_kongAction != null);
		_winButton.isEnabled = (_winAction != null);
		// Pass is disabled whenever a kong is offered. A kong with no win is submitted at once;
		// otherwise the panel opens. For example, if kong and win are both offered, the panel
		// shows with pass disabled.
		_passButton.isEnabled = (_kongAction == null);
		if (_kongAction != null && _winAction == null) {
			OnKongButtonClicked();
		} else {
			_actionButtons.gameObject.SetActive(true);
		}
	}

	void ClearActions() {
		_actionRound = 0;
		_chowActions = new List<Declaration>();
		_pongAction = null;
		_kongAction = null;
		_winAction = null;
	}

	void HandleChow() {
		// The chow picker is initialised only when there are chow options; otherwise the button is
		// just disabled.
		if (_chowActions.Count == 0) {
			_chowButton.isEnabled = false;
			return;
		}
		_chowUI.Init(_chowActions);
		_chowButton.isEnabled = true;
	}

	public void OnChowButtonClicked() {
		_chowUI.Show();
	}

	/// <summary>
	/// 响应吃牌
	/// </summary>
	/// <param name="chowType">Chow type.</param>
	/// <param name="follow1Type">Follow1 type.</param>
	/// <param name="follow2Type">Follow2 type.</param>
	public void OnChow(int chowType, int follow1Type, int follow2Type) {
		// Passes the chosen chow type and both follow-up types straight to the server.
		SubmitAction(chowType, follow1Type, follow2Type);
	}

	public void OnPungButtonClicked() {
		if (_pongAction == null) { return; }
		SubmitAction(_pongAction.Type);
	}

	public void OnKongButtonClicked() {
		if (_kongAction == null) { return; }
		SubmitAction(_kongAction.Type);
	}

	public void OnWinButtonClicked() {
		if (_winAction == null) { return; }
		SubmitAction(_winAction.Type);
	}

	public void OnPassButtonClicked() {
		SubmitAction(0);
	}

	/// <summary>
	/// 发送动作反馈
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="follow1">Follow1.</param>
	/// <param name="follow2">Follow2.</param>
	private void SubmitAction(int type, int follow1 = -1, int follow2 = -1) {
		// The request carries the stored round. "pose" is added only when follow1 is set, and
		// follow2 only alongside it. For example, follow1=3 and follow2=-1 send [3]. The buttons
		// hide only when a response arrives.
		NetworkRequest request = new NetworkRequest("game.gameHandler.action");
		request.Add("action", "waitingAction");
		request.Add("round", _actionRound);
		request.Add("type", type);
		if (follow1 != -1) {
			JsonArray pose = new JsonArray();
			pose.Add(follow1);
			if (follow2 != -1) {
				pose.Add(follow2);
			}
			request.Add("pose", pose);
		}
		request.OnResponse((x, y) => {
			HideButtons();
		});
		GameManager.Network.Request(request);
	}

	private void HideButtons() {
		_chowUI.Hide();
		_actionButtons.gameObject.SetActive(false);
	}

	void OnReady(GameMessage obj) {
		for (int i = 0; i < _users.Length; i++) {
			// This check uses GameInfo.UID, not BaseInfo. For my seat it toggles between the ready
			// and invitation buttons. Invitation shows only while some seat has UID 0 and the
			// state is below 10.
			_users [i].SetReadyIcon (_users [i].GameInfo.HasReady && PokerTable.PlayingState < 10);
			if (_users [i].GameInfo.UID == GameManager.MyProfile.UID) {
				if (_users [i].GameInfo.HasReady) {
					IsCanReady = false;
					_readyButton.SetActive (false);
					_invitationButton.SetActive (PokerTable.PlayerBaseData.Any(p=>p.UID==0) && PokerTable.PlayingState < 10);
				} else {
					IsCanReady = true;
					_readyButton.SetActive (true);
					_invitationButton.SetActive (false);
				}
					
			}
		}
	}

	bool _isCanReady = true;
	public bool IsCanReady{
		get {
			return _isCanReady;
		}
		set {
			_isCanReady = value;
		}
	}

	void OnSetReadyButton(GameMessage obj) {
		// After resetting the ready button, ClearTable clears the table data and runs Init to
		// rebuild an empty table. Music is then faded back to full volume.
		IsCanReady = true;
		_readyButton.SetActive(true);
		ClearTable();

		// 背景音乐开启
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume (1, 0.2f);
	}

	void OnShowResult(GameMessage obj) {
		StartCoroutine(ProcessOnShowResult(obj));
	}

	void OnWaitingAction(GameMessage obj) {
		ShowButtons(obj.ContextData as List<Declaration>, obj.IntValue);
	}

	void OnAction(GameMessage obj) {
		StartCoroutine(ProcessOnAction(obj));
	}

	IEnumerator ProcessOnAction(GameMessage obj) {
		HideButtons();

		var uid = obj.IntValue;
		// The first meld is the new one whose key card was claimed from the discard. If the actor
		// is me, the cards taken from my hand are removed from every display and record.
		var melds = obj.ContextData as List<PlayCards>;
		// handsUI更新
		if (uid == PokerTable.Me.UID) {
			var cardsInHand = new List<Card>();
			for(int i = 0; i < melds.Count; ++i){
				PlayCards meld = melds[i];
				// The first meld's key card came from the discard and not from my hand, so it is
				// skipped. For example, a pong of three cards removes only the two others from my
				// hand.
				if (i == 0) {
					// 专案第一个是keyCard，要移除
					foreach (var card in meld.Cards) {
						if (card == meld.KeyCard) {
							continue;
						}
						cardsInHand.Add(card);
					}
				} else {
					// 其他牌不用移除keyCard
					cardsInHand.AddRange(meld.Cards);
				}
			}
			_handsUI.Remove(cardsInHand);
			foreach (var card in cardsInHand) {
				// Freed codes leave the duplicate set, so placing them in meld slots does not flag
				// them.
				_appearedDeck.Remove(card.Code);
			}
			GameManager.PlayContext.MyCards.RemoveAll(x => cardsInHand.Any(y => y.Code == x.Code));
		}

		// Action音效及特效
		PlaySoundOfMeld(uid, melds [0]);
		ShowEffectOfMeld(uid, melds [0]);

		// 偷牌动画
		yield return StealCardAnimation(uid, melds [0].KeyCard);
		// The key card was registered when it was discarded. Its code is dropped here because
		// CardsUIAddPlayCards registers it again in the meld.
		_appearedDeck.Remove(melds[0].KeyCard.Code);

		foreach(var x in melds) {
			// Each meld fills the actor's first empty meld slot.
			PlayerAddPlayCards(uid, x);
		}
		UpdateDeclaredPoints();

		CurrentEventDone();
	}

	void ShowEffectOfMeld(int uid, PlayCards meld) {
		string effectName = null;

		// Straight, TwoSevenTen and ThreeOfANumber all count as chow. Any other type leaves the
		// effect name null.
		switch (meld.Type) {
		case PlayCardsType.Straight:
		case PlayCardsType.TwoSevenTen:
		case PlayCardsType.ThreeOfANumber:
			effectName = "Chow";
			break;
		case PlayCardsType.ThreeOfAKind:
			effectName = "Pong";
			break;
		case PlayCardsType.FourOfAKind:
			effectName = "Kong";
			break;
		}

		ShowEffect (uid, effectName);
	}
		
	void ShowEffect(int uid, string effectName){

		var effectPosition = _effectAnchors [GetIndexOfPlayer (uid)].position;
		// The effect is not created here; a CreateEffect message carries its name and the seat's
		// anchor position.
		GameManager.SendGameMessage(new GameMessage("CreateEffect") { Message = effectName, ContextData = effectPosition });
	}

	void PlaySoundOfMeld(int uid, PlayCards meld) {
		string sound = "Audio";
		switch (meld.Type) {
		case PlayCardsType.Straight:
		case PlayCardsType.TwoSevenTen:
		case PlayCardsType.ThreeOfANumber:
			sound += "Chi";
			break;
		case PlayCardsType.ThreeOfAKind:
			sound += "Dui";
			break;
		case PlayCardsType.FourOfAKind:
			sound += "Kai";
			break;
		}
		// Builds names such as "AudioDuiM" for a male pong or "AudioKaiW" for a female kong.
		sound += PokerTable.GetPlayerInfo(uid).IsMale ? "M" : "W";
		DarkTonic.MasterAudio.MasterAudio.PlaySound(sound);
	}
		
	void OnPlayStart(GameMessage obj) {
		// Music is lowered to 0.05 while a voice clip plays. OnPlayStop restores it to 1.
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume (0.05f, 0.2f);

		var speakingUser = _users.FirstOrDefault (p => p.BaseInfo != null && p.BaseInfo.UID == obj.IntValue);
		if (speakingUser != null) {
			var speakerSign = speakingUser.GetComponent<UISpeakerSign> ();
			if (speakerSign != null) {
				speakerSign.Show (obj.TargetKey);
			}
		}
	}

	void OnPlayStop(GameMessage obj) {
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume (1, 0.2f);
	}
	#endregion
	#region UI更新
	private void UpdateState() {
		UpdateIndication();
		UpdateHandsUI();
		UpdateDeclaredPoints();
	}
	#endregion
	#region 点击事件
	public void OnPlayCard(Card card) {
		// Discarding is allowed only when the current user exists and is me.
		if(PokerTable.CurrentUser == null || GameManager.MyProfile.UID != PokerTable.CurrentUser.UID) { return; }
		Discard(card);
	}

	public void Discard(Card card) {
		// Sends the single card code; the display changes only when the server's update comes
		// back.
		GameManager.Network.Request("game.gameHandler.action")
			.Add("action", "sendPokers")
			.Add("pokers", new int[] { card.Code });
	}

	void AutoDiscardDrawnCard() {
		// Does nothing while the table waits for declarations or when the drawn card belongs to
		// another player.
		if (PokerTable.Waiting) {
			return;
		}
		var drawnCardInfo = PokerTable.GameInfo.FirstOrDefault(x => x.NextPoker != null);
		if (drawnCardInfo == null || drawnCardInfo.UID != PokerTable.Me.UID) {
			return;
		}
		Discard(drawnCardInfo.NextPoker);
	}

	void ClearTable() {
		GameManager.GameTable.ClearTable();
		Init();
	}

	IEnumerator ProcessOnShowResult(GameMessage obj) {
		HideButtons();
		var result = obj.ContextData as ResultData;

		// 背景音乐关闭
		DarkTonic.MasterAudio.MasterAudio.FadeAllPlaylistsToVolume (0, 0.2f);

		// Music is muted, and the winner's sound plays before the 5-second effect. The result
		// window and my win or lose sound follow. Player data is refreshed last.
		PlaySoundOfWin(result.WinnerUid);
		yield return ShowEffectOfWin(result);
		UIWindowController.CreateWindow("ResultUI", UIWindowState.Show, result);
		PlaySoundOfResult(result);
		UpdateTablePlayersDatas ();
	}

	IEnumerator ShowEffectOfWin(ResultData data) {
		// A WinnerUid of -1 skips both the effect and the wait.
		if (data.WinnerUid == -1) {
			yield break;
		}
		var winner = data.PlayerResults.First (x => x.UID == data.WinnerUid);
		// When LoserUID equals the winner, a self-drawn effect plays. Otherwise the win effect
		// plays, plus a loser effect unless LoserUID is 0.
		if (winner.LoserUID == data.WinnerUid) {
			ShowEffect(data.WinnerUid, "Self-drawnWin");
		}
		else{
			ShowEffect(data.WinnerUid, "Win");
			if(winner.LoserUID!=0)
				ShowEffect(winner.LoserUID, "Loser");
		}
		yield return new WaitForSeconds(DurationOfWinEffect);
	}

	void PlaySoundOfWin(int uid) {
		if (uid == -1) {
			return;
		}
		var sound = "AudioHu";
		sound += PokerTable.GetPlayerInfo(uid).IsMale ? "M" : "W";
		DarkTonic.MasterAudio.MasterAudio.PlaySound(sound);
	}

	void PlaySoundOfResult(ResultData data) {
		// Chooses the win or lose sound by comparing WinnerUid with my UID, so a WinnerUid of -1
		// always plays the lose sound.
		bool isWinner = (data.WinnerUid == PokerTable.Me.UID);
		var sound = isWinner ? "Audio_You_Win" : "Audio_You_Lose";
		DarkTonic.MasterAudio.MasterAudio.PlaySound(sound);
	}

	public void OnClickReady() {
		GameManager.Network.Request("game.gameHandler.action")
			.Add("action", "ready")
			.Add("type", "on");
	}

	public virtual void OnClickInvitation() {
		// Shares an invitation text and title that carry the game type name and the room id.
		PlatformManager.Current.Share(string.Format("我在星河贰柒拾玩{0}，房号：{1}，速度来加入！", PokerTable.GetTypeName(), PokerTable.Id),
			string.Format("贰柒拾【房号:{0}】", PokerTable.Id),
			string.Format("http://www.game.example/sceqs.html?roomId={0}", PokerTable.Id), "http://img.game.example/images/icon_sceqs_new.png");
	}

	public void VoiceBusy() {
		if (UIGotyeLitsener.CurrentRoom == null) {
			UIGameToastController.AddToast(new GameToastData("语聊系统正忙，暂时无法使用！"));
		}
	}

	public override void OnApplicationFocus(bool focus) {
		UnityEngine.Debug.LogWarning("~~~~OnApplicationFocus: " + focus);
		// Tells the server immediately whether the app has focus, then runs the base handling.
		GameManager.Network.NotifyNow(new NetworkNotify("game.gameHandler.action").Add("action", "focus").Add("type", focus? "on" : "off"));
		base.OnApplicationFocus(focus);
	}
		
	public void OnResume() {
		GameManager.Network.NotifyNow(new NetworkNotify("game.gameHandler.action").Add("action", "focus").Add("type", "on"));
		PlatformManager.Current.OnResume();
	}

	public void OnPause() {
		GameManager.Network.NotifyNow(new NetworkNotify("game.gameHandler.action").Add("action", "focus").Add("type", "off"));
		PlatformManager.Current.OnPause();
	}

	public void OnClickChat() {
		UIWindowController.CreateWindow("ChatWindow", UIWindowState.Show, null);
	}
		
	private void OnBubble(GameMessage msg) {
		var uid = msg.IntValue;
		var soundName = msg.TargetKey;
		// The uid must be seated. The message text shows for 2 seconds, and a sound plays only
		// when TargetKey is set.
		_users[GetIndexOfPlayer(uid)].PopBubble(msg.Message, DurationOfBubble);
		if (string.IsNullOrEmpty(soundName))
			return;
		PlaySound(soundName);
	}

	void PlaySound(string soundName) {
		DarkTonic.MasterAudio.MasterAudio.PlaySound(soundName);
	}
		
	public void OnSwitchButtonClicked() {
		SwitchTypesOfCardUI();
	}

	void SwitchTypesOfCardUI() {
		// Flips the global setting and pushes it to every CardUI that
		// Resources.FindObjectsOfTypeAll returns, including inactive ones.
		GameSettingManager.IsMartianCharacter = !GameSettingManager.IsMartianCharacter;
		var cardUIs = Resources.FindObjectsOfTypeAll<CardUI>();
		foreach (var cardUI in cardUIs) {
			cardUI.IsMartianCharacter = GameSettingManager.IsMartianCharacter;
		}
	}

	public void OnLocationButtonClicked() {
		// Opens the location window straight away without waiting for the reply.
		GameManager.Network.Request("game.gameHandler.action")
			.Add("action", "checkLocation");
		UIWindowController.CreateWindow("LocationUI", UIWindowState.Show, null);
	}
	#endregion
	#region 工具方法
	private int GetIndexOfPlayer(int uid) {
		// Linear search over PlayerBaseData that returns -1 when the UID is absent. Index 0
		// selects the Mine rows and slots, and 1 and 2 select the other two seats.
		int count = 0;
		foreach (var info in PokerTable.PlayerBaseData) {
			if (info.UID == uid) {
				return count;
			}
			++count;
		}
		return -1;
	}

	private void UpdatePlayedCardsOfPlayers() {
		for (int i = 0; i < PokerTable.PlayerBaseData.Length; ++i) {
			UpdatePlayedCardsOfPlayer(i);
		}
	}

	private void UpdatePlayedCardsOfPlayer(int index) {
		// Works on a copy of the sent cards. Any card whose code appears in any player's melds is
		// dropped, since melds show those cards.
		var cardsOfPlayer = PokerTable.GameInfo[index].SentPokers.ToList();
		// FixedPokers作为MeldUI的数据源，在UpdateFixedCardsOfPlayer处理
		cardsOfPlayer.RemoveAll(x => PlayCardsesContainsCard(x));
		CardsUI cardsUIOfPlayed = null;
		switch (index) {
		case 0:
			cardsUIOfPlayed = _cardsUIOfPlayedOfMine1;
			break;
		case 1:
			cardsUIOfPlayed = _cardsUIOfPlayedOf1;
			break;
		case 2:
			cardsUIOfPlayed = _cardsUIOfPlayedOf2;
			break;
		}
		// 配牌的CardUI必须分数行排列，不然会显示混乱
		if (index == 0) {
			_cardsUIOfPlayedOfMine1.Clear();
			_cardsUIOfPlayedOfMine2.Clear();
		} else {
			cardsUIOfPlayed.Clear();
		}
		if (index == 0 && cardsOfPlayer.Count > MaxCountOfCardInCardsUIOfPlayedOfMine) {
			foreach (var x in cardsOfPlayer.GetRange(0, MaxCountOfCardInCardsUIOfPlayedOfMine)) {
				_cardsUIOfPlayedOfMine1.Add(x, CardUISizeType.Small);
			}
			foreach (var x in cardsOfPlayer.GetRange(MaxCountOfCardInCardsUIOfPlayedOfMine, cardsOfPlayer.Count - MaxCountOfCardInCardsUIOfPlayedOfMine)) {
				_cardsUIOfPlayedOfMine2.Add(x, CardUISizeType.Small);
			}
		} else {
			foreach (var x in cardsOfPlayer) {
				cardsUIOfPlayed.Add(x, CardUISizeType.Small);
			}
		}
	}

	private void ClearPlayedCards() {
		_cardsUIOfPlayedOfMine1.Clear();
		_cardsUIOfPlayedOfMine2.Clear();
		_cardsUIOfPlayedOf1.Clear();
		_cardsUIOfPlayedOf2.Clear();
	}

	private bool PlayCardsesContainsCard(Card card) {
		foreach (var info in PokerTable.GameInfo) {
			foreach (var x in info.FixedPokers) {
				foreach (var y in x.Cards) {
					if (y.Code == card.Code) {
						return true;
					}
				}
			}
		}
		return false;
	}

	private void PlayerAddPlayedCard(int uid, Card card) {
		var index = GetIndexOfPlayer(uid);
		CardsUI cardsUI = null;
		switch (index) {
		case 0:
			// Adding one card at a time fills the first row up to 4 and then the second, matching
			// the split in UpdatePlayedCardsOfPlayer.
			cardsUI = _cardsUIOfPlayedOfMine1.Count() < MaxCountOfCardInCardsUIOfPlayedOfMine ? _cardsUIOfPlayedOfMine1 : _cardsUIOfPlayedOfMine2;
			break;
		case 1:
			cardsUI = _cardsUIOfPlayedOf1;
			break;
		case 2:
			cardsUI = _cardsUIOfPlayedOf2;
			break;
		}
		cardsUI.Add(card, CardUISizeType.Small);
	}

	private void UpdatePlayCardsesOfPlayers() {
		for (int i = 0; i < PokerTable.PlayerBaseData.Length; ++i) {
			UpdatePlayCardsesOfPlayer(i);
		}
	}

	private void UpdatePlayCardsesOfPlayer(int index) {
		var cardsOfPlayer = PokerTable.GameInfo[index].FixedPokers;
		CardsUI[] cardsUIsOfPlayCards = null;
		switch (index) {
		case 0:
			cardsUIsOfPlayCards = _cardsUIsOfPlayCardsOfMine;
			break;
		case 1:
			cardsUIsOfPlayCards = _cardsUIsOfPlayCardsOf1;
			break;
		case 2:
			cardsUIsOfPlayCards = _cardsUIsOfPlayCardsOf2;
			break;
		}
		ClearPlayCardsesOfPlayer(cardsUIsOfPlayCards);
		// Meld i goes into slot i, so the seat needs at least as many slots as melds.
		for (int i = 0; i < cardsOfPlayer.Count; ++i) {
			CardsUIAddPlayCards(cardsUIsOfPlayCards[i], cardsOfPlayer[i]);
		}
	}

	private void ClearPlayCardses() {
		ClearPlayCardsesOfPlayer(_cardsUIsOfPlayCardsOfMine);
		ClearPlayCardsesOfPlayer(_cardsUIsOfPlayCardsOf1);
		ClearPlayCardsesOfPlayer(_cardsUIsOfPlayCardsOf2);
	}

	private void ClearPlayCardsesOfPlayer(CardsUI[] cardsUIs) {
		foreach (var x in cardsUIs) {
			x.Clear();
		}
	}

	private void CardsUIAddPlayCards(CardsUI cardsUI, PlayCards playCards) {
		// Every code in the meld is registered first. The key card, when present, is shown first
		// and removed once from the list so it is not shown twice.
		CheckHasSameCard(playCards.Cards);
		var cards = playCards.Cards.ToList();
		if (playCards.KeyCard != null) {
			cardsUI.Add(playCards.KeyCard, CardUISizeType.Small);
			cards.Remove(playCards.KeyCard);
		}
		foreach (var card in cards) {
			cardsUI.Add(card, CardUISizeType.Small);
		}
	}

	private void PlayerAddPlayCards(int uid, PlayCards playCards) {
		var index = GetIndexOfPlayer(uid);
		CardsUI cardsUIOfPlayCards = null;
		switch (index) {
		case 0:
			cardsUIOfPlayCards = GetFirstEmptyCardsUI(_cardsUIsOfPlayCardsOfMine);
			break;
		case 1:
			cardsUIOfPlayCards = GetFirstEmptyCardsUI(_cardsUIsOfPlayCardsOf1);
			break;
		case 2:
			cardsUIOfPlayCards = GetFirstEmptyCardsUI(_cardsUIsOfPlayCardsOf2);
			break;
		}
		CardsUIAddPlayCards(cardsUIOfPlayCards, playCards);
	}

	private CardsUI GetFirstEmptyCardsUI(CardsUI[] cardsUIs) {
		// First throws when every slot is occupied.
		return cardsUIs.First(x => x.IsEmpty());
	}

	private void UpdateDeclaredPoints() {
		// Point labels are shown from state 10 up. Each label is the sum of GetPoint(false) over
		// that seat's meld slots, as CalculatePointOfCardsUIs computes.
		var isEnabled = PokerTable.PlayingState >= 10;
		_declaredPointsOfMine.gameObject.SetActive(isEnabled);
		_declaredPointsOf1.gameObject.SetActive(isEnabled);
		_declaredPointsOf2.gameObject.SetActive(isEnabled);
		if (isEnabled == false) {
			return;
		}
		_declaredPointsOfMine.text = string.Format("{0}胡", CalculatePointOfCardsUIs(_cardsUIsOfPlayCardsOfMine));
		_declaredPointsOf1.text = string.Format("{0}胡", CalculatePointOfCardsUIs(_cardsUIsOfPlayCardsOf1));
		_declaredPointsOf2.text = string.Format("{0}胡", CalculatePointOfCardsUIs(_cardsUIsOfPlayCardsOf2));
	}

	private static int CalculatePointOfCardsUIs(CardsUI[] cardsUIs) {
		int point = 0;
		foreach (var cardsUI in cardsUIs) {
			point += cardsUI.GetPoint(false);
		}
		return point;
	}
	#endregion
}
