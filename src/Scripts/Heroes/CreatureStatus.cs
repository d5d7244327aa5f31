/// <summary>
/// Creature life state; Damage sets Dead when HP reaches 0 and Alive whenever HP is above 0.
/// </summary>
public enum CreatureStatus
{
    Alive,
    Dead
}
