/// <summary>
/// The six creature attributes, in the order the UI lists them (STR END AGI SPD INT WIL).
/// </summary>
public enum Attribute
{
    Strength,
    Endurance,
    Agility,
    Speed,
    Intelligence,
    Will,
    _End
}
