/// <summary>
/// The kinds of meld that the rules know.
/// </summary>
public enum PlayCardsType
{
    Straight,
    TwoSevenTen,
    ThreeOfANumber,
    ThreeOfAKind,
    FourOfAKind,
}
