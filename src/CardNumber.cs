/// <summary>
/// The number of a card; the face value is the numeric value plus one.
/// </summary>
public enum CardNumber
{
    One = 0,
    Two = 1,
    Three = 2,
    Four = 3,
    Five = 4,
    Six = 5,
    Seven = 6,
    Eight = 7,
    Nine = 8,
    Ten = 9,
}
