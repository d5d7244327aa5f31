/// <summary>
/// What a world monster is doing.
/// </summary>
public enum WorldMonsterMode
{
    Wander,
    Attack
}
