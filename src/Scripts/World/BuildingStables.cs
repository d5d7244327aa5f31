/// <summary>
/// Stables; from level 2 they keep pegasi, and all parties fly.
/// </summary>
public class BuildingStables : Building
{
    public static bool HasPegasusStables { get; set; }
}
