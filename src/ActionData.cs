/// <summary>
/// A server action: its type and its arguments.
/// </summary>
public class ActionData
{
    public ActionData()
    {
    }

    /// <summary>
    /// The handler's key, lower-cased by GameActionManager.Invoke.
    /// </summary>
    public string Type { get; set; }

    internal GameDictData Dict { get; set; }
}
