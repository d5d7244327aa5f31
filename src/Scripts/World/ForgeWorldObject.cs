using System.Linq;

/// <summary>
/// The Forge of the main quest: a dungeon that stays closed (cleared) until every pillar is cleared.
/// </summary>
public class ForgeWorldObject : DungeonWorldObject
{
    public ForgeWorldObject()
    {
    }

    public ForgeWorldObject(WorldObjectType type, Point pos)
        : base(type, pos)
    {
    }

    public override void PostDungeonCompleted(DungeonWorldObject dungeon)
    {
        if (dungeon.Type.name.StartsWith("Pillar") && Game.World.Objects.OfType<DungeonWorldObject>().Where(d => d.Type.name.StartsWith("Pillar")).All(d => d.Cleared))
        {
            Cleared = false;
            Icon = 0;
        }
    }
}
