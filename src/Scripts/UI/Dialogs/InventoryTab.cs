/// <summary>
/// The tabs of the character sheet (PlayerInventoryHud)
/// </summary>
public enum InventoryTab
{
    Equip,
    Inventory,
    Skills,
    Info
}
