using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hero class asset (Resources/Classes): stats, allowed gear, starting skills and items, promotion restrictions.
/// </summary>
public class CharacterClass : ScriptableObject
{
    public string Name;
    public float XpModifier = 1f;               // 0: levels are not gained by XP
    public bool IsBaseClass;                    // offered to random recruits
    public CreatureState StartingStats;         // base stats at level 1
    public CreatureState LevelStats;            // base stats gained per level
    public List<WeaponClass> AllowedWeapons = new List<WeaponClass>();
    public List<ArmorClass> AllowedArmor = new List<ArmorClass>();
    public List<Skill> StartingSkills = new List<Skill>();
    public List<string> StartingEquipment = new List<string>();    // item names for ItemGenerator
    public Skill AttackSkill;

    // Restrictions to switch to this class
    public int MinLevel;
    public List<CharacterClass> RequiredClasses = new List<CharacterClass>();

    public bool MeetRestrictions(Character hero)
    {
        return hero != null && hero.Class != this && hero.Level >= MinLevel
            && (RequiredClasses.Count == 0 || RequiredClasses.Contains(hero.Class));
    }

    /// <summary>
    /// Makes the hero this class and teaches its starting skills.
    /// </summary>
    public void SwitchClass(Character hero)
    {
        hero.Class = this;
        foreach (Skill s in StartingSkills)
        {
            if (!hero.Skills.Contains(s))
            {
                hero.Skills.Add(s);
            }
        }
        hero.UpdateStats();
    }
}
