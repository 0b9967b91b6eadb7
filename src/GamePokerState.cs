/// <summary>
/// Whether card play has not started (NotStart) or is under way (PlayPoker).
/// </summary>
public enum GamePokerState
{
    NotStart,
    PlayPoker,
}
