using System.Xml.Serialization;

/// <summary>
/// A temporary bonus from a skill, summed into the creature's Mod* values by UpdateStats.
/// </summary>
public class Buff
{
    [XmlIgnore]
    public Skill Skill;
    public int Duration;                // turns left
    public CreatureState ModStats;
    public CreatureAttributes ModAttributes = new CreatureAttributes();
    public CreatureResistances ModResistances = new CreatureResistances();

    public string SkillName
    {
        get { return Skill != null ? Skill.name : null; }
        set { Skill = SkillList.Find(value); }
    }
}
