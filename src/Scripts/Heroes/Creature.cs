/*
 * Holds a party member's or monster's stats and derives the effective values from base values,
 * equipment, active passive skills and buffs. UpdateStats sums the buffs, adds equipment and then
 * passives to the base values, clamps, and adds attribute bonuses to the stats last. Damage, Heal
 * and TeachSkill change the live values, and TeachSkill reruns UpdateStats so a new passive takes
 * effect. Class, Equipment, Party and battle effects are skipped by the XML serializer; ClassName
 * and SavedEquipment carry class and gear through a save as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A party member or monster: stats built from base values, equipment, skills, buffs and attributes.
/// </summary>
[XmlInclude(typeof(Character))]
public class Creature
{
    public string Name;
    public int Level = 1;
    public CreatureStatus Status;
    public bool Active;                 // selected in the party HUD

    /// <summary>
    /// Effective values, rebuilt by UpdateStats; only HP and MP here survive a rebuild, clamped to
    /// the new maximums.
    /// </summary>
    public CreatureState Stats;
    public CreatureState BaseStats;
    /// <summary>
    /// Rebuilt from scratch on each UpdateStats, so a buff that is removed from Buffs stops
    /// counting at the next rebuild.
    /// </summary>
    public CreatureState ModStats;      // sum of the buffs

    public CreatureAttributes Attributes = new CreatureAttributes();
    public CreatureAttributes BaseAttributes = new CreatureAttributes();
    public CreatureAttributes ModAttributes = new CreatureAttributes();

    public CreatureResistances Resistances = new CreatureResistances();
    public CreatureResistances BaseResistances = new CreatureResistances();
    public CreatureResistances ModResistances = new CreatureResistances();

    public SkillList SkillList = new SkillList();
    public List<Buff> Buffs = new List<Buff>();

    /// <summary>
    /// Saved through SavedEquipment instead; being a struct field, SetItem on it changes the
    /// creature's own copy.
    /// </summary>
    [XmlIgnore]
    public EquipmentSet Equipment;
    [XmlIgnore]
    public CharacterClass Class;
    [XmlIgnore]
    public Party Party;
    [XmlIgnore]
    public List<BattleEffect> Effects = new List<BattleEffect>();

    [XmlIgnore]
    public List<Skill> Skills
    {
        get { return SkillList.Skills; }
    }

    public int TotalLevel
    {
        get { return Level; }
    }

    [XmlIgnore]
    public virtual Skill AttackSkill
    {
        get { return Class.AttackSkill; }
    }

    // Saved by name, found again through ClassManager.
    public string ClassName
    {
        get { return Class != null ? Class.Name : string.Empty; }
        // A name that matches no loaded class leaves Class null.
        set { Class = ClassManager.Instance.FindClass(value); }
    }

    // Save form of Equipment: one item string (or null) per slot.
    public string[] SavedEquipment
    {
        // One entry per EquipmentSlots value in enum order; an empty slot gives null, a filled one
        // its "template|bonus|stack" text.
        get { return Slots.Select(s => Equipment.GetItem(s)).Select(i => i == null ? null : ItemGenerator.SerializeItem(i)).ToArray(); }
        set
        {
            // Entry i goes to the i-th slot in enum order; slots past the end of the array keep
            // their current item, and text that does not parse as an equippable item empties the
            // slot.
            for (int i = 0; i < value.Length; i++)
            {
                Equipment.SetItem(Slots[i], value[i] == null ? null : ItemGenerator.DeserializeItem(value[i]) as EquippableItem);
            }
        }
    }

    /// <summary>
    /// Read anew on each call; the enum values come back in numeric order, Head through Accessory.
    /// </summary>
    private static EquipmentSlots[] Slots
    {
        get { return (EquipmentSlots[])Enum.GetValues(typeof(EquipmentSlots)); }
    }

    /// <summary>
    /// Collects the items of the filled slots only, so the Apply methods below skip empty slots.
    /// </summary>
    private static List<EquippableItem> GetItems(EquipmentSet equipment)
    {
        List<EquippableItem> items = new List<EquippableItem>();
        foreach (EquipmentSlots slot in Slots)
        {
            if (equipment.GetItem(slot) != null)
            {
                items.Add(equipment.GetItem(slot));
            }
        }
        return items;
    }

    public bool HasBuff(Skill skill)
    {
        return Buffs.Exists(b => b.Skill == skill);
    }

    /// <summary>
    /// Takes damage reduced by the resistance to its type; a negative amount heals (and revives).
    /// </summary>
    public void Damage(int amount, DamageTypes type)
    {
        // Resistance reduces only damage, never healing; a negative amount goes straight into HP.
        if (amount > 0)
        {
            // Integer percent: 40 damage at 25 resistance loses 40*25/100 = 10, leaving 30; 7
            // damage at 25 loses 175/100 = 1, leaving 6.
            amount -= amount * Resistances.GetResistance(type) / 100;
        }
        Stats.HP = Mathf.Clamp(Stats.HP - amount, 0, Stats.MaxHP);
        // HP is kept in 0..MaxHP, and status follows it, so healing above 0 revives a dead
        // creature.
        Status = Stats.HP > 0 ? CreatureStatus.Alive : CreatureStatus.Dead;
    }

    public void Heal()
    {
        Status = CreatureStatus.Alive;
        Stats.HP = Stats.MaxHP;
        Stats.MP = Stats.MaxMP;
    }

    public bool CanTeachSkill(Skill skill)
    {
        // A skill is refused when it is already known, or when it follows a skill that is not yet
        // known.
        if (Skills.Contains(skill) || (skill.Previous != null && !Skills.Contains(skill.Previous)))
        {
            return false;
        }
        foreach (Skill req in skill.Requirements)
        {
            if (!Skills.Contains(req))
            {
                return false;
            }
        }
        // a known skill improves on it
        foreach (Skill known in Skills)
        {
            // Walks back along each known skill's Previous chain; finding the candidate there
            // means a better version is already known.
            for (Skill s = known.Previous; s != null; s = s.Previous)
            {
                if (s == skill)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Learns a skill; an upgrade replaces the skill it follows, in the favourites too.
    /// </summary>
    public void TeachSkill(Skill skill, bool announce)
    {
        // TeachSkill does not check CanTeachSkill; the caller decides whether the skill may be
        // learned.
        if (skill.Previous != null)
        {
            Skills.Remove(skill.Previous);
            Character hero = this as Character;
            if (hero != null && hero.FavoriteSkills.Skills.Remove(skill.Previous))
            {
                // The upgrade is appended at the end of the favourites, not put in the removed
                // skill's place.
                hero.FavoriteSkills.Skills.Add(skill);
            }
        }
        Skills.Add(skill);
        // Rerun so that passive skill bonuses and a replaced predecessor's bonuses are reflected
        // at once.
        UpdateStats();
        if (announce)
        {
            MessageLog.AddMessage(Name + " learned " + skill.Name);
        }
    }

    public virtual void UpdateStats()
    {
        UpdateStats(BaseStats);
    }

    /// <summary>
    /// Rebuilds Stats, Attributes and Resistances; current HP and MP are kept within the new maximums.
    /// </summary>
    protected void UpdateStats(CreatureState baseStats)
    {
        // The three buff sums start from zero values each time.
        ModStats = new CreatureState();
        ModAttributes = new CreatureAttributes();
        ModResistances = new CreatureResistances();
        foreach (Buff b in Buffs)
        {
            ModStats += b.ModStats;
            ModAttributes += b.ModAttributes;
            ModResistances += b.ModResistances;
        }

        // Equipment is added before passives, so ActivePassives sees the current main-hand weapon;
        // ClampStats runs here, before attribute bonuses.
        CreatureState state = ClampStats(ApplySkillsToStats(ApplyEquipmentToStats(baseStats, Equipment)) + ModStats);
        Attributes = ClampAttributes(ApplySkillsToAttributes(ApplyEquipmentToAttributes(BaseAttributes, Equipment)) + ModAttributes);
        Resistances = ApplySkillsToResistances(ApplyEquipmentToResistances(BaseResistances, Equipment)) + ModResistances;
        // Attribute bonuses are added after the clamp, so they sit on top of the clamped values;
        // with attributes at least 1, MaxHP ends at 2 or more.
        state = ApplyAttributesToStats(state, Attributes);
        // Current HP and MP come from the previous Stats, not from baseStats, so raising MaxHP
        // does not raise current HP; on a fresh creature both start at 0.
        state.HP = Mathf.Clamp(Stats.HP, 0, state.MaxHP);
        state.MP = Mathf.Clamp(Stats.MP, 0, state.MaxMP);
        Stats = state;
    }

    // Passive skills apply always; a weapon mastery only while its weapon class is in the main hand.
    private IEnumerable<Skill> ActivePassives()
    {
        Weapon weapon = Equipment.GetItem(EquipmentSlots.MainHand) as Weapon;
        // A weapon mastery counts only when the main hand holds a Weapon of the mastery's weapon
        // class; with an empty main hand no mastery applies.
        return Skills.Where(s => s is PassiveSkill && (!(s is WeaponMasterySkill)
            || (weapon != null && weapon.WeaponClass == ((WeaponMasterySkill)s).Weapon)));
    }

    public CreatureState ApplySkillsToStats(CreatureState state)
    {
        foreach (Skill s in ActivePassives())
        {
            state += s.ModStats;
        }
        return state;
    }

    public CreatureAttributes ApplySkillsToAttributes(CreatureAttributes attributes)
    {
        foreach (Skill s in ActivePassives())
        {
            attributes += s.ModAttributes;
        }
        return attributes;
    }

    public CreatureResistances ApplySkillsToResistances(CreatureResistances resistances)
    {
        foreach (Skill s in ActivePassives())
        {
            resistances += s.ModResistances;
        }
        return resistances;
    }

    public static CreatureState ApplyEquipmentToStats(CreatureState state, EquipmentSet equipment)
    {
        foreach (EquippableItem item in GetItems(equipment))
        {
            state += item.State;
        }
        return state;
    }

    public static CreatureAttributes ApplyEquipmentToAttributes(CreatureAttributes attributes, EquipmentSet equipment)
    {
        foreach (EquippableItem item in GetItems(equipment))
        {
            attributes += item.Attributes;
        }
        return attributes;
    }

    public static CreatureResistances ApplyEquipmentToResistances(CreatureResistances resistances, EquipmentSet equipment)
    {
        foreach (EquippableItem item in GetItems(equipment))
        {
            resistances += item.Resistances;
        }
        return resistances;
    }

    public static CreatureState ClampStats(CreatureState state)
    {
        state.Attack = Mathf.Max(0, state.Attack);
        state.Defense = Mathf.Max(0, state.Defense);
        state.Dodge = Mathf.Clamp(state.Dodge, 0, 100);
        // MaxHP is held to at least 1 and MaxMP to at least 0.
        state.MaxHP = Mathf.Max(1, state.MaxHP);
        state.MaxMP = Mathf.Max(0, state.MaxMP);
        return state;
    }

    public static CreatureAttributes ClampAttributes(CreatureAttributes attributes)
    {
        // Works on a copy, so the caller's attribute values stay unclamped.
        CreatureAttributes a = attributes.Clone();
        for (int i = 0; i < a.Values.Length; i++)
        {
            a.Values[i] = Mathf.Clamp(a.Values[i], 1, 999);
        }
        return a;
    }

    /// <summary>
    /// STR and AGI raise ATK, END and AGI raise DEF, AGI and SPD raise EVD, END raises HP, WIL raises MP.
    /// </summary>
    public static CreatureState ApplyAttributesToStats(CreatureState state, CreatureAttributes attributes)
    {
        int str = attributes.GetAttribute(Attribute.Strength);
        int end = attributes.GetAttribute(Attribute.Endurance);
        int agi = attributes.GetAttribute(Attribute.Agility);
        int spd = attributes.GetAttribute(Attribute.Speed);
        // Integer division: STR 10 and AGI 8 give ATK 5 + 2 = 7, DEF gains END/4 + 2, EVD gains 2
        // + SPD/4.
        state.Attack += str / 2 + agi / 4;
        state.Defense += end / 4 + agi / 4;
        state.Dodge += agi / 4 + spd / 4;
        state.MaxHP += end;
        state.MaxMP += attributes.GetAttribute(Attribute.Will);
        return state;
    }
}
