/// <summary>
/// What a shop sells.
/// </summary>
public enum StoreItemType
{
    Armor,
    Weapon,
    Accessories,
    Any
}
