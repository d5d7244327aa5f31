/// <summary>
/// Outcome of an adventure: completed, or the party destroyed, with a separate value for a
/// destruction labelled Boss.
/// </summary>
public enum AdventureResult
{
    Completed,
    PartyDestroyed,
    PartyDestroyedBoss
}
