using System.Collections.Generic;
using System.Linq;
using DungeonGenerator;
using UnityEngine;
using Xunit;

// Battles played through the stand-in's player API: the party meets the tutorial cave's boss (its mission made KillCreature).
public class BattleTests
{
    // Enters the cave from the world map, stands next to the boss and steps into it with the pad.
    static Creature MeetBoss()
    {
        Play.NewWorld();
        // Set before EnterCave so the cave is entered with a KillCreature mission. The boss lookup
        // and the mission-complete check rely on it.
        Game.World.Objects.OfType<DungeonWorldObject>().Single(o => o.Position == Play.Cave).Mission = new DungeonMission { Mission = MissionType.KillCreature };
        Play.EnterCave();
        // Single throws unless exactly one monster named Boss stands in the Monsters groups.
        // Stepping into its cell starts the battle.
        Play.StepInto(Dungeon.Instance.Monsters.SelectMany(m => m.Cast<Transform>()).Single(m => m.name == "Boss").GetComponent<GridTransform>().Position);
        // The battle must hold the boss alone.
        return BattleManager.Instance.Monsters.Single();
    }

    // Heroes attack the monster (clicking its button) until the round is over.
    static void Round(Creature m)
    {
        BattleManager b = BattleManager.Instance;
        Player.RunFrame();
        // Loops until the stage number changes or the manager is disabled when the battle ends.
        // Monster turns are let run in 0.1 s steps.
        for (int s = b.Stage; b.Stage == s && b.enabled; )
        {
            if (b.Current is Character)
            {
                // The button label carries the current HP, so it is rebuilt from the creature
                // before every click.
                Play.Click(m.Name + " " + m.Stats.HP + "/" + m.Stats.MaxHP);
            }
            else
            {
                Player.RunFor(0.1f);
            }
        }
    }

    static List<string> Log
    {
        get { return Dungeon.Instance.History.Messages.Select(m => m.Text).ToList(); }
    }

    // A hero's turn through the menus: Skill, a double click on the skill, then the target's button.
    static void UseSkill(string skill, string target)
    {
        Character h = (Character)BattleManager.Instance.Current;
        if (!h.Skills.Exists(s => s.Name == skill))
        {
            // Gives the current hero the skill if it lacks it, so any hero can cast any skill.
            h.Skills.Add(Resources.Load<Skill>("Skills/" + skill));
        }
        // MP starts at a known 20, so the final check is exact: with an MpCost of 5, 15 must
        // remain.
        h.Stats.MP = h.Stats.MaxMP = 20;
        Play.Click("Skill");
        Play.DoubleClick(skill);
        // The double click must open the target chooser titled after the skill.
        Assert.NotNull(Player.Find(skill + ": Choose Target"));
        Play.Click(target);
        Assert.Equal(20 - Resources.Load<Skill>("Skills/" + skill).MpCost, h.Stats.MP);
    }

    // A weakened boss (a level-1 party loses to the real one): the first hero heals the last one through the HUD's target mode,
    // the next casts Fire Bolt, then attacks win;
    // the living heroes share the XP (one levels up), an item joins the dungeon's treasure, the boss's object goes: mission complete.
    [Fact]
    public void BattleAgainstTheBossIsWon()
    {
        Creature ogre = MeetBoss();
        ogre.BaseStats.MaxHP = 30;
        ogre.BaseStats.Attack = 0;
        // UpdateStats recomputes the derived stats from the changed base, and Heal then fills HP
        // to the new maximum.
        ogre.UpdateStats();
        ogre.Heal();
        Assert.Equal(TurnManager.TurnModes.Battle, TurnManager.Instance.Mode);
        List<Creature> heroes = Game.World.Parties[0].Party.ActiveMembers;
        Character last = (Character)heroes.Last();
        // The heal's target starts low, so its gain is visible.
        last.Stats.HP = 5;
        UseSkill("Heal", last.Name);
        Assert.True(last.Stats.HP > 5);
        // Lets the turn pass to the next hero before the second skill.
        Player.RunFor(0.1f);
        // The label must match exactly. After Heal the boss shows 31/31, so its derived max HP is
        // 31 from a base of 30.
        UseSkill("Fire Bolt", "Ogre 31/31");
        Assert.True(ogre.Stats.HP < 31);
        Character c = (Character)heroes[0];
        // One XP short, so this hero's share of the battle XP must bring one level.
        c.XP = c.NextLevelXP - 1;
        int level = c.Level;
        long[] xp = heroes.Select(h => ((Character)h).XP).ToArray();
        while (BattleManager.Instance.enabled)
        {
            Round(ogre);
        }
        Assert.Equal(TurnManager.TurnModes.Idle, TurnManager.Instance.Mode);
        for (int i = 0; i < heroes.Count; i++)
        {
            // Every hero gains the same quarter of the difficulty-adjusted 60, in integer
            // division. If AdjustXp gives 60, each gains 15.
            Assert.Equal(xp[i] + Game.Difficulty.AdjustXp(60) / 4, ((Character)heroes[i]).XP);
        }
        Assert.Equal(level + 1, c.Level);
        Assert.Equal(1, Game.Stats.MonstersKilled);
        // The kill is credited to exactly one hero.
        Assert.Single(heroes, h => ((Character)h).Info.GetValue("MonstersKilled") == 1);
        Assert.Single(Dungeon.Instance.Treasure.Items);
        Assert.Empty(Dungeon.Instance.Monsters.SelectMany(m => m.Cast<Transform>()));
        Assert.True(TurnManager.Instance.GetComponent<MissionManager>().m_missionComplete);
        Assert.Empty(Player.Exceptions);
    }

