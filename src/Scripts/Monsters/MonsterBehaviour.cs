/*
 * Describes one monster action asset: a Skill, its Weight and the conditions gating it.
 * ConditionsSatisfied decides whether the action is usable now, calling SelectTarget to reject a
 * buff with nobody left to buff; SelectTarget uses Skill's targeting, or the attack skill's
 * targeting when Skill is null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[Serializable]
public class MonsterBehaviour : ScriptableObject
{    
    public float Weight = 1.0f;
    public List<BehaviourCondition> Conditions;
    public Skill Skill;

    public bool ConditionsSatisfied(Creature self, List<Creature> allies, List<Creature> enemies)
    {
        // Conditions take lists, so the acting creature is wrapped in a one-element list for Self
        // checks.
        List<Creature> selfList = new List<Creature>(); selfList.Add( self );
        Debug.Log ("Condition Check " + this.name);
        bool satisfied = true;
        foreach (BehaviourCondition condition in Conditions) {
            bool s = condition.Satisfied (selfList, allies, enemies);
            Debug.Log ("Condition " + condition.ToString () + " " + (s ? "Satisfied" : "Not Satisfied"));
            // Every condition is evaluated and logged, none skipped, and all must hold; an empty
            // Conditions list leaves this true.
            satisfied &= s;
        }

        if ( null != Skill && Skill is BuffSkill ) {
            var targets = SelectTarget (self, allies, enemies);
            if (targets.Count == 0) {
                Debug.Log ("Condition Invalid : Double Buff");
                satisfied = false;
            }
        }

        return satisfied;
    }


    public List<Creature> SelectTarget(Creature self, List<Creature> allies, List<Creature> enemies)
    {
        SkillTargetingMode target;

        if ( Skill != null ) {
            target = Skill.GetTargeting ( self );
        } else {
            target = self.AttackSkill.GetTargeting( self );
        }
    
        List<Creature> list = new List<Creature>();

        // Exact Self, All and Enemy modes are tested first; the rest are read as flags, with
        // Friend picking the ally side and anything else the enemy side, each widened to the whole
        // side by the All flag or else reduced to one entry from FromArray.
        if ( target == SkillTargetingMode.Self ) {
            list.Add( self );
        } else if ( target == SkillTargetingMode.All ) {
            list.AddRange( allies );
            list.AddRange( enemies );
        } else if ( target == SkillTargetingMode.Enemy ) {
            list.Add( BattleManager.SelectDefaultTarget( self, enemies ) );
        } else if ( (target & SkillTargetingMode.Friend) == SkillTargetingMode.Friend ) {
            if ( (target & SkillTargetingMode.All) == SkillTargetingMode.All) {
                list.AddRange( allies );
            } else {
                list.Add( allies.FromArray() );
            }
        } else {
            if ( ( target & SkillTargetingMode.All ) == SkillTargetingMode.All ) {
                list.AddRange( enemies );
            } else {
                list.Add( enemies.FromArray() );
            }
        }

        // cannot target dead guys
        if ( target != SkillTargetingMode.Self ) {
            // The living filter is skipped for Self, so a creature can still target itself.
            list.RemoveAll( t=>t.Status != CreatureStatus.Alive );
        }

        // dont buff buffed guys
        if ( Skill is BuffSkill ) {
            list.RemoveAll( t=>t.HasBuff(Skill) );
        }

        return list;
    }
}
