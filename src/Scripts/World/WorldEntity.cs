/// <summary>
/// Anything that stands on a tile of the world map: parties and objects.
/// </summary>
public abstract class WorldEntity
{
    public Point Position;
}
