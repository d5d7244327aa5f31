/// <summary>
/// A crystal tower of the main quest's last stage.
/// </summary>
public class CrystalTowerWorldObject : DungeonWorldObject
{
    public CrystalTowerWorldObject()
    {
    }

    public CrystalTowerWorldObject(WorldObjectType type, Point pos)
        : base(type, pos)
    {
    }
}
