/// <summary>
/// A dungeon site: the dungeon it builds and the monsters that leave it.
/// </summary>
public class WorldDungeonType : WorldObjectType
{
    public DungeonStyle DungeonStyle;
    public WorldMonsterType MonsterType;
    public float SpawnChance;
    public int MaxSpawnCount = 1;
}
