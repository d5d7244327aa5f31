/// <summary>
/// The three missions a dungeon can have; MissionManager checks each differently.
/// </summary>
public enum MissionType
{
    Clear,
    ClearMini,
    KillCreature
}
