/*
 * Plain mutable record of one player's final tally: identifier, best score, wins, losses, total
 * score and prize.
 */
#region GameRoot FinalResult

public class FinalResultData
{
    public int UID { get; set; }

    public int MaxScore { get; set; }

    public int WinCount { get; set; }

    public int LoseCount { get; set; }

    public int TotalScore { get; set; }

    public int Prize { get; set; }
}

#endregion
