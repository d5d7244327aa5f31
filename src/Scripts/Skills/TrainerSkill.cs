using System;

/// <summary>
/// A skill that a trainer teaches, and its price in gold.
/// </summary>
[Serializable]
public class TrainerSkill
{
    public Skill Skill;
    public int Cost;
}
