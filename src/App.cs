/// <summary>
/// App-wide start-up, run from the login scene's Start before the first connect.
/// </summary>
public static class App
{
    /// <summary>
    /// Makes the main-thread queue that the network callbacks are handed to.
    /// </summary>
    public static void Init()
    {
        var loom = Loom.Current;
    }
}
