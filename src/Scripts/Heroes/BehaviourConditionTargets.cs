/// <summary>
/// Whom a monster behaviour condition looks at.
/// </summary>
public enum BehaviourConditionTargets
{
    Self,
    Ally,
    AllAllies,
    Enemy,
    AllEnemies
}
