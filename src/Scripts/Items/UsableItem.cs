/// <summary>
/// An item that casts its skill when used (potions).
/// </summary>
public class UsableItem : Item
{
    public Skill Skill;
    public int SkillLevel = 1;

    public override string GetToolTip()
    {
        return Name + "\n" + Skill.Description;
    }
}
