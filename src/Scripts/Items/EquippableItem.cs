/// <summary>
/// Wearable gear: its stats, attributes and resistances add to the wearer's.
/// </summary>
public class EquippableItem : Item
{
    /// <summary>
    /// Indexed by EquipmentType: Weapon (1) maps to MainHand, and no type maps to OffHand.
    /// </summary>
    static readonly EquipmentSlots[] s_slots = { EquipmentSlots.Head, EquipmentSlots.MainHand,
        EquipmentSlots.Torso, EquipmentSlots.Hands, EquipmentSlots.Feet, EquipmentSlots.Accessory };

    public EquipmentType Location;
    /// <summary>
    /// When null, CanEquip skips the class check and GetIconType uses only the slot name.
    /// </summary>
    public ArmorClass ArmorClass;       // null: anyone may wear it
    /// <summary>
    /// Added to the wearer's stats; ItemGenerator raises Attack or Defense here by the magic bonus.
    /// </summary>
    public CreatureState State;
    public CreatureAttributes Attributes = new CreatureAttributes();
    public CreatureResistances Resistances = new CreatureResistances();

    public EquipmentSlots GetSlot()
    {
        return s_slots[(int)Location];
    }

    public virtual bool CanEquip(Character who, EquipmentSlots slot)
    {
        // The slot must be the item's own slot, and armor with an armor class needs that class in
        // the wearer's AllowedArmor.
        return slot == GetSlot() && (null == ArmorClass || who.Class.AllowedArmor.Contains(ArmorClass));
    }

    public override string GetIconType()
    {
        string icon = "icon_" + GetSlot().ToString().ToLower();
        // For the Torso slot with an armor class asset named "Heavy", this gives icon_torso_heavy.
        return null == ArmorClass ? icon : icon + "_" + ArmorClass.name.ToLower();
    }

    public override string GetToolTip()
    {
        string tip = Name + Line("ATK", State.Attack) + Line("DEF", State.Defense) + Line("EVD", State.Dodge)
            + Line("HP", State.MaxHP) + Line("MP", State.MaxMP);
        for (int i = 0; i < (int)Attribute._End; i++)
        {
            tip += Line(PlayerInventoryHud.GetAttributeNameShort((Attribute)i), Attributes.GetAttribute((Attribute)i));
        }
        for (int i = 0; i < (int)DamageTypes._End; i++)
        {
            tip += Line(PlayerInventoryHud.GetResistanceName((DamageTypes)i), Resistances.GetResistance((DamageTypes)i));
        }
        return tip;
    }

    static string Line(string name, int value)
    {
        // Zero values are left out of the tooltip; "+#;-#" shows 3 as "+3" and -2 as "-2".
        return value == 0 ? string.Empty : "\n" + name + " " + value.ToString("+#;-#");
    }
}
