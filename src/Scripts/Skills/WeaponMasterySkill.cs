/// <summary>
/// Mastery of one weapon class: its stat changes apply while such a weapon is wielded.
/// </summary>
public class WeaponMasterySkill : PassiveSkill
{
    public WeaponClass Weapon;
}
