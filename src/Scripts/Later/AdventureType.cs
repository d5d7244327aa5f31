/// <summary>
/// Three adventure kinds, Town, World and SoloDungeonWorld, as plain enum values.
/// </summary>
public enum AdventureType
{
    Town,
    World,
    SoloDungeonWorld
}
