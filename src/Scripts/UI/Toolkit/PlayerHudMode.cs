/// <summary>
/// Eight HUD modes; Default is value 0, so an unset field gets it.
/// </summary>
public enum PlayerHudMode
{
    Default,
    Hide,
    Target,
    Inventory,
    SelectPlayer,
    Skill,
    Item,
    Disable
}
