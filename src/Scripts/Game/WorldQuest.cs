/// <summary>
/// A quest to clear the dungeon at End: done when it is cleared or gone.
/// </summary>
public class WorldQuest : Quest
{
    public override bool Progress(WorldParty party)
    {
        WorldObject wo = Game.World.FindObject(End);
        DungeonWorldObject dungeon = wo as DungeonWorldObject;
        return null == wo || !wo.Alive || (null != dungeon && dungeon.Cleared);
    }
}
