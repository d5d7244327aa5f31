/// <summary>
/// A place of note on the world map: its kind and map position.
/// </summary>
public class WorldInterestPoint
{
    public WorldInterestPointType Type;
    public Point Location;
}
