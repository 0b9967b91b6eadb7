/// <summary>
/// The downloadable content of the game; nothing is downloaded yet.
/// </summary>
public class GameDlcController
{
}