    // Key 1 in the Item menu uses its first row, a Healing Vial: the menu gets the key before the party display.
    [Fact]
    public void ItemMenuNumberKeyUsesItsRow()
    {
        MeetBoss();
        Play.Click("Item");
        Player.Key(KeyCode.Alpha1);
        Assert.NotNull(Player.Find("Heal: Choose Target"));
    }

    // One hero left with 1 HP: the boss kills it, the adventure ends (PartyDestroyedBoss) with the defeat dialog on the world map;
    // the heroes escape alive, the party view's Info tab counts the hero's death.
    [Fact]
    public void BattleAgainstTheBossIsLost()
    {
        Creature ogre = MeetBoss();
        List<Creature> heroes = Game.World.Parties[0].Party.ActiveMembers;
        foreach (Creature h in heroes)
        {
            // HP and Status are both set. Only the first hero is left alive, with 1 HP.
            h.Stats.HP = h == heroes[0] ? 1 : 0;
            h.Status = h == heroes[0] ? CreatureStatus.Alive : CreatureStatus.Dead;
        }
        AdventureResult result = AdventureResult.Completed;
        System.Action<AdventureResult> exit = TurnManager.Instance.OnEndAdventure;
        // The handler is wrapped to record the result while still calling the original, so the
        // adventure ends as usual.
        TurnManager.Instance.OnEndAdventure = r => exit(result = r);
        while (BattleManager.Instance.enabled)
        {
            Round(ogre);
        }
        // One more step for the end of the adventure to reach the world map.
        Player.RunFor(0.1f);
        Assert.Equal(AdventureResult.PartyDestroyedBoss, result);
        Assert.Equal(GameMode.World, Game.CurrentMode);
        Assert.NotNull(Player.Find("Defeat"));
        Assert.All(heroes, h => Assert.True(h.Stats.HP >= 1 && h.Status == CreatureStatus.Alive));
        Assert.Equal(1, Game.Stats.HeroesKilled);
        Play.Ok();
        Player.Key(KeyCode.Alpha1);     // opens the party, still selected
        Play.Click("Equip");
        Play.Click("Info");
        // The count "1" must sit on the same row as the Deaths label.
        Assert.Contains(Player.Controls, c => c.Text == "1" && c.Rect.y == Player.Find("Deaths").Rect.y);
        Assert.Empty(Player.Exceptions);
    }

    static MonsterBehaviour Behaviour(string skill, BehaviourConditionTargets who = BehaviourConditionTargets.Self,
        BehaviourConditionRequirement what = BehaviourConditionRequirement.Always)
    {
        MonsterBehaviour b = ScriptableObject.CreateInstance<MonsterBehaviour>();
        b.Skill = skill == null ? null : Resources.Load<Skill>("Skills/" + skill);
        b.Conditions = new List<BehaviourCondition> { new BehaviourCondition { Who = who, What = what } };
        return b;
    }

    // What the boss did in a round of hero attacks.
    static string BossRound(Creature ogre)
    {
        int n = Log.Count;
        Round(ogre);
        // Single: each round must log exactly one action of the boss.
        return Log.Skip(n).Single(l => l.Contains("Ogre used"));
    }

