using System.Collections.Generic;

/// <summary>
/// A skill that puts its stat changes on its targets as a buff for some turns.
/// </summary>
public class BuffSkill : Skill
{
    public int Duration = 3;

    public override void Execute(BattleManager battle, int level, Creature caster, List<Creature> targets, bool flag)
    {
        foreach (Creature target in targets)
        {
            if (CanTarget(target))
            {
                target.Buffs.RemoveAll(b => b.Skill == this);
                target.Buffs.Add(new Buff { Skill = this, Duration = Duration, ModStats = ModStats,
                    ModAttributes = ModAttributes, ModResistances = ModResistances });
                target.UpdateStats();
            }
        }
    }
}
