/*
 * Shows the player's hand as a centred row of card groups (CardsUI), each holding at most four
 * cards. Init lays out the rule's sorted groups, and Add and Remove change single cards later.
 * While input is enabled, Update follows one mouse or touch drag. Dragging an operable card can
 * play it when dropped above world y 0, or move it into another group. Dragging any other card
 * moves its whole group to a new slot in the row. A copied indicator follows the pointer during
 * the drag.
 */
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class HandsUIPlayCardEvent : UnityEvent<Card>
{
}

public class HandsUI : MonoBehaviour
{
	/// <summary>
	/// This caps how many groups GetCardsUIAtPosition will create when a card is dropped beside the
	/// row.
	/// </summary>
	private const int MaxCountOfCardsUIs = 10;

	/// <summary>
	/// A group never takes a fifth card, whether from Add or from a drag.
	/// </summary>
	private const int MaxCountOfCardUIsInACardUI = 4;

	public bool _inputEnable;

	public bool _playCardEnable;

	public HandsUIPlayCardEvent _playCardEvent;

	/// <summary>
	/// The list order is the left-to-right display order. UpdatePositionsOfCardsUIs places each
	/// group by its index.
	/// </summary>
	private List<CardsUI> _cardsUIs = new List<CardsUI>();

	/// <summary>
	/// This caches the width used by the last layout. GetCardsUIAtPosition uses it for hit testing.
	/// </summary>
	private float _widthOfCardUI;

	private bool _isInputByMouse;

	private CardUI _selectedCardUI;

	private CardUI _indicatorOfCardUI;

	private bool _canPlayCard;

	private CardsUI _selectedCardsUI;

	private CardsUI _indicatorOfCardsUI;

	void Update()
	{
		UpdateInput();
	}

	/// <summary>
	/// Init with cards.
	/// </summary>
	public void Init(List<Card> cards)
	{
		Clear();
		var groups = GameManager.Rule.SortCards(cards);
		Add(groups);
	}

	/// <summary>
	/// Cards fill the last group up to four before a new group starts. For example, with three
	/// cards in the last group, adding three puts one there and two in a new group.
	/// </summary>
	public void Add(List<Card> cards)
	{
		foreach (var card in cards)
		{
			var cardsUI = _cardsUIs.LastOrDefault();
			if (cardsUI == null || cardsUI.Count() >= MaxCountOfCardUIsInACardUI)
			{
				cardsUI = CreateCardsUI(gameObject, _cardsUIs, _cardsUIs.Count);
			}

			cardsUI.Add(card);
		}

		UpdatePositionsOfCardsUIs();
	}

	public void Remove(List<Card> cards)
	{
		foreach (var card in cards)
		{
			// Any selection over the card is dropped while it still holds the card, so no drag
			// keeps a destroyed card.
			DeselectIfCardWithin(card);
			foreach (var cardsUI in _cardsUIs)
			{
				// Each card is removed from the first group holding it only.
				if (cardsUI.Remove(card))
				{
					break;
				}
			}
		}
		// Groups left empty are removed before the row is re-centred.
		RemoveEmptyCardsUIs();
		UpdatePositionsOfCardsUIs();
	}

	public void Clear()
	{
		foreach (var cardsUI in _cardsUIs)
		{
			Destroy(cardsUI.gameObject);
		}
		_cardsUIs.Clear();
	}
	
	public int Count()
	{
		return _cardsUIs.Sum(x => x.Count());	
	}
	
	private void RemoveEmptyCardsUIs()	
	{
		var index = 0;
		// The index only advances past a kept group, so groups that are empty one after another
		// are all removed.
		while(index < _cardsUIs.Count)
		{
			if (_cardsUIs[index].IsEmpty())
			{
				var cardsUI = _cardsUIs[index];
				_cardsUIs.RemoveAt(index);
				Destroy(cardsUI.gameObject);
			}
			else
			{
				index++;
			}
		}
	}

	/// <summary>
	/// Add cards ignoring merge
	/// </summary>
	private void Add(List<List<Card>> groups)
	{
		foreach (var group in groups)
		{
			var cardsUI = CreateCardsUI(gameObject, _cardsUIs, _cardsUIs.Count);
			// Three or four of a kind stay together as one covered group. Other groups are added
			// as normal cards.
			var isNormal = !CardHelper.IsThreeOrFourOfAKind(group);
			foreach (var card in group)
			{
				cardsUI.Add(card, isNormal: isNormal);
			}
			
			if (isNormal)
			{
				continue;
			}
			
			cardsUI.Covered = true;
		}

		UpdatePositionsOfCardsUIs();
	}