    // Each round one behaviour's conditions hold: a buff once (not again while it lasts), one by stage, by HP, by MP,
    // and an attack once heroes are dead, at the living one.
    [Fact]
    public void BossFollowsItsBehaviourConditions()
    {
        Creature ogre = MeetBoss();
        ogre.BaseStats.MaxHP = 1000;
        ogre.BaseStats.MaxMP = 10;
        ogre.UpdateStats();
        ogre.Heal();
        MonsterBehaviourSet set = ScriptableObject.CreateInstance<MonsterBehaviourSet>();
        set.Behaviours = new List<MonsterBehaviour>
        {
            Behaviour("Protect"),
            Behaviour("Bezerk", BehaviourConditionTargets.Self, BehaviourConditionRequirement.BattleStage1),
            Behaviour("Heal", BehaviourConditionTargets.Self, BehaviourConditionRequirement.HealthHalf),
            Behaviour("Restore Magic", BehaviourConditionTargets.Self, BehaviourConditionRequirement.MagicQuarter),
            Behaviour(null, BehaviourConditionTargets.Enemy, BehaviourConditionRequirement.Dead)
        };
        // A copy of the class, so the loaded MonsterType asset, which Resources keeps cached
        // across tests, is left unchanged.
        MonsterType type = (MonsterType)Object.Instantiate(ogre.Class);
        type.Behaviour = set;
        ogre.Class = type;
        Assert.Contains("Ogre used Protect on Ogre", BossRound(ogre));
        // Protect is not picked again while its buff lasts, so the stage-1 behaviour comes next.
        Assert.Contains("Ogre used Bezerk on Ogre", BossRound(ogre));
        Assert.True(ogre.HasBuff(set.Behaviours[0].Skill) && ogre.HasBuff(set.Behaviours[1].Skill));
        // 400 of 1000 is below half, which meets HealthHalf.
        ogre.Stats.HP = 400;
        Assert.Contains("Ogre used Heal on Ogre", BossRound(ogre));
        ogre.Stats.HP = 1000;
        // HP is full again, so Heal no longer applies. MP 0 of 10 is below a quarter.
        ogre.Stats.MP = 0;
        Assert.Contains("Ogre used Restore Magic on Ogre", BossRound(ogre));
        // Without the always-true Protect, only the attack behaviour can apply once the other
        // heroes are dead.
        set.Behaviours.RemoveAt(0);
        List<Creature> heroes = Game.World.Parties[0].Party.ActiveMembers;
        foreach (Creature h in heroes.Skip(1))
        {
            h.Stats.HP = 0;
            h.Status = CreatureStatus.Dead;
        }
        heroes[0].Stats.HP = heroes[0].Stats.MaxHP = 500;
        Assert.Contains("Ogre used Attack on " + heroes[0].Name, BossRound(ogre));
        Assert.Empty(Player.Exceptions);
    }

    // At the Good item quality (x1.25) a hero's blow fells the boss: its number floats up solid for its first half second,
    // then fades, never past clear; the loot carries at most +3, its quality adjusted for the difficulty once.
    [Fact]
    public void KillingBlowShowsItsNumberAndLeavesLoot()
    {
        Creature ogre = MeetBoss();
        // The Good quality multiplier.
        Game.Difficulty.ItemQuality = 1.25f;
        ogre.Stats.HP = 1;
        // Waits for a hero's turn, so the click below is an attack.
        while (!(BattleManager.Instance.Current is Character))
        {
            Player.RunFor(0.1f);
        }
        Random.seed = 72;   // a roll that gave +4 adjusted twice
        Player.RunFrame();
        // HP 1, so this single blow kills the boss.
        Play.Click("Ogre 1/" + ogre.Stats.MaxHP);
        Renderer text = ((BattleText)Object.FindObjectsOfType(typeof(BattleText)).Single()).renderer;
        Player.RunFor(0.2f);
        // At 0.2 s the number is still opaque.
        Assert.Equal(1f, text.material.color.a);
        Player.RunFor(0.6f);
        // At 0.8 s, past the first half second, it is part faded but not clear.
        Assert.InRange(text.material.color.a, 0.1f, 0.9f);
        // The loot's quality must stay between 0 and 3.
        Assert.InRange(Dungeon.Instance.Treasure.Items.Single().Quality, 0, 3);
    }

    // A dying monster's death behaviour acts: the boss made a Goblin Shaman dies by a hero's blow and curses a hero.
    [Fact]
    public void DyingShamanCurses()
    {
        Creature m = MeetBoss();
        m.Class = Resources.Load<MonsterType>("Monsters/Goblin Shaman");
        m.Stats.HP = 1;
        List<Creature> heroes = Game.World.Parties[0].Party.ActiveMembers;
        // No hero can dodge, so the curse must land.
        heroes.ForEach(h => h.Stats.Dodge = 0);
        Round(m);
        // The message still names Ogre because only the class was swapped, not the creature's
        // name.
        Assert.Single(heroes, h => Log.Exists(l => l.Contains("Ogre used Curse on " + h.Name)) && h.Stats.HP < h.Stats.MaxHP);
        Assert.Empty(Player.Exceptions);
    }
}
