/*
 * Renders one card as a group of NGUI widgets with three alternative views, and UpdateSizeType
 * keeps only the view matching SizeType active. Each state setter returns early when the value is
 * unchanged. Otherwise it pushes the change into the children of all three views, so a hidden view
 * is already correct when it is switched on. Awake records every child widget's depth once.
 * SetDepth later adds a per-layer base to those stored values and moves box collider centers along
 * z, so it depends on the set of child widgets staying unchanged after Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

/// <summary>
/// Each value has its own child view (_normalView, _bigView, _smallView), and both GetSize and
/// UpdateSizeType switch on it; any other value gives a zero size and no active view.
/// </summary>
public enum CardUISizeType
{
    Normal = 0,             // 89 x 95
    Big,                    // 124 x 130（just for 玩法选择，不会在游戏中用到，故仅在StartGUI用Sprite中的Size值）
    Small                   // 40 x 41
}

public class CardUI : MonoBehaviour
{
    /// <summary>
    /// GetSize returns these fixed values for Normal and Small instead of measuring a sprite; only
    /// Big reads its size from the sprite.
    /// </summary>
    public const float WidthOfNormal = 89;
    public const float HeightOfNormal = 95;

    public const float WidthOfSmall = 40;
    public const float HeightOfSmall = 41;

    /// <summary>
    /// Width of the depth band one layer occupies: SetDepth puts layer n at base 4n and adds each
    /// widget's original depth, so layer 3 with an original depth of 2 gives 14. Neighbouring bands
    /// stay apart only while every original depth lies between 0 and 3.
    /// </summary>
    public const int DepthCount = 4;

    #region 防止跑胡子的局的合法牌，因遮挡而出现mask的牌被操作的bug
    /// <summary>
    /// SetDepthOfColliders sets the collider z to this value minus the layer, so layer 0 gives 10
    /// and layer 4 gives 6.
    /// </summary>
    private const int ColliderZOffsetForMask = 10;
    #endregion

    /// <summary>
    /// Set in the prefab. UpdateIndications needs Indication in the normal and small views and
    /// IndicationUp and IndicationDown in the big view; Cover and the highlight children are
    /// optional, because SetActiveOfChildByName skips views without them.
    /// </summary>
    public GameObject _normalView;
    public GameObject _bigView;
    public GameObject _smallView;

    private Card _card;
    private CardUISizeType _sizeType;
    private bool _isMartianCharacter;
    private bool _covered;
    private bool _mask;
    private bool _isHighlightingOfWin;  // 胡牌的高亮牌型（一般指3、4张）
    private bool _isHighlighting;       // 转牌的高亮牌形（如胡牌后的5+张牌中转成连牌的那两张牌,一般指一对牌）

    #region 因为CardUI的父对象可能设置了depth, 牵扯到自身的UIWidget的depth也要设置（需要保存original的值）
    private const string CoverName = "Cover";
    private const string HighlightingName = "Highlighting";
    private const string HighlightingOfWinName = "HighlightingOfWin";
    /// <summary>
    /// Filled once in Awake in GetComponentsInChildren order, inactive widgets included; SetDepth
    /// pairs these entries with widgets by index, so both the order and the count must match.
    /// </summary>
    private List<int> _originalDepths = new List<int>();    // depth的类型为int
    #endregion

    public CardUI() { }

    public Card Card
    {
        get { return _card; }

        set
        {
            // Assigning the same card again skips the sprite refresh.
            if (_card == value) return;

            _card = value;
            UpdateIndications();
        }
    }

    // SizeType类型必须为Normal，Big，Small，因为只有这三种类型的预制设计和资源
    public CardUISizeType SizeType
    {
        get { return _sizeType; }

        set
        {
            // The field starts at Normal (0), so assigning Normal to a fresh instance returns here
            // without calling UpdateSizeType and leaves the views as the prefab set them.
            if (_sizeType == value) return;

            _sizeType = value;
            UpdateSizeType();
        }
    }

    public bool IsMartianCharacter
    {
        get { return _isMartianCharacter; }

        set
        {
            if (_isMartianCharacter == value) return;

            _isMartianCharacter = value;
            UpdateIndications();
        }
    }

    public bool Covered       // 牌被盖住，显示Cover
    {
        get	{ return _covered; }

        set
        {
            if (_covered == value) return;

            _covered = value;
            // Covered and Mask share the single Cover child: it shows while either flag is true
            // and hides only when both are false.
            UpdateCoverOrMask();
        }
    }

    public bool Mask                    // 翻开的牌，再被对方盖住，即被遮盖牌，灰度，可能可以再被触发
    {
        get { return _mask; }

        set
        {
            if (_mask == value) return;

            _mask = value;
            UpdateCoverOrMask();
        }
    }

    public bool IsHighlightingOfWin
    {
        get { return _isHighlightingOfWin; }

        set
        {
            if (_isHighlightingOfWin == value) return;

            _isHighlightingOfWin = value;
            // Toggles the named child in every view that has one, so the flag still holds after a
            // later SizeType change.
            SetActiveOfChildByName(HighlightingOfWinName, IsHighlightingOfWin);
        }
    }

    public bool IsHighlighting
    {
        get { return _isHighlighting; }

        set
        {
            if (_isHighlighting == value) return;

            _isHighlighting = value;
            SetActiveOfChildByName(HighlightingName, IsHighlighting);
        }
    }

    public bool CanBeOperated { get; set; }     // 是否可操作，指是否可以被点击

    #region Unity FAQ PART
    public static CardUI Create(GameObject parent, Card card)
    {
        // The prefab is loaded from Resources on every call and instantiated under parent; the
        // Card assignment below runs UpdateIndications, which fills the sprites of all three
        // views.
        var go = NGUITools.AddChild(parent, Resources.Load<GameObject>("Prefabs/CardUI"));
        var cardUI = go.GetComponent<CardUI>();
        cardUI.Card = card;
        return cardUI;
    }

    private void Awake()
    {
        // Goes through the setter, which calls UpdateIndications; if no card is set yet, that call
        // returns at once and only the flag is stored.
        IsMartianCharacter = GameSettingManager.IsMartianCharacter;

        // Must run before any SetDepth call, because SetDepth checks the current widget count
        // against the list built here.
        InitDepths();
    }

    private void InitDepths()
    {
        // The true argument includes inactive widgets, so widgets in the hidden views are recorded
        // too; SetDepth makes the same call so that the indices line up.
        var uiWidgets = gameObject.GetComponentsInChildren<UIWidget>(true);
        foreach (var uiWidget in uiWidgets)
        {
            _originalDepths.Add(uiWidget.depth);
        }
    }
    #endregion

    public Vector2 GetSize()
    {
        switch (SizeType)
        {
            case CardUISizeType.Normal:
                return new Vector2(WidthOfNormal, HeightOfNormal);

            case CardUISizeType.Big:
                // Big is the only size measured from its sprite; the other sizes use the constants
                // above.
                return _bigView.GetComponent<UISprite>().localSize;

            case CardUISizeType.Small:
                return new Vector2(WidthOfSmall, HeightOfSmall);

            default:
                return Vector2.zero;
        }
    }

    private void UpdateIndications()
    {
        // With no card there is nothing to show, and the sprites keep their previous names.
        if (Card == null) return;

        var normalIndication = _normalView.transform.Find("Indication").GetComponent<UISprite>();
        normalIndication.spriteName = GetSpriteNameOfIndication(Card, CardUISizeType.Normal, IsMartianCharacter);

        var bigIndicationUp = _bigView.transform.Find("IndicationUp").GetComponent<UISprite>();
        // The big view's two indications reuse the Normal name, so only the Normal and Small names
        // are computed.
        bigIndicationUp.spriteName = normalIndication.spriteName;

        var bigIndicationDown = _bigView.transform.Find("IndicationDown").GetComponent<UISprite>();
        bigIndicationDown.spriteName = normalIndication.spriteName;

        var smallIndication = _smallView.transform.Find("Indication").GetComponent<UISprite>();
        smallIndication.spriteName = GetSpriteNameOfIndication(Card, CardUISizeType.Small, IsMartianCharacter);
    }

    /// <summary>
    /// Maps a card to its sprite name. Little-type cards take indices 1 to 10 and Big-type take 11
    /// to 20, with One, Two to Ten in that order. For example, Big Three gives index 13, so
    /// "War_13", or "War_13-1" at Small size. The Martian flag drops the "A" from the name. Any
    /// other number or type gives null.
    /// </summary>
    private static string GetSpriteNameOfIndication(Card card, CardUISizeType size, bool isMartianCharacter)
    {
        // SmallCard
        if (card.Number == CardNumber.One && card.Type == CardType.Little)
        { 
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_1-1" : "War_A1-1";
            return isMartianCharacter ? "War_1" : "War_A1";
        }

        if (card.Number == CardNumber.Two && card.Type == CardType.Little)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_2-1" : "War_A2-1";
            return isMartianCharacter ? "War_2" : "War_A2";
        }

        if (card.Number == CardNumber.Three && card.Type == CardType.Little)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_3-1" : "War_A3-1";
            return isMartianCharacter ? "War_3" : "War_A3";
        }

        if (card.Number == CardNumber.Four && card.Type == CardType.Little)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_4-1" : "War_A4-1";
            return isMartianCharacter ? "War_4" : "War_A4";
        }

        if (card.Number == CardNumber.Five && card.Type == CardType.Little)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_5-1" : "War_A5-1";
            return isMartianCharacter ? "War_5" : "War_A5";
        }

        if (card.Number == CardNumber.Six && card.Type == CardType.Little)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_6-1" : "War_A6-1";
            return isMartianCharacter ? "War_6" : "War_A6";
        }

        if (card.Number == CardNumber.Seven && card.Type == CardType.Little)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_7-1" : "War_A7-1";
            return isMartianCharacter ? "War_7" : "War_A7";
        }

        if (card.Number == CardNumber.Eight && card.Type == CardType.Little)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_8-1" : "War_A8-1";
            return isMartianCharacter ? "War_8" : "War_A8";
        }

        if (card.Number == CardNumber.Nine && card.Type == CardType.Little)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_9-1" : "War_A9-1";
            return isMartianCharacter ? "War_9" : "War_A9";
        }

        if (card.Number == CardNumber.Ten && card.Type == CardType.Little)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_10-1" : "War_A10-1";
            return isMartianCharacter ? "War_10" : "War_A10";
        }

        // BigCard
        if (card.Number == CardNumber.One && card.Type == CardType.Big)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_11-1" : "War_A11-1";
            return isMartianCharacter ? "War_11" : "War_A11";
        }

        if (card.Number == CardNumber.Two && card.Type == CardType.Big)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_12-1" : "War_A12-1";
            return isMartianCharacter ? "War_12" : "War_A12";
        }

        if (card.Number == CardNumber.Three && card.Type == CardType.Big)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_13-1" : "War_A13-1";
            return isMartianCharacter ? "War_13" : "War_A13";
        }

        if (card.Number == CardNumber.Four && card.Type == CardType.Big)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_14-1" : "War_A14-1";
            return isMartianCharacter ? "War_14" : "War_A14";
        }

        if (card.Number == CardNumber.Five && card.Type == CardType.Big)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_15-1" : "War_A15-1";
            return isMartianCharacter ? "War_15" : "War_A15";
        }

        if (card.Number == CardNumber.Six && card.Type == CardType.Big)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_16-1" : "War_A16-1";
            return isMartianCharacter ? "War_16" : "War_A16";
        }

        if (card.Number == CardNumber.Seven && card.Type == CardType.Big)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_17-1" : "War_A17-1";
            return isMartianCharacter ? "War_17" : "War_A17";
        }

        if (card.Number == CardNumber.Eight && card.Type == CardType.Big)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_18-1" : "War_A18-1";
            return isMartianCharacter ? "War_18" : "War_A18";
        }

        if (card.Number == CardNumber.Nine && card.Type == CardType.Big)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_19-1" : "War_A19-1";
            return isMartianCharacter ? "War_19" : "War_A19";
        }

        if (card.Number == CardNumber.Ten && card.Type == CardType.Big)
        {
            if (size == CardUISizeType.Small) return isMartianCharacter ? "War_20-1" : "War_A20-1";
            return isMartianCharacter ? "War_20" : "War_A20";
        }

        // Reached for any Number and Type pair not listed above; UpdateIndications then assigns
        // null as the sprite name.
        return null;
    }

    private void UpdateSizeType()
    {
        // Each view's state is set on every call, so exactly one view ends up active for each
        // defined value.
        _normalView.SetActive(SizeType == CardUISizeType.Normal);
        _bigView.SetActive(SizeType == CardUISizeType.Big);
        _smallView.SetActive(SizeType == CardUISizeType.Small);
    }

    /// <summary>
    /// Transform.Find with a plain name searches direct children only, so the named object must sit
    /// directly under each view; a view without it is skipped.
    /// </summary>
    private void SetActiveOfChildByName(string name, bool active)
    {
        var normalRetVal = _normalView.transform.Find(name);
        if (normalRetVal != null)
        {
            normalRetVal.gameObject.SetActive(active);
        }

        var bigRetVal = _bigView.transform.Find(name);
        if (bigRetVal != null)
        {
            bigRetVal.gameObject.SetActive(active);
        }

        var smallRetVal = _smallView.transform.Find(name);
        if (smallRetVal != null)
        {
            smallRetVal.gameObject.SetActive(active);
        }
    }
    private void UpdateCoverOrMask()
    {
        SetActiveOfChildByName(CoverName, Covered || Mask);
    }

    public void SetDepth(int depth)
    {
        // depth is a layer index from the owning row, and multiplying it by DepthCount gives the
        // band base; for example, layer 5 starts at 20.
        var newDepth = DepthCount * depth;
        var uiWidgets = gameObject.GetComponentsInChildren<UIWidget>(true);
        
        // The widget list is rebuilt on every call and paired with _originalDepths by index, so
        // adding or removing a child widget would shift every pairing; this count check detects
        // that.
        if (uiWidgets.Length != _originalDepths.Count) {
            throw new System.Exception("CardUI不能在运行中加入或删除子UIWidget，不然在设置depth的时候会有问题。");
        }

        for (var i = 0; i < uiWidgets.Length; i++) {
            var uiWidget = uiWidgets[i];
            uiWidget.depth = newDepth + _originalDepths[i];
        }
        // Colliders use the raw layer, not the multiplied depth.
        SetDepthOfColliders(depth);
    }

    private void SetDepthOfColliders(int depth)
    {
        // Without the true argument, only colliders on active objects are found, so colliders in
        // hidden views keep their previous z.
        var boxColliders = gameObject.GetComponentsInChildren<BoxCollider>();
        foreach (var boxCollider in boxColliders) {
            // Only z changes, while x and y stay as they are; layer 2 gives z 8, so a higher layer
            // puts the collider at a lower z.
            boxCollider.center = new Vector3(boxCollider.center.x, boxCollider.center.y, (-1 * depth) + ColliderZOffsetForMask);
        }
    }
}
