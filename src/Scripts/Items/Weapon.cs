/// <summary>
/// A weapon of one weapon class, worn in the main hand.
/// </summary>
public class Weapon : EquippableItem
{
    public WeaponClass WeaponClass;

    public override bool CanEquip(Character who, EquipmentSlots slot)
    {
        return slot == GetSlot() && who.Class.AllowedWeapons.Contains(WeaponClass);
    }

    public override string GetIconType()
    {
        return "icon_" + WeaponClass.name.ToLower();
    }
}
