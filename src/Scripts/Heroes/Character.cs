using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hero: a creature with a class, XP, a portrait and favourite skills.
/// </summary>
public class Character : Creature
{
    private static readonly string[] s_names =
    {
        "Aldric", "Brenna", "Cedric", "Dara", "Edwin", "Fiona", "Garret", "Helga",
        "Ivor", "Jora", "Kellan", "Lyra", "Marek", "Nessa", "Osric", "Perrin"
    };

    public long XP;
    public Portrait Portrait;
    public SkillList FavoriteSkills = new SkillList();
    public string LastSkillCategory;    // last skill tab opened
    public HeroInfo Info = new HeroInfo();

    public long NextLevelXP
    {
        get { return GetLevelXP(Level + 1); }
    }

    /// <summary>
    /// XP needed to reach a level: 50 * level * (level - 1), scaled by the class's XpModifier.
    /// </summary>
    public long GetLevelXP(int level)
    {
        return (long)(Class.XpModifier * 50 * level * (level - 1));
    }

    public static Character CreatePlayer(CharacterClass cls, int level, List<Skill> skills, Portrait portrait, CreatureAttributes attributes = null)
    {
        Character c = new Character();
        c.Class = cls;
        c.Name = RandomEx.FromArray(s_names);
        c.Portrait = portrait ?? PortraitManager.Instance.CreateSettings("Human");
        c.BaseAttributes = attributes ?? RollAttributes();
        c.BaseStats = cls.StartingStats;
        if (skills != null)
        {
            c.Skills.AddRange(skills);
        }
        foreach (Skill s in cls.StartingSkills)
        {
            if (!c.Skills.Contains(s))
            {
                c.Skills.Add(s);
            }
        }
        while (c.Level < level)
        {
            c.LevelUp(null);
        }
        c.XP = c.GetLevelXP(c.Level);
        c.UpdateStats();
        c.Heal();
        return c;
    }

    public static Character CreateRandomPlayer(int level, List<CharacterClass> classes)
    {
        return CreatePlayer(RandomEx.FromArray(classes), level, null, null);
    }

    /// <summary>
    /// Rolls each attribute as (HeroQuality + 1)d6 (3d6 outside a game).
    /// </summary>
    public static CreatureAttributes RollAttributes()
    {
        int dice = (int)(Game.Difficulty != null ? Game.Difficulty.HeroQuality : HeroQuality.Normal) + 1;
        CreatureAttributes a = new CreatureAttributes();
        for (int i = 0; i < a.Values.Length; i++)
        {
            for (int d = 0; d < dice; d++)
            {
                a.Values[i] += MyRandom.Range(1, 7);
            }
        }
        return a;
    }

    public override void UpdateStats()
    {
        UpdateStats(Game.CurrentWizard.ApplyPower(BaseStats));
    }

    /// <summary>
    /// Gains a level and the class's stats for it (battle is null outside a battle).
    /// </summary>
    public void LevelUp(BattleManager battle)
    {
        Level++;
        BaseStats += Class.LevelStats;
        UpdateStats();
    }

    /// <summary>
    /// Equips the class's starting items and heals fully.
    /// </summary>
    public void SetStartingEquipment()
    {
        foreach (string itemName in Class.StartingEquipment)
        {
            EquippableItem item = ItemGenerator.GenerateItem(itemName) as EquippableItem;
            if (item != null)
            {
                Equipment.SetItem(item.GetSlot(), item);
            }
        }
        UpdateStats();
        Heal();
    }
}
