using System;

/// <summary>
/// One answer to a world event: its price, its reward and the reply shown (none: applied at once).
/// </summary>
[Serializable]
public class WorldEventChoice
{
    public string Text = string.Empty;
    public string Response = string.Empty;
    public TownResources Cost;
    public TownResources Reward;
    public int ItemQuality;
    public int Fame;
    public int Karma;
    public WorldEventAction[] Actions = new WorldEventAction[0];
}
