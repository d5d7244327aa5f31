/// <summary>
/// A tile lost to the void.
/// </summary>
public class VoidWorldObject : WorldObject
{
    public VoidWorldObject()
    {
    }

    public VoidWorldObject(WorldObjectType type, Point pos)
        : base(type, pos)
    {
    }
}
