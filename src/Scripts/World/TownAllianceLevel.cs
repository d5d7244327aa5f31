/// <summary>
/// How an outpost stands with the player (CapturableTown.GetAllianceLevel).
/// </summary>
public enum TownAllianceLevel
{
    Hostile,
    Unfriendly,
    Neutral,
    Friendly,
    Allied
}
