/// <summary>
/// A skill that is never cast: its stat changes always apply (Character.ApplySkillsTo*),
/// or others look it up by name ("Detect Monsters").
/// </summary>
public class PassiveSkill : Skill
{
}
