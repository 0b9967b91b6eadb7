/*
 * Draws a card with NGUI widgets: SetView writes one suit sprite name to every sprite in _types
 * and one rank text and colour to every label in _numbers. SetPokerDepth layers the background
 * below those widgets, and SetPokerViewState tints the background for the normal, pressed,
 * disabled and lit states. IsSmallMode picks the P2 sprite set instead of the P1 set.
 */
using UnityEngine;

public class CardView : MonoBehaviour
{

    //类型
    const string DiamondSpriteName = "War_P1-d";
    const string ClubSpriteName = "War_P1-c";
    const string HeartSpriteName = "War_P1-b";
    const string SpadeSpriteName = "War_P1-a";
    //类型小

    const string DiamondSpriteName_s = "War_P2-d";
    const string ClubSpriteName_s = "War_P2-c";
    const string HeartSpriteName_s = "War_P2-b";
    const string SpadeSpriteName_s = "War_P2-a";

    Card _card;

    public bool IsSmallMode;

    public UISprite[] _types;

    public UILabel[] _numbers;

    public UISprite Background;

    public BoxCollider Colider;

    public void SetView(Card card)
    {
        this.SetType(card.Type);
        this.SetNumber(card);
    }

    void SetType(CardType type)
    {
        string spriteName = this.GetTypeSpriteName(type);
        foreach (var item in this._types)
        {
            item.spriteName = spriteName;
        }
    }

    /// <summary>
    /// Only Little and Big are mapped, to the diamond and club sprite names; any other type yields
    /// null.
    /// </summary>
    string GetTypeSpriteName(CardType type)
    {
        switch (type)
        {
            case CardType.Little:
                return this.IsSmallMode ? DiamondSpriteName_s : DiamondSpriteName;
            case CardType.Big:
                return this.IsSmallMode ? ClubSpriteName_s : ClubSpriteName;
            default:
                return null;
        }
    }

    void SetNumber(Card card)
    {
        string number = this.GetNumberText(card.Number);
        Color color = this.GetNumberColor(card.Type);
        foreach (var item in this._numbers)
        {
            item.text = number;
            item.color = color;
        }
    }

    /// <summary>
    /// Ten is shown as "0", so every rank text is one character long; an unmapped value gives null.
    /// </summary>
    string GetNumberText(CardNumber number)
    {
        switch (number)
        {
            case CardNumber.One:
                return "A";
            case CardNumber.Two:
                return "2";
            case CardNumber.Three:
                return "3";
            case CardNumber.Four:
                return "4";
            case CardNumber.Five:
                return "5";
            case CardNumber.Six:
                return "6";
            case CardNumber.Seven:
                return "7";
            case CardNumber.Eight:
                return "8";
            case CardNumber.Nine:
                return "9";
            case CardNumber.Ten:
                return "0";
            default:
                return null;
        }
    }

    /// <summary>
    /// Little cards get black numbers; every other type gets the red (249, 34, 2) colour.
    /// </summary>
    Color GetNumberColor(CardType type)
    {
        return type == CardType.Little ? Color.black : new Color(249/255f,34/255f,2/255f,1);
    }

    /// <summary>
    /// Sprites and labels sit at depth + 1 so they draw over the background, e.g. depth 10 puts the
    /// background at 10 and suit and rank at 11; the collider centre moves to z = -depth so
    /// colliders are offset in the same order as the drawing depth.
    /// </summary>
    internal void SetPokerDepth(int depth)
    {
        this.Background.depth = depth;
        if (this.Colider != null)
            this.Colider.center = new Vector3(0,0,-depth);
        foreach (var item in this._types)
	    {
            item.depth = depth+1;
	    }
        foreach (var item in this._numbers)
        {
            item.depth = depth + 1;
        }
    }

    public PokerState State { get; private set; }

    public enum PokerState
    {
        Normal = 0,

        Press = 1,

        Disable = 2,

        Light = 3,
    }

    public void SetPokerViewState(PokerState state)
    {
        // Returning early on the same state avoids recolouring and resizing again.
        if (this.State == state)
            return;

        this.State = state;

        Vector3 localScale = this.Background.transform.localScale;

        switch (state)
        {
            case PokerState.Press:
                this.Background.color = new Color(0.7f, 0.7f, 0.7f, 1);
                break;
            case PokerState.Disable:
                this.Background.color = new Color(0.5f, 0.5f, 0.5f, 1);
                break;
            case PokerState.Light:
                this.Background.color = new Color(1f, 1f, 0.8f, 1);
                break;
            default:
                this.Background.color = Color.white;
                break;
        }

        // MakePixelPerfect resizes the background to its sprite's native size, so the scale saved
        // beforehand is written back to keep the card's size.
        this.Background.MakePixelPerfect();
        this.Background.transform.localScale = localScale;
    }
}