	private static CardsUI CreateCardsUI(GameObject parent, List<CardsUI> cardsUIs, int indexOfPosition)
	{
		var cardsUI = CardsUI.Create(parent);
		cardsUI._orientation = CardsUIOrientation.Up;
		cardsUI._doseFormerCoverLatter = true;
		cardsUI._coverDistance = 10f;
		cardsUI.PointDisplay = true;

		cardsUI.transform.parent = parent.transform;
		// The insert position decides the group's place in the row once the positions are updated.
		cardsUIs.Insert(indexOfPosition, cardsUI);

		return cardsUI;
	}

	/// <summary>
	/// Not Ordering
	/// </summary>
	private void UpdatePositionsOfCardsUIs()
	{
		if (_cardsUIs.Count == 0)
		{
			return;
		}

		// Every group is assumed to be as wide as the first. For example, with width 100 and 3
		// groups, the total is 300 and the start is -150 + 50 = -100, giving local x of -100, 0
		// and 100.
		var widthOfCardUI = _cardsUIs[0].GetSize().x;

		var countOfCardsUIs = _cardsUIs.Count;

		var totalWidthOfCardsUIs = widthOfCardUI * countOfCardsUIs;

		var beginPositionX = -1.0f * (totalWidthOfCardsUIs / 2.0f) + widthOfCardUI / 2.0f;

		for (int i = 0; i < _cardsUIs.Count; i++)
		{
			_cardsUIs[i].transform.localPosition = new Vector3(beginPositionX + widthOfCardUI * i, 0);
		}

		_widthOfCardUI = widthOfCardUI;
	}

	/// <summary>
	/// Update the input
	/// </summary>
	private void UpdateInput()
	{
		if (!_inputEnable)
		{
			return;
		}

		OperateHand();
	}

