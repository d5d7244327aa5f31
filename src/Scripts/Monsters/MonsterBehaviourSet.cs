/*
 * Groups monster behaviours with single inheritance through BaseBehaviour: AllBehaviours lists the
 * base chain's behaviours before this set's own, and OnDeath uses this set's DeathBehaviour or
 * else the nearest base's.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MonsterBehaviourSet : ScriptableObject
{
    public MonsterBehaviourSet BaseBehaviour;

    public MonsterBehaviour DeathBehaviour;

    public List<MonsterBehaviour> Behaviours;

    public MonsterBehaviour OnDeath { get { return DeathBehaviour ?? (BaseBehaviour != null ? BaseBehaviour.OnDeath : null); } }
    public IEnumerable<MonsterBehaviour> AllBehaviours {
        get {
            if( BaseBehaviour != null) {
                return BaseBehaviour.AllBehaviours.Concat(Behaviours);
            } else {
                return Behaviours;
            }
        }
    }
}
