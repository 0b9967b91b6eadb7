using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using System.Linq;
using DG.Tweening;

public class UIPokersController : MonoBehaviour
{
    #region FIELDS
	public bool IsMe;
	public UIRoot Root;
	public UICamera PokerCamera;
	public CardAction PokerTemplate;
	public GameObject PokerArea;
	public Transform CreateTarget;
	public Transform OutTarget;
	public GameObject Pass;
	public bool IsAutoPlay { get; set; }
	private Rule _rule;
	public Rule Rule { get { if (_rule == null) _rule = new SiChuanRule(); return _rule; } }
	private GamePokerState _currentGameState;
	public GamePokerState CurrentGameState
	{
		get { return _currentGameState; }
		set 
		{ 
			if(value == _currentGameState)
				return;
			
			_currentGameState = value;
		}
	}
	private List<Card> _handPokerDatas = new List<Card>();
	private List<CardAction> _allPokersView = new List<CardAction>();
	private List<CardAction> _handPokersView = new List<CardAction>();
    
	int Increment
	{
		get
		{ 
			if (_handPokersView.Count > 0)
			{ 
				float scaleFactor = (float)Root.manualHeight / Screen.height;
				var increment = (((int)(Screen.width * scaleFactor)) - PokerTemplate.View.Background.width - 50) / (_handPokersView.Count > 1 ? _handPokersView.Count - 1 : 1);
				if (increment > 65)
				{ 
					return 65;
				}
				else if (increment < 30)
				{
					return 30;
				}
				else return increment;
			}
			else return 50; 
		}
	}
	Bounds PokerAreaRange;
	public bool test;
	
	Vector3 _inputPosition = Vector3.zero;
	#endregion

