/// <summary>
/// What a monster behaviour condition requires. BattleStageN must be 10 + N.
/// </summary>
public enum BehaviourConditionRequirement
{
    Always,
    HealthFull,
    HealthThreeQuarters,
    HealthHalf,
    HealthQuarter,
    HealthLow,
    MagicFull,
    MagicHalf,
    MagicQuarter,
    MagicLow,
    /// <summary>
    /// Inserting a member above this one shifts BattleStage0 off 10.
    /// </summary>
    BattleStage0,
    BattleStage1,
    BattleStage2,
    BattleStage3,
    Dead,
    PartyNotFull
}
