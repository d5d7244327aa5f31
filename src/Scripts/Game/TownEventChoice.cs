using System;

/// <summary>
/// Which of the event's towns wins (-1: none) and how the alliances of winner and losers change.
/// </summary>
[Serializable]
public class TownEventChoice
{
    public int Town = -1;
    public int WinnerAlliance;
    public int LoserAlliance;
}
