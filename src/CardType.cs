/// <summary>
/// The kind of a card: the units digit 1-4 of a code is Little, 5-8 is Big.
/// </summary>
public enum CardType
{
    Little = 0,
    Big = 1,
}
