/// <summary>
/// Equipment slots of a creature; the names build icon keys (icon_torso_heavy).
/// </summary>
public enum EquipmentSlots
{
    Head = 0,
    MainHand,
    OffHand,
    Torso,
    Hands,
    Feet,
    Accessory,
}
