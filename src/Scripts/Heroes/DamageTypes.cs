/// <summary>
/// Kinds of damage; each has a resistance.
/// </summary>
public enum DamageTypes
{
    Neutral,
    Air,
    Earth,
    Fire,
    Water,
    Light,
    Dark,
    _End
}