	void Start ()
	{
		CurrentGameState = GamePokerState.NotStart;
		if (IsMe)
		{
			var clipRegion = PokerArea.GetComponent<UIPanel>().baseClipRegion;
			PokerAreaRange = new Bounds(new Vector3(clipRegion.x,clipRegion.y),new Vector3(clipRegion.z,clipRegion.w,300));
		}
		Pass.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!IsAutoPlay && CurrentGameState == GamePokerState.PlayPoker)
			UpdateInput();
		if (test)
		{ 
			test = false;
		}
	}

	
	private bool _isPressing;
	public bool IsPressing
	{
		get { return _isPressing;}
		set
		{ 
			if(_isPressing == value)
				return;
			
			_isPressing = value;
			if(!_isPressing)
				OnInputUp();
		}
	}
	
	
	public void UpdateInput()
	{
		if(!IsMe)
			return;
		
		var isPressing = false;
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch (0);
			_inputPosition = touch.position;
			var inputPoint = UICamera.mainCamera.ScreenToWorldPoint(_inputPosition);
			
			var pokerPosition = PokerArea.transform.worldToLocalMatrix.MultiplyPoint(inputPoint);
			if (PokerAreaRange.Contains(pokerPosition))
			{
				isPressing = true;
			}
		} 
		if (!isPressing && Input.GetMouseButton(0))
		{
			_inputPosition = Input.mousePosition;
			var inputPoint = UICamera.mainCamera.ScreenToWorldPoint(_inputPosition);
			var pokerPosition = PokerArea.transform.worldToLocalMatrix.MultiplyPoint(inputPoint);
			
			if (PokerAreaRange.Contains(pokerPosition))
			{
				isPressing = true;
			}
		}
		
		IsPressing = isPressing;
		if(IsPressing)
			OnInputPressing(_inputPosition);
	}

	internal List<Card> SelectPokerDatas
	{
		get
		{
			var result = new List<Card>();
			result.AddRange(from p in _handPokersView where p.Selected select p.Data);
			return result.OrderByDescending(p=>p.Number).ToList();
		}
	}
	
	internal Card[] LastPlayPokerDatas
	{
		get;
		private set;
	}
    
	void OnInputUp ()
	{
		_selectedPoker = null;
		foreach (var item in _handPokersView) 
		{
			if (item.View.State == CardView.PokerState.Press) 
			{
				item.SelectPoker();
				item.View.SetPokerViewState(CardView.PokerState.Normal);
			}
		}
	}
	
	GameObject _selectedPoker;
	GameObject _lastSelectPoker;
	public GameObject SelectedPoker
	{
		get
		{
			return _selectedPoker;
		}
		set
		{ 
			if(IsWaitDeselection)
			{ 
				IsWaitDeselection = false;
				DeselectionPoker();
			}
			
			if(_selectedPoker == value)
			{ 
				return;
			}
			
			if(_lastSelectPoker !=null && _lastSelectPoker == value)
			{
				if(_selectedPoker != null)
					_selectedPoker.SendMessage("Selecting", SendMessageOptions.DontRequireReceiver);
			}
			_lastSelectPoker = _selectedPoker;
			_selectedPoker = value;
			_selectedPoker.SendMessage("Selecting", SendMessageOptions.DontRequireReceiver);
		}
	}

	bool _isPrompted;
	public void OnInputPressing (Vector3 position)
	{
		RaycastHit hitInfo;
		if (Physics.Raycast (PokerCamera.GetComponent<Camera>().ScreenPointToRay (_inputPosition), out hitInfo) && 
		    hitInfo.collider.gameObject.tag == "poker") 
		{

			SelectedPoker = hitInfo.collider.gameObject;
		}
	}

	public bool IsWaitDeselection { get; set; }
	
	public void DeselectionPoker()
	{
		_isPrompted = false;
		foreach (var poke in _handPokersView) 
		{
			if (poke.Selected)
				poke.SelectPoker();
		}
	}
	public void SelectionAllPoker()
	{
		foreach (var poke in _handPokersView) 
		{
			if (!poke.Selected)
				poke.SelectPoker();
		}
	}
	
	public void OnDrawGizmos()
	{
		if (IsPressing)
			Gizmos.color = Color.blue;
	}

	internal void BeginSendPokers(IEnumerable<Card> datas)
	{
		CurrentGameState = GamePokerState.NotStart;
		StartCoroutine(SendAll(datas));
	}

	/// <summary>
	/// Sends all pokers to the hand.
	/// </summary>
	/// <param name="datas">Cards to send.</param>
	IEnumerator SendAll(IEnumerable<Card> datas)
	{
		IsSending = true;
		foreach (var data in datas)
		{
			AddHandPoker(CreatePoker(data));
		}
		
		yield return new WaitForSeconds (1f);
		OpenHandPoker();
		yield return new WaitForSeconds (0.5f);
		IsSending = false;
		GameManager.SendGameMessage("OnFinishedSendPokers");
	}
	private bool IsWaitingLandlord = true;
	public void SendAPoker(Card data)
	{
		AddHandPoker(CreatePoker(data));
		OpenHandPoker(0);
	}
	
	private bool IsSending = true;
	public void SortAllPokers()
	{
		StartCoroutine(BeginSortPokers());
	}
	
	IEnumerator BeginSortPokers()
	{
		yield return new WaitForSeconds (0.5f);
		foreach (var poker in _handPokersView)
		{
			poker.transform.DOLocalMoveX(0f,0.3f);
		}
		
		yield return new WaitForSeconds (0.5f);
		SortPokerByValue();
		OpenHandPoker();
		yield return new WaitForSeconds (0.5f);
		IsSending = false;
		GameManager.SendGameMessage("OnFinishedSendPokers");
	}
	
	void SortPokerByValue()
	{
		var allCard = Rule.OrderCards(_handPokersView.Select(p=>p.Data).ToList());

		
		if (_handPokersView !=null)
		{
			for (int i = 0; i < _handPokersView.Count; i++)
			{ 
				_handPokersView[i].SetCard(allCard[i], true);
				_handPokersView[i].View.SetPokerDepth((i + 1) * 2);
			}
		}
	}
	public float PokerScaleAfterPlayed = 0.55f;
	
	internal bool PlayPoker(IEnumerable<Card> datas, float timeScale = 0.3f)
	{
		_isPrompted = false;
		SetAllHandPokerViewNormal();
		ClearPoker(LastPlayPokerDatas);
		if(datas !=null && datas.Count() > 0)
		{ 
			var playableCards = Rule.ParseCards(datas.ToList()).Cards.AsEnumerable().Reverse().ToList();
			
			int right = -Increment*(playableCards.Count - 1)/2;
			for (int i = 0; i < playableCards.Count; i++)
			{ 
				var poker = GetPoker(playableCards[i]);
				if(poker == null)
				{ 
					poker = CreatePoker(playableCards[i]);
				}
				poker.View.SetPokerDepth(i * 2 + 50);
				if(poker != null)
				{ 
					poker.View.Colider.enabled = false;
					poker.transform.DOKill(false);
					if(timeScale > 0)
					{
						float position = (Increment * i + right) * PokerScaleAfterPlayed;
						poker.MovePoker(new Vector3(OutTarget.localPosition.x + position, OutTarget.localPosition.y, 0), timeScale);
						poker.transform.DOScale(1.2f,timeScale *0.2f).SetEase(Ease.InExpo);
						poker.transform.DOScale(PokerScaleAfterPlayed, timeScale *0.2f).SetDelay(timeScale *0.8f).SetEase(Ease.InExpo);
					}
					else
					{
						float position = (Increment * i + right) * PokerScaleAfterPlayed;
						poker.transform.localPosition = new Vector3(OutTarget.localPosition.x + position, OutTarget.localPosition.y, 0);
						poker.transform.localScale = Vector3.one * PokerScaleAfterPlayed;
					}
				}
				RemoveHandPoker(poker);
			}
			OpenHandPoker(timeScale);
			LastPlayPokerDatas = playableCards.ToArray();
			return true;
		}
		else
		{
			if(GameManager.GameTable.Current.GetGameInfo(this.UID).FinishedIndex <= 0)
				Pass.SetActive(true);
			LastPlayPokerDatas = datas != null ? datas.ToArray() : null;
			return false;
		}
	}
	
	public void SetAllHandPokerViewNormal()
	{ 
		if(_handPokersView == null || _handPokersView.Count == 0)
			return;
		
		foreach (var poker in _handPokersView) 
		{
			poker.View.SetPokerViewState(CardView.PokerState.Normal);
		}
	}

	void OpenHandPoker(float timeScale = 0.5f)
	{ 
		float right = -Increment * (_handPokersView.Count - 1) / 2;
		if(timeScale  > 0f)
		{
			for (int i = 0; i < _handPokersView.Count; i++)
			{ 
				_handPokersView[i].transform.DOKill (true);
				_handPokersView[i].MovePoker (new Vector3 (Increment * i + right, CreateTarget.transform.localPosition.y, 0f), timeScale);
			}
		}
		else
		{
			for(int i = 0; i <_handPokersView.Count; i++)
			{ 
				_handPokersView[i].transform.DOKill (true);
				_handPokersView[i].transform.localPosition = new Vector3 (Increment * i + right, CreateTarget.transform.localPosition.y, 0f);
			}
		}
	}
    
	internal CardAction CreatePoker(Card data, bool isOpen = true)
	{ 
		GameObject goPoker = NGUITools.AddChild (PokerArea.gameObject, PokerTemplate.gameObject);
		goPoker.transform.localPosition = new Vector3 (CreateTarget.localPosition.x, CreateTarget.localPosition.y);
		goPoker.SetActive (true);
		goPoker.name = "Card_" + _allPokersView.Count;
		CardAction cardView = goPoker.GetComponent<CardAction>();
		cardView.SetCard ( data, isOpen);
		_allPokersView.Add(cardView);
		return cardView;
	}

	public void ClearPass()
	{ 
		Pass.SetActive(false);
	}
	
	internal void ClearAllPoker()
	{ 
		LastPlayPokerDatas = null;
		foreach (var poker in _allPokersView)
		{	
			Destroy (poker.gameObject);
		}
		_handPokerDatas.Clear();
		_handPokersView.Clear();
		_allPokersView.Clear();
		Pass.SetActive(false);
	}

	internal void ClearPoker(IEnumerable<Card> datas)
	{ 
		Pass.SetActive(false);
		if(datas == null)
			return;
		
		foreach (var data in datas) 
		{
			var p = GetPoker(data);
			if(p != null)
			{ 
				Destroy (p.gameObject);
				_allPokersView.Remove(p);
				if(_handPokersView.Contains(p))
				{ 
					_handPokersView.Remove(p);
					_handPokerDatas.Remove(data);
				}
			}
		}
	}

	internal CardAction GetPoker(Card data)
	{ 
		foreach (var poker in _allPokersView) 
		{
			if (poker.Data.Equals(data))
				return poker;
		}
		return null;
	}

	void AddHandPoker(IEnumerable<CardAction> pokers)
	{ 
		foreach (var poker in pokers) 
		{
			AddHandPoker(poker);
		}
	}
	void AddHandPoker(CardAction poker)
	{ 
		_handPokerDatas.Add(poker.Data);
		_handPokersView.Add(poker);
		poker.View.SetPokerDepth(_handPokersView.Count * 2);
	}
	void RemoveHandPoker(CardAction poker)
	{ 
		if(IsMe)
		{
			var list = GameManager.GameTable.Current.Me.HandPokers;
			list.Remove(list.Find(p=>p.Equals(poker.Data)));
		}
		
		_handPokerDatas.Remove(poker.Data);
		_handPokersView.Remove(poker);
	}
	
	internal void UpdatePoker(IEnumerable<Card> datas, IEnumerable<Card> lastDatas)
	{
		IsSending = true;

		var pokers = new List<Card> ();
		if (datas != null)
		{
			var list = datas.ToList ();
			pokers.AddRange (list);
		}

		var lastList = lastDatas.ToList ();
		pokers.AddRange (lastList);
		ClearAllPoker();
		for (int i = 0; i < pokers.Count; i++)
		{ 
			AddHandPoker(CreatePoker(pokers[i]));
		}		
		
		LastPlayPokerDatas = lastList.ToArray();
		PlayPoker(LastPlayPokerDatas, 0);
		OpenHandPoker(0);
		IsSending = false;
	}
	
	#if !MakeDrarovik
	internal void SetPokerSelect( PlayCards playCards )
	{ 
		for (int i = 0; i < _handPokersView.Count; i++) 
		{
			_handPokersView[i].Selected = playCards.Cards.Any(p=>p.Equals(_handPokersView[i].Data));
		}
	}
	internal void CheckDisablePoker( IEnumerable<PlayCards> lastDatas )
	{ 
		foreach (var item in lastDatas) 
		{

		}
	}
	
	#endif
	
	public int GetHandPokerCount()
	{ 
		return _handPokersView.Count;
	}
    public int UID { get; internal set; }
}
