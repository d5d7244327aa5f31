/*
 * Holds one item per equipment slot, with null for an empty slot. As a struct it is copied on
 * assignment, so a copy can be changed without touching the creature's own set. GetItem and
 * SetItem map each slot to its field.
 */
using System;

/// <summary>
/// The items worn in each slot. A struct: a copy (the equip preview) leaves the creature alone.
/// </summary>
[Serializable]
public struct EquipmentSet
{
    public EquippableItem Head;
    public EquippableItem MainHand;
    public EquippableItem OffHand;
    public EquippableItem Torso;
    public EquippableItem Hands;
    public EquippableItem Feet;
    public EquippableItem Accessory;

    public EquippableItem GetItem(EquipmentSlots slot)
    {
        switch (slot)
        {
            case EquipmentSlots.Head: return Head;
            case EquipmentSlots.MainHand: return MainHand;
            case EquipmentSlots.OffHand: return OffHand;
            case EquipmentSlots.Torso: return Torso;
            case EquipmentSlots.Hands: return Hands;
            case EquipmentSlots.Feet: return Feet;
            // Any value not listed above falls through to Accessory.
            default: return Accessory;
        }
    }

    public void SetItem(EquipmentSlots slot, EquippableItem item)
    {
        switch (slot)
        {
            case EquipmentSlots.Head: Head = item; break;
            case EquipmentSlots.MainHand: MainHand = item; break;
            case EquipmentSlots.OffHand: OffHand = item; break;
            case EquipmentSlots.Torso: Torso = item; break;
            case EquipmentSlots.Hands: Hands = item; break;
            case EquipmentSlots.Feet: Feet = item; break;
            default: Accessory = item; break;
        }
    }
}
