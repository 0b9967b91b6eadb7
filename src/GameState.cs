/// <summary>
/// Game states as ints: Launching is given to the platform before sign-in (a state above 0 means
/// signed in), ONPLAY is the table's PlayingState while a turn is played.
/// </summary>
public static class GameState
{
    public const int Launching = 0;
    public const int ONPLAY = 20;
}
