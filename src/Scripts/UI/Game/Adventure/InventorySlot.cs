using System;

/// <summary>
/// Contains data for an in-transit object: its equipment type, slot and icon.
/// </summary>
public class InventorySlot
{
    public EquipmentType Type;          // Type of equipment
    public EquipmentSlots Slot;         // Slot number.
    /// <summary>
    /// Atlas key prefix. For armour slots the HUD appends "_light" or "_heavy" before looking it
    /// up.
    /// </summary>
    public string Icon;                 // Icon of equipment.
}
