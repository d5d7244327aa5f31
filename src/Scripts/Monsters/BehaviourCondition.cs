/*
 * Tests one monster AI condition: Who picks which creature list to check and What is the test
 * applied to each creature. The private Satisfied evaluates one creature, and the public overload
 * combines results over the chosen list, requiring every creature for the All variants and any one
 * creature otherwise.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class BehaviourCondition
{
    public BehaviourConditionTargets Who;
    public BehaviourConditionRequirement What;

    private int HpPercent( Creature c )
    {
        // Integer percent, rounded down: HP 30 of MaxHP 80 gives 3000 / 80 = 37.
        return ( 100 * c.Stats.HP / c.Stats.MaxHP );
    }

    private int MpPercent( Creature c )
    {
        return ( 100 * c.Stats.MP / c.Stats.MaxMP );
    }

    /// <summary>
    /// Maps a health or magic requirement to its percent threshold; other requirements give 0.
    /// </summary>
    private int ConditionPercent( BehaviourConditionRequirement cnd )
    {
        switch( cnd ) {

            case BehaviourConditionRequirement.HealthFull:
            case BehaviourConditionRequirement.MagicFull:
                return 100;

            case BehaviourConditionRequirement.HealthThreeQuarters:
                return 75;

            case BehaviourConditionRequirement.HealthHalf:
            case BehaviourConditionRequirement.MagicHalf:
                return 50;

            case BehaviourConditionRequirement.HealthQuarter:
            case BehaviourConditionRequirement.MagicQuarter:
                return 25;

            case BehaviourConditionRequirement.HealthLow:
            case BehaviourConditionRequirement.MagicLow:
                return 10;

            default:
                return 0;
        }
    }

    private bool Satisfied(Creature c)
    {
        switch ( What ) {
            
            case BehaviourConditionRequirement.Always: {
                return true;
            }

            case BehaviourConditionRequirement.HealthFull:
            case BehaviourConditionRequirement.HealthThreeQuarters:
            case BehaviourConditionRequirement.HealthHalf:
            case BehaviourConditionRequirement.HealthQuarter:
            case BehaviourConditionRequirement.HealthLow: {
                int hp = HpPercent( c );
                int target = ConditionPercent( What );
                // True when at or below the threshold, so HealthFull holds unless HP exceeds
                // MaxHP; at 37 percent HealthHalf holds but HealthQuarter does not.
                return hp <= target;
            }

            case BehaviourConditionRequirement.MagicFull:
            case BehaviourConditionRequirement.MagicHalf:
            case BehaviourConditionRequirement.MagicQuarter:
            case BehaviourConditionRequirement.MagicLow: {
                int mp = MpPercent( c );
                int target = ConditionPercent( What );
                return mp <= target;
            }

            case BehaviourConditionRequirement.BattleStage0:
            case BehaviourConditionRequirement.BattleStage1:
            case BehaviourConditionRequirement.BattleStage2:
            case BehaviourConditionRequirement.BattleStage3: {
                int stage = BattleManager.Instance.Stage;
                // Turns the requirement into a stage number by its offset from BattleStage0 in the
                // enum's numeric values, then compares it with the current battle stage.
                int target = (int) What - (int) BehaviourConditionRequirement.BattleStage0;
                return ( stage == target );
            }

            case BehaviourConditionRequirement.Dead: {
                // Any status other than Alive counts as dead.
                return ( c.Status != CreatureStatus.Alive );
            }

            case BehaviourConditionRequirement.PartyNotFull: {
                // Counts only living members, so a party of four with one fallen counts as not
                // full.
                return c.Party.NumLivingMembers < 4;
            }

            default:
                // Unknown requirements log a warning and fall through to false.
                Debug.LogWarning( "Unknown condition " + What );
                break;
        }
        return false;
    }

    public bool Satisfied(List<Creature> self, List<Creature> allies, List<Creature> enemies)
    {
        // Build source array
        List<Creature> source;
        bool allSatisfied = false;
        switch ( Who ) {
            case BehaviourConditionTargets.Self:
            // Self and any unlisted target kind check the self list.
            default:
                source = self;
                break;

            case BehaviourConditionTargets.Ally:
                source = allies;
                break;

            case BehaviourConditionTargets.AllAllies:
                allSatisfied = true;
                source = allies;
                break;

            case BehaviourConditionTargets.Enemy:
                source = enemies;
                break;

            case BehaviourConditionTargets.AllEnemies:
                allSatisfied = true;
                source = enemies;
                break;
        }

        // determine if satisfied for each source
        int numSatisfied = 0;
        foreach ( Creature c in source ) {
            if ( Satisfied( c ) ) {
                ++numSatisfied;
            }
        }

        if ( allSatisfied ) {
            // With an empty list this is 0 == 0, so an All condition holds when nobody is there.
            return numSatisfied == source.Count();
        } else {
            // Any single match suffices; an empty list gives false.
            return (numSatisfied != 0);
        }
    }


    public override string ToString()
    {
        return string.Format( "Condition ({0}, {1})", Who, What );
    }
}