	private void OperateHand()
	{
		// With nothing selected, only the start of a press is handled, and the mouse is checked
		// before touch. _isInputByMouse fixes which input the rest of the drag follows.
		if (_selectedCardUI == null && _selectedCardsUI == null)
		{
			if (Input.GetMouseButtonDown(0))
			{
				_isInputByMouse = true;
				Select(Input.mousePosition);
			}
			else if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					_isInputByMouse = false;
					Select(Input.GetTouch(0).position);
				}
			}
			return;
		}

		if (_isInputByMouse)
		{
			var point = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
			if (Input.GetMouseButton(0))
			{
				Move(point);
			}
			else
			{
				Release(point);
			}
		}
		else
		{
			var touch = Input.GetTouch(0);
			var point = UICamera.mainCamera.ScreenToWorldPoint(touch.position);
			// A touch that is neither moved nor stationary, such as one that has ended, releases
			// the drag.
			if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
			{
				Move(point);
			}
			else
			{
				Release(point);
			}
		}
	}

	private void Select(Vector3 screenPosition)
	{
		var ray = UICamera.mainCamera.ScreenPointToRay(screenPosition);
		RaycastHit hit;
		if(!Physics.Raycast(ray, out hit))
		{
			return;
		}
		
		var cardUI = hit.collider.GetComponentInParent<CardUI>();
		// Hits on cards outside this hand are ignored.
		if (cardUI == null || !IsContainsCardUI(cardUI))
		{
			return;
		}

		var position = UICamera.mainCamera.ScreenToWorldPoint(screenPosition);
		// An operable card is dragged by itself. Any other card drags its whole group.
		if (cardUI.CanBeOperated)
		{
			SelectCardUI(cardUI, position);
		}
		else
		{
			SelectCardsUI(cardUI, position);
		}
		
		MasterAudio.PlaySound(GameConstants.CardClickSoundName);
	}

	private void Move(Vector3 position)
	{
		if (_selectedCardUI != null)
		{
			MoveIndicatorOfCardUI(position);
		}
		if(_selectedCardsUI != null)
		{
			MoveIndicatorOfCardsUI(position);
		}
	}

	private void Release(Vector3 position)
	{
		if (_selectedCardUI != null)
		{
			// A drop in the play area plays the card only if _canPlayCard allows it. Otherwise the
			// card is offered to the group under the pointer. The selection is cleared either way.
			if (IfWillPlayCard(position))
			{
				if (_canPlayCard)
				{
					MasterAudio.PlaySound("Audio_Out_Card");
					PlayCard(_selectedCardUI);
				}
			}
			else
			{
				MasterAudio.PlaySound(GameConstants.CardClickSoundName);
				MoveCardUIToOtherCardsUI(_selectedCardUI, position);
			}
			DeselectCardUI();
		}
		else if (_selectedCardsUI != null)
		{
			MasterAudio.PlaySound(GameConstants.CardClickSoundName);
			MoveCardsUI(_selectedCardsUI, position);
			DeselectCardsUI();
		}
	}

	private void SelectCardUI(CardUI cardUI, Vector3 position)
	{
		_selectedCardUI = cardUI;
		_selectedCardUI.Covered = true;
		// Playability is checked once when the card is picked up, and that result is kept for the
		// whole drag.
		_canPlayCard = GameManager.Rule.CanPlayCard(_selectedCardUI.Card, GameManager.PlayContext);
		ShowIndicatorOfCardUI(_selectedCardUI.Card, position);
	}

	private void SelectCardsUI(CardUI cardUI, Vector3 position)
	{
		_selectedCardsUI = GetCardsUIWithCardUI(cardUI);
		ShowIndicatorOfCardsUI(_selectedCardsUI, position);
	}

	private void DeselectCardUI()
	{
		RemoveIndicatorOfCardUI();
		_selectedCardUI.Covered = false;
		_selectedCardUI = null;
	}

	private void DeselectCardsUI()
	{
		RemoveIndicatorOfCardsUI();
		_selectedCardsUI = null;
	}

	private bool IsContainsCardUI(CardUI cardUI)
	{
		return _cardsUIs.Any(x => x.ContainsCardUI(cardUI));
	}

	private void ShowIndicatorOfCardUI(Card card, Vector3 position)
	{
		if (_indicatorOfCardUI != null)
		{
			RemoveIndicatorOfCardUI();
		}

		_indicatorOfCardUI = CardUI.Create(gameObject, card);
		_indicatorOfCardUI.transform.position = position;
		// Depth 40 draws the dragged copy above the hand's cards.
		_indicatorOfCardUI.SetDepth(40);
	}

	private void ShowIndicatorOfCardsUI(CardsUI cardsUI, Vector3 position)
	{
		if(_indicatorOfCardsUI != null)
		{
			RemoveIndicatorOfCardsUI();
		}

		_indicatorOfCardsUI = CloneCardsUI(cardsUI);
		_indicatorOfCardsUI.SetCenterPosition(position);
		_indicatorOfCardsUI.Depth = 40;
	}

	private CardsUI CloneCardsUI(CardsUI cardsUI)
	{
		var newCardsUI = CardsUI.Create(gameObject);
		newCardsUI._orientation = cardsUI._orientation;
		newCardsUI._doseFormerCoverLatter = cardsUI._doseFormerCoverLatter;
		newCardsUI._coverDistance = cardsUI._coverDistance;
		newCardsUI.Covered = cardsUI.Covered;
		foreach(var card in cardsUI.GetCards())
		{
			newCardsUI.Add(card, isNormal: false);
		}
		return newCardsUI;
	}

	private void MoveIndicatorOfCardUI(Vector3 position)
	{
		_indicatorOfCardUI.transform.position = position;
		IndicateOfCardUIAction(position);
	}

	private void MoveIndicatorOfCardsUI(Vector3 position)
	{
		_indicatorOfCardsUI.SetCenterPosition(position);
	}

	private void RemoveIndicatorOfCardUI()
	{
		Destroy(_indicatorOfCardUI.gameObject);
		_indicatorOfCardUI = null;
	}

	private void RemoveIndicatorOfCardsUI()
	{
		Destroy(_indicatorOfCardsUI.gameObject);
		_indicatorOfCardsUI = null;
	}

	private void DeselectIfCardWithin(Card card)
	{
		if(_selectedCardUI != null)
		{
			// A card matches either as the same object or by the same Code.
			if(_selectedCardUI.Card == card || _selectedCardUI.Card.Code == card.Code)
			{
				DeselectCardUI();
			}
		}

		if(_selectedCardsUI != null)
		{
			if(_selectedCardsUI.ContainsCard(card))
			{
				DeselectCardsUI();
			}
		}
	}

	private void IndicateOfCardUIAction(Vector3 position)
	{
		if (IfWillPlayCard(position))
		{
			_indicatorOfCardUI.SizeType = CardUISizeType.Big;
			// Over the play area the copy grows, and it is covered when the card cannot be played.
			_indicatorOfCardUI.Covered = !_canPlayCard;
		}
		else
		{
			_indicatorOfCardUI.SizeType = CardUISizeType.Normal;
			_indicatorOfCardUI.Covered = false;
		}
	}

	private bool IfWillPlayCard(Vector3 position)
	{
		// The play area is any world position above y 0, and only while _playCardEnable is set.
		var overScreen = position.y > 0;
		return _playCardEnable && overScreen;
	}

	private void PlayCard(CardUI cardUI)
	{
		if (_playCardEvent == null)
		{
			return;
		}

		_playCardEvent.Invoke(cardUI.Card);
	}

	private void MoveCardUIToOtherCardsUI(CardUI cardUI, Vector3 position)
	{
		var sourceCardsUI = GetCardsUIWithCardUI(cardUI);
		var destinationCardsUI = GetCardsUIAtPosition(position);
			
		// The drop is refused when there is no target group, when the target already holds four
		// cards, or when it is a three or four of a kind.
		if (destinationCardsUI == null || destinationCardsUI.Count() >= MaxCountOfCardUIsInACardUI ||
			destinationCardsUI.IsThreeOrFourOfAKind())
		{
			return;
		}

		if (!sourceCardsUI.MoveCardUIToOther(cardUI, destinationCardsUI))
		{
			return;
		}
		// After a move the target group is re-ordered and a source group left empty is removed.
		destinationCardsUI.Order();
		
		RemoveEmptyCardsUIs();
		UpdatePositionsOfCardsUIs();
	}

	private void MoveCardsUI(CardsUI cardsUI, Vector3 position)
	{
		var indexOfInserted = 0;
		// The new index is the count of groups whose world x is not greater than the drop point.
		foreach (var cardsUIOne in _cardsUIs)
		{
			if (cardsUIOne.transform.position.x > position.x)
			{
				break;
			}
			indexOfInserted++;
		}

		var indexOfRemoved = _cardsUIs.IndexOf(cardsUI);
		if (indexOfInserted == indexOfRemoved)
		{
			return;
		}

		// Removing the group first shifts later indices down by one, hence the decrement. For
		// example, with four groups, dragging index 1 past the group at index 2 gives 3, then 2,
		// so the order becomes 0, 2, 1, 3.
		_cardsUIs.RemoveAt(indexOfRemoved);
		if (indexOfInserted > indexOfRemoved)
		{
			indexOfInserted--;
		}

		_cardsUIs.Insert(indexOfInserted, cardsUI);
		UpdatePositionsOfCardsUIs();
	}

	private CardsUI GetCardsUIWithCardUI(CardUI cardUI)
	{
		return _cardsUIs.First(x => x.ContainsCardUI(cardUI));
	}

	private CardsUI GetCardsUIAtPosition(Vector3 position)
	{
		if (_cardsUIs.Count == 0)
		{
			return CreateCardsUI(gameObject, _cardsUIs, _cardsUIs.Count);
		}

		Vector3 location;
		float halfWidthOfCardUI;
		// The drop point is turned into the hand's local space, so it can be compared with the
		// groups' local x set by the layout.
		location = transform.worldToLocalMatrix.MultiplyPoint3x4(position);
		halfWidthOfCardUI = _widthOfCardUI / 2.0f;
		foreach (var cardsUi in _cardsUIs)
		{
			var positionOfCardsUI = cardsUi.transform.localPosition;
			if (Mathf.Abs(positionOfCardsUI.x - location.x) <= halfWidthOfCardUI)
			{
				return cardsUi;
			}
		}

		// Only drops beyond either end of the row make a new group, and only below the cap. A drop
		// in a gap between groups gets null.
		if (_cardsUIs.Count >= MaxCountOfCardsUIs)
		{
			return null;
		}

		if (position.x < _cardsUIs[0].transform.position.x)
		{
			return CreateCardsUI(gameObject, _cardsUIs, 0);
		}

		if (position.x > _cardsUIs.Last().transform.position.x)
		{
			return CreateCardsUI(gameObject, _cardsUIs, _cardsUIs.Count);
		}

		return null;
	}
}
