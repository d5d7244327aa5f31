/// <summary>
/// What a mine yields.
/// </summary>
public enum MineResource
{
    Gold,
    Crystal
}
