using System.Collections.Generic;

/// <summary>
/// A trainer and the skills it teaches.
/// </summary>
public class WorldTrainerType : WorldObjectType
{
    public List<TrainerSkill> Skills;
}
