using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The queue of pushed table data. One item is handled at a time, in pushCount order: the next is
/// taken only after its handler clears CurrentNetworkData.
/// </summary>
public class TableNetworkDataController
{
    List<GameTableNetworkData> _waiting = new List<GameTableNetworkData>();

    public TableNetworkDataController()
    {
        Reset();
    }

    public GameTableNetworkData CurrentNetworkData { get; set; }

    /// <summary>
    /// The pushCount of the data taken last; -1 until the first is taken.
    /// </summary>
    public int CurrentRound { get; private set; }

    /// <summary>
    /// The pushCount of the next waiting data; -1 when none waits.
    /// </summary>
    public int CurrentRoundNext { get; private set; }

    public void AddNetworkData(GameTableNetworkData data)
    {
        _waiting.Add(data);
        _waiting = _waiting.OrderBy(x => x.PushCount).ToList();
        CurrentRoundNext = _waiting.First().PushCount;
    }

    /// <summary>
    /// Called every frame by the table view.
    /// </summary>
    public void ToLoadNetworkData()
    {
        if (CurrentNetworkData != null || _waiting.Count == 0)
        {
            return;
        }
        CurrentNetworkData = _waiting[0];
        _waiting.RemoveAt(0);
        CurrentRound = CurrentNetworkData.PushCount;
        CurrentRoundNext = _waiting.Count > 0 ? _waiting[0].PushCount : -1;
    }

    public void Reset()
    {
        _waiting.Clear();
        CurrentNetworkData = null;
        CurrentRound = -1;
        CurrentRoundNext = -1;
    }
}
