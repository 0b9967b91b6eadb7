/// <summary>
/// Extension methods that set the "__skipMsgData" or "__skipActions" flag to true on a JsonObject.
/// </summary>
public static class GameNetworkUtility
{
    public static void MarkSkipMessageBox(this JsonObject data)
    {
        data.Add("__skipMsgData", true);
    }

    public static void MarkSkipActions(this JsonObject data)
    {
        data.Add("__skipActions", true);
    }
}
