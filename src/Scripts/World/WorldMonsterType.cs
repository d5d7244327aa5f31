/// <summary>
/// A wandering monster: the dungeon fought when a party meets it, and how it moves.
/// </summary>
public class WorldMonsterType : WorldObjectType
{
    public DungeonStyle DungeonStyle;
    public bool WaterTravel;
    public bool AttackTowns;
}
