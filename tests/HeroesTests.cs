using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HeroesTests
{
    /// <summary>
    /// MaxHP is fixed at 100, so hp reads as a percentage. For example, Mob(40) is at 40%.
    /// </summary>
    private static Creature Mob(int hp, CreatureStatus status = CreatureStatus.Alive)
    {
        Creature c = new Creature { Status = status };
        c.Stats.HP = hp;
        c.Stats.MaxHP = 100;
        return c;
    }

    private static List<Creature> Group(params Creature[] creatures)
    {
        return new List<Creature>(creatures);
    }

    private static MonsterBehaviour Behaviour<T>(SkillTargetingMode targeting, params BehaviourCondition[] conditions) where T : Skill
    {
        MonsterBehaviour b = ScriptableObject.CreateInstance<MonsterBehaviour>();
        b.Skill = ScriptableObject.CreateInstance<T>();
        b.Skill.Targeting = targeting;
        b.Conditions = new List<BehaviourCondition>(conditions);
        return b;
    }

    // AllAllies needs every ally to meet the requirement.
    [Fact]
    public void AllAlliesDeadNeedsEveryAllyDead()
    {
        BehaviourCondition c = new BehaviourCondition { Who = BehaviourConditionTargets.AllAllies, What = BehaviourConditionRequirement.Dead };
        // The second group is the allies. One living ally is enough to fail the condition.
        Assert.False(c.Satisfied(Group(), Group(Mob(0, CreatureStatus.Dead), Mob(100)), Group()));
        Assert.True(c.Satisfied(Group(), Group(Mob(0, CreatureStatus.Dead), Mob(0, CreatureStatus.Dead)), Group()));
    }

    // A heal behaviour on "an ally at half HP" is chosen only once some ally is wounded.
    [Fact]
    public void HealBehaviourWaitsForWoundedAlly()
    {
        MonsterBehaviour heal = Behaviour<Skill>(SkillTargetingMode.Friend,
            new BehaviourCondition { Who = BehaviourConditionTargets.Ally, What = BehaviourConditionRequirement.HealthHalf });
        Creature self = Mob(100);
        // An ally at 90 of 100 is above half, and one at 40 is below it.
        Assert.False(heal.ConditionsSatisfied(self, Group(self, Mob(90)), Group(Mob(100))));
        Assert.True(heal.ConditionsSatisfied(self, Group(self, Mob(40)), Group(Mob(100))));
    }

    // A skill on all friends targets the living allies, not the dead ones or the enemies.
    [Fact]
    public void AllFriendsTargetsLivingAllies()
    {
        MonsterBehaviour b = Behaviour<Skill>(SkillTargetingMode.AllFriends);
        Creature self = Mob(100);
        // Lists compare element by element, by reference.
        Assert.Equal(Group(self), b.SelectTarget(self, Group(self, Mob(0, CreatureStatus.Dead)), Group(Mob(100))));
    }

    // A buff behaviour skips buffed allies and is refused once all of them have the buff.
    [Fact]
    public void BuffBehaviourRefusedWhenAllBuffed()
    {
        MonsterBehaviour b = Behaviour<BuffSkill>(SkillTargetingMode.AllFriends);
        Creature self = Mob(100), ally = Mob(100);
        // A buff is recognised by its Skill instance.
        self.Buffs.Add(new Buff { Skill = b.Skill });
        Assert.Equal(Group(ally), b.SelectTarget(self, Group(self, ally), Group()));
        ally.Buffs.Add(new Buff { Skill = b.Skill });
        // With every ally buffed, the behaviour has no target left and is refused.
        Assert.False(b.ConditionsSatisfied(self, Group(self, ally), Group()));
    }
}
