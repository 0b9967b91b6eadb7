/*
 * Lays out a row of CardUI children edge to edge along _orientation, with a fixed overlap between
 * neighbours. Each card gets a depth layer from its position in the row plus Depth, so the
 * overlaps draw in a consistent order. Adding, removing, moving or reordering cards reruns that
 * layout. Covered is pushed to every card, and when PointDisplay is on, the label shows the point
 * that GameManager.Rule computes for the current cards.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Direction in which the row grows from the local origin; the first card's near edge sits at the
/// origin.
/// </summary>
public enum CardsUIOrientation
{
    Left,
    Right,
    Up,
    Down
}


public class CardsUI : MonoBehaviour
{
    public const int DepthCount = 40;

    public CardsUIOrientation _orientation;
    /// <summary>
    /// When true, the first card gets the highest layer (count minus index); otherwise the last
    /// card does.
    /// </summary>
    public bool _doseFormerCoverLatter = false;  // 默认出现在前面的牌覆盖掉后出现的牌，否则则正好相反
    /// <summary>
    /// Subtracted from each step between cards: 0 puts the cards edge to edge, and a positive value
    /// overlaps neighbours by that many units.
    /// </summary>
    public float _coverDistance;                 // cardsUI之间的覆盖距离（新的cardUI把旧的cardUI覆盖）( 35 / 41 )
    public GameObject _pointUI;
    public UILabel _point;

    // 用到Declaration的类型只有：吃、碰、听，所以Declaration的初始化为这三种类型服务
    public Declaration Declaration { get; set; }     // 这只在吃牌时有用，用来存储吃(或听牌)的自然牌是哪一张

    /// <summary>
    /// Display order of the row; the layout, the depth layers, GetCards, GetSize and
    /// GetCenterPosition all follow this order.
    /// </summary>
    private List<CardUI> _cardUIs = new List<CardUI>();

    private int _depth;                 // 同一Scene层上多个GUI根进行相对depth计算后，加到当前CardsUI上
    private bool _covered;              // cardsUI被盖住的场景：吃牌、碰牌、明暗杠第4张将要出现时


    private bool _pointDisplay;         // 显示胡牌点数及番的UI


    #region Unity FAQ PART

    public static CardsUI Create(GameObject parent)
    {
        var cardsUIGO = NGUITools.AddChild(parent, Resources.Load<GameObject>("Prefabs/CardsUI"));
        var cardsUI = cardsUIGO.GetComponent<CardsUI>();
        return cardsUI;
    }
    #endregion

    public int Depth                      // 实为layer of depth
    {
        get { return _depth; }

        set
        {
            if (_depth == value) return;

            _depth = value;
            // Every card's layer is offset by this value, so changing it relayers the whole row.
            UpdateCardUIsPositions();
        }
    }

    public bool Covered                     // cardsui被盖住，此时所有的cardui被Cover设置为true
    {
        get { return _covered; }

        set
        {
            if (_covered == value) return;

            _covered = value;
            UpdateCovered();
        }
    }

    public bool PointDisplay
    {
        get { return _pointDisplay; }
        set
        {
            if (_pointDisplay == value) return;

            _pointDisplay = value;
            UpdatePointDisplay();
        }
    }

    public CardUI Add(Card card, CardUISizeType sizeType, bool canBeOperated = false)
    {
        // The new CardUI is already a child here, so Add(cardUI) below only registers it and lays
        // it out.
        var cardUI = CardUI.Create(gameObject, card);
        cardUI.SizeType = sizeType;
        cardUI.CanBeOperated = canBeOperated;

        return Add(cardUI);
    }

    public CardUI Add(CardUI cardUI)
    {
        // A CardUI already in the row is returned unchanged, without a relayout.
        if (ContainsCardUI(cardUI)) return cardUI;

        // Reparenting lets a CardUI taken from another row move here, as MoveCardUIToOther does.
        cardUI.transform.parent = transform;
        _cardUIs.Add(cardUI);
        UpdateCardUIsPositions();

        // New cards take on the row's Covered state.
        UpdateCovered();
        UpdatePointDisplay();

        return cardUI;
    }

    public bool Remove(Card card)
    {
        // Matches by reference or by equal Code, so a different Card object with the same code
        // still removes the card; only the first match is removed.
        var cardUI = _cardUIs.FirstOrDefault(x => x.Card == card || x.Card.Code == card.Code);
        if (cardUI == null) return false;

        _cardUIs.Remove(cardUI);
        Destroy(cardUI.gameObject);
        UpdateCardUIsPositions();
        UpdatePointDisplay();

        return true;
    }

    public void Clear()
    {
        // Unlike Remove, this does not refresh the point label.
        foreach (var cardUI in _cardUIs) {
            Destroy(cardUI.gameObject);
        }
        _cardUIs.Clear();
    }

    public List<Card> GetCards()
    {
        return _cardUIs.Select(x => x.Card).ToList();
    }

    public bool MoveCardUIToOther(CardUI cardUI, CardsUI other)
    {
        if (other == this) return false;

        // Removal fails for a CardUI that is not in this row, and both rows are then left
        // unchanged.
        var retVal = _cardUIs.Remove(cardUI);
        if (!retVal) return false;

        // other.Add reparents the card and lays out the other row; this row is then closed up.
        other.Add(cardUI);

        UpdateCardUIsPositions();
        UpdatePointDisplay();
        return true;
    }

    public bool IsThreeOrFourOfAKind()
    {
        return CardHelper.IsThreeOrFourOfAKind(GetCards());
    }

    public int GetPoint(bool isHand)
    {
        if (_cardUIs.Count == 0) return 0;

        var cards = GetCards();
        // For a hand no key card is passed; otherwise the first card in row order serves as the
        // key card.
        var keyCard = isHand ? null : cards[0]; // 胡手牌，或胡吃碰牌（则吃的第一张自然牌为keycard）
        var playCards = GameManager.Rule.ParseCards(cards, keyCard);
        // A null parse result counts as 0 points.
        return playCards == null ? 0 : playCards.Value;
    }

    public void Order()
    {
        var cards = GetCards();
        var cardsOrdered = GameManager.Rule.OrderCards(cards);

        var cardUIsOrdered = new List<CardUI>();
        foreach (var x in cardsOrdered) {
            // Each ordered card is mapped back, by reference, to the first CardUI holding it.
            cardUIsOrdered.Add(_cardUIs.First(y => y.Card == x));
        }
        _cardUIs = cardUIsOrdered;

        UpdateCardUIsPositions();
    }

    public int Count()
    {
        return _cardUIs.Count;
    }

    private void UpdateCardUIsPositions()
    {
        var startPosition = Vector2.zero;

        // Example with Right orientation, Normal cards 89 wide and _coverDistance 35: card 0 is
        // centered at x 44.5 and the next start is 54, so card 1 sits at 98.5. With three cards
        // and Depth 4, the layers are 4, 5 and 6, or 7, 6 and 5 when _doseFormerCoverLatter is
        // set.
        for (var i = 0; i < _cardUIs.Count; i++) {
            var cardUI = _cardUIs[i];
            var size = cardUI.GetSize();
            cardUI.transform.localPosition = GetLocalPositionOfCardUI(_orientation, startPosition, size);
            cardUI.SetDepth((_doseFormerCoverLatter ? (_cardUIs.Count - i) : i) + Depth);
            // Each card's own size sets the step, so cards of mixed sizes still line up with the
            // same overlap.
            startPosition = GetStartPositionOfNext(_orientation, startPosition, size, _coverDistance);
        }
    }

    /// <summary>
    /// Offsets the center by half the card size, so the card's near edge lies on startPosition.
    /// </summary>
    private static Vector3 GetLocalPositionOfCardUI(CardsUIOrientation orientation, Vector2 startPosition, Vector2 size)
    {
        switch (orientation)
        {
            case CardsUIOrientation.Left:
                return new Vector3(startPosition.x - size.x / 2, startPosition.y);

            case CardsUIOrientation.Right:
                return new Vector3(startPosition.x + size.x / 2, startPosition.y);

            case CardsUIOrientation.Up:
                return new Vector3(startPosition.x, startPosition.y + size.y / 2);

            case CardsUIOrientation.Down:
                return new Vector3(startPosition.x, startPosition.y - size.y / 2);

            default:
                return Vector3.zero;
        }
    }

    private static Vector2 GetStartPositionOfNext(CardsUIOrientation orientation, Vector2 startPosition, Vector2 size, float coverDistance)
    {
        switch (orientation)
        {
            case CardsUIOrientation.Left:
                return new Vector2(startPosition.x - size.x + coverDistance, startPosition.y);

            case CardsUIOrientation.Right:
                return new Vector2(startPosition.x + size.x - coverDistance, startPosition.y);

            case CardsUIOrientation.Up:
                return new Vector2(startPosition.x, startPosition.y + size.y - coverDistance);

            case CardsUIOrientation.Down:
                return new Vector2(startPosition.x, startPosition.y - size.y + coverDistance);

            default:
                return Vector2.zero;
        }
    }

    public Vector2 GetSize()
    {
        // The result runs from the origin to the far edge of the last card and uses the first
        // card's size for both; for the two Right cards above, it gives 98.5 + 44.5 = 143, which
        // is 2 × 89 − 35.
        if (_cardUIs.Count == 0) return Vector2.zero;

        var cardSize = _cardUIs[0].GetSize();
        var localpos = _cardUIs.Last().transform.localPosition;

        switch (_orientation)
        {
            case CardsUIOrientation.Left:
                return new Vector2(-1 * (localpos.x - cardSize.x / 2), cardSize.y);

            case CardsUIOrientation.Right:
                return new Vector2(localpos.x + cardSize.x / 2, cardSize.y);

            case CardsUIOrientation.Up:
                return new Vector2(cardSize.x, localpos.y + cardSize.y / 2);

            case CardsUIOrientation.Down:
                return new Vector2(cardSize.x, -1 * (localpos.y - cardSize.y / 2));

            default:
                return Vector2.zero;
        }

    }

    public bool IsEmpty()
    {
        return _cardUIs.Count == 0;
    }

    public bool ContainsCardUI(CardUI cardUI)
    {
        return _cardUIs.Contains(cardUI);
    }

    public bool ContainsCard(Card card)
    {
        return _cardUIs.Any(x => x.Card == card || x.Card.Code == card.Code);
    }
    public Vector3 GetCenterPosition()
    {
        // Returns a world position: the middle card, or the midpoint of the two middle cards for
        // an even count; an empty row returns its own position.
        if (_cardUIs.Count == 0) return transform.position;

        var half = _cardUIs.Count / 2;
        if (_cardUIs.Count % 2 == 0) {
            return (_cardUIs[half - 1].transform.position + _cardUIs[half].transform.position) / 2;
        }

        return _cardUIs[half].transform.position;
    }

    public void SetCenterPosition(Vector3 position)
    {
        // Keeps the offset between the row's transform and its card center, so the center lands
        // exactly on position.
        var deltaPosition = transform.position - GetCenterPosition();
        transform.position = position + deltaPosition;
    }

    private void UpdateCovered()
    {
        foreach (var x in _cardUIs) {
            x.Covered = Covered;
        }
    }

    private void UpdatePointDisplay()
    {
        _pointUI.SetActive(PointDisplay);
        if (!PointDisplay) return;

        // The label always uses the hand reading, with no key card.
        _point.text = string.Format("{0}胡", GetPoint(isHand: true));
    }

    /// <summary>
    /// A hand card at the normal size; only a normal one can be operated on its own.
    /// </summary>
    public CardUI Add(Card card, bool isNormal = true)
    {
        // isNormal is passed as canBeOperated; the size is Normal whatever its value.
        return Add(card, CardUISizeType.Normal, isNormal);
    }
}
