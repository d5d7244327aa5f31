/// <summary>
/// A mine: a dungeon that yields a resource every turn once cleared.
/// </summary>
public class WorldMineType : WorldDungeonType
{
    public MineResource MineType;
    public string MineDescription;
}
