using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A skill or spell (an asset in Resources/Skills). Casting spends the caster's MP (PreExecute);
/// Execute heals (or revives), restores MP, or deals damage of its element (Combat skills add
/// the caster's ATK) to each target.
/// </summary>
public class Skill : ScriptableObject
{
    public string Name;
    public string Description;
    public SkillType Type;
    public SkillCategory Category;
    public bool IsStatus;
    public SkillTargetingMode Targeting = SkillTargetingMode.Enemy;
    public int MpCost;
    public int Power;                   // HP healed or damage dealt...
    public int PowerPerLevel;           // ...plus this much a level
    public int RestoreMP;
    public bool Revive;                 // Targets the dead and brings them back
    public DamageTypes Element;

    // Stat changes of a buff while it lasts, or of a passive skill
    public CreatureState ModStats;
    public CreatureAttributes ModAttributes = new CreatureAttributes();
    public CreatureResistances ModResistances = new CreatureResistances();

    public List<Skill> Requirements = new List<Skill>();
    public Skill Previous;              // The skill this one improves on

    public SkillTargetingMode GetTargeting(Creature owner)
    {
        return Targeting;
    }

    public int GetMpCost(Character user)
    {
        return MpCost;
    }

    public bool CanExecute(Character user)
    {
        return user.Stats.MP >= GetMpCost(user);
    }

    public bool CanTarget(Creature target)
    {
        return null != target && (target.Status == CreatureStatus.Alive) != Revive;
    }

    public string GetFullDescription(Character user)
    {
        int cost = GetMpCost(user);
        return Name + "\n" + Description + (cost > 0 ? "\nMP: " + cost : string.Empty);
    }

    public void PreExecute(BattleManager battle, int level, Creature caster, List<Creature> targets)
    {
        caster.Stats.MP -= GetMpCost(caster as Character);
    }

    /// <param name="caster">null when an item is used.</param>
    public virtual void Execute(BattleManager battle, int level, Creature caster, List<Creature> targets, bool flag)
    {
        int amount = Power + PowerPerLevel * level;
        if (null != caster && (Category & SkillCategory.Combat) != 0)
        {
            amount += caster.Stats.Attack;
        }
        foreach (Creature target in targets)
        {
            if (!CanTarget(target))
            {
                continue;
            }
            if ((Category & SkillCategory.Heal) != 0)
            {
                target.Damage(-amount, Element);    // heals, and revives the dead
            }
            else if (amount > 0)
            {
                // blows are softened by the target's defence
                target.Damage((Category & SkillCategory.Combat) != 0 ? Math.Max(1, amount - target.Stats.Defense) : amount, Element);
            }
            if (RestoreMP > 0)
            {
                target.Stats.MP = Math.Min(target.Stats.MaxMP, target.Stats.MP + RestoreMP);
            }
        }
    }
}
