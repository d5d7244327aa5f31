/// <summary>
/// Facing on the dungeon grid; +1 turns left.
/// </summary>
public enum GridDirection
{
    North,
    West,
    South,
    East
}
