using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A list of skills (known or favourite); saved as skill asset names.
/// </summary>
public class SkillList
{
    [XmlIgnore]
    public List<Skill> Skills = new List<Skill>();

    public string[] Names
    {
        get { return Skills.Select(s => s.name).ToArray(); }
        set { Skills = value.Select(Find).Where(s => s != null).ToList(); }
    }

    /// <summary>
    /// Loads the skill asset Resources/Skills/name.
    /// </summary>
    public static Skill Find(string name)
    {
        return Resources.Load("Skills/" + name, typeof(Skill)) as Skill;
    }
}
