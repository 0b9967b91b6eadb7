using System;

/// <summary>
/// A room history entry identified by Id, with Title used for display.
/// </summary>
public class RoomHistoryData
{
    public RoomHistoryData()
    {
    }

    /// <summary>
    /// Title
    /// </summary>
    public String Title { get; set; }

    /// <summary>
    /// Id
    /// </summary>
    public String Id { get; set; }
}
