/// <summary>
/// The kinds of place a WorldInterestPoint can mark on the world map.
/// </summary>
public enum WorldInterestPointType
{
    Town,
    Outpost,
    Tower,
    Pillar,
    Forge,
    Mine,
    Interest,
    Treasure
}
