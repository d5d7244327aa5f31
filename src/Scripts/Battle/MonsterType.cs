using UnityEngine;

/// <summary>
/// A kind of monster (an asset in Resources/Monsters): a class with its behaviour set and the XP it gives a level.
/// </summary>
public class MonsterType : CharacterClass
{
    public MonsterBehaviourSet Behaviour;
    public int XP = 10;

    /// <summary>
    /// A monster of a level: the class's stats for it, scaled by the difficulty.
    /// </summary>
    public Creature Create(int level)
    {
        DifficultySetting d = Game.Difficulty;
        Creature c = new Creature { Name = Name, Level = Mathf.Max(1, level), Class = this };
        CreatureState s = StartingStats;
        for (int i = 1; i < c.Level; i++)
        {
            s += LevelStats;
        }
        float scale = d.MonsterStatsScale * (1 + d.MonsterLevelStatsScale * Mathf.Max(0, c.Level - d.MonsterScaleBaseLevel));
        s.Attack = (int)(s.Attack * scale);
        s.Defense = (int)(s.Defense * scale);
        s.MaxHP = (int)(s.MaxHP * scale);
        c.BaseStats = s;
        c.Skills.AddRange(StartingSkills);
        c.UpdateStats();
        c.Heal();
        return c;
    }
}
