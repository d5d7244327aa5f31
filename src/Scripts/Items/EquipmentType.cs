/// <summary>
/// Kind of equipment; Head is 0 (the head row of PlayerInventoryHud leaves it at 0).
/// </summary>
public enum EquipmentType
{
    Head = 0,
    Weapon,
    Torso,
    Hands,
    Feet,
    Accessory,
}
