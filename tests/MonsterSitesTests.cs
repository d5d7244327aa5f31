using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DungeonGenerator;
using UnityEngine;
using Xunit;

// Monsters on the world map: their mini dungeons fought through the player API.
public class MonsterSitesTests
{
    // An object of that type beside the party; the party walks onto it and the player clicks it.
    static WorldObject Visit(string type, System.Action<WorldObject> setup = null)
    {
        // Every visit starts from a fresh new world, so the party's position and the free
        // neighbour are the same each run.
        Play.NewWorld();
        World w = Game.World;
        Point at = w.Parties[0].Position;
        // Terrain 0 is water and 7 is void (the "WG.....V" order in PathTests), so only walkable
        // land is picked, and only a tile without an object; First throws if the party has no such
        // neighbour.
        Point p = w.Terrain.Neighbours(at).First(q => w.Terrain[q] > 0 && w.Terrain[q] < 7 && w.FindObject(q) == null);
        WorldObject o = w.AddObject(WorldObject.CreateObject(WorldObjectType.FindType(type), p));
        setup?.Invoke(o);
        // Route leaves the party standing on p, so the click that follows lands on the new object
        // itself.
        Play.Route(at, p);
        Play.ClickTile(p);
        Player.RunFrame();
        return o;
    }

    // Goblins of level 1 needing that many parties: the risk dialog.
    static MonsterWorldObject MeetGoblins(int towers = 1)
    {
        return (MonsterWorldObject)Visit("Goblins", o =>
        {
            ((MonsterWorldObject)o).Level = 1;
            // NumTowers is private and set by name; if the field is renamed, GetField returns null
            // and the test fails here.
            typeof(MonsterWorldObject).GetField("NumTowers", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, towers);
        });
    }

    // The focus party stands next to a monster of its tower and steps into it with the pad: a battle.
    static void StepIntoMonster()
    {
        Dungeon d = Dungeon.Instance;
        // The first monster of the tower the focus party stands in; First throws if that tower has
        // no monster left.
        Play.StepInto(d.GetMonsters(d.GetTowerFloorIndex(Play.Me.Position)).Cast<Transform>().First().GetComponent<GridTransform>().Position);
    }

    // Heroes attack the first living monster until the battle is over.
    static void Fight()
    {
        BattleManager b = BattleManager.Instance;
        // The loop ends only when the battle manager disables itself at the battle's end.
        while (b.enabled)
        {
            Creature m = b.Monsters.FirstOrDefault(c => c.Status == CreatureStatus.Alive);
            // A hero acts only on a hero's turn and while a monster lives; otherwise time runs so
            // the monsters' turns and animations pass.
            if (b.Current is Character && m != null)
            {
                // The target's control reads its name and HP, e.g. "Goblin 5/8", so the label's
                // format must match this string.
                Play.Click(m.Name + " " + m.Stats.HP + "/" + m.Stats.MaxHP);
            }
            else
            {
                Player.RunFor(0.1f);
            }
        }
    }

    // Ok on the risk dialog builds the goblins' lair; its monster group beaten, the map's Exit Dungeon gives the world map
    // back: the goblins are gone and the victory dialog shows the loot, which joins the inventory.
    [Fact]
    public void GoblinsDefeatedLeaveTheirLoot()
    {
        MonsterWorldObject goblins = MeetGoblins();
        // Controls without text are skipped rather than throwing.
        Assert.Contains(Player.Controls, c => c.Text?.EndsWith("Risk   : High") == true);
        Play.Ok();
        Assert.Equal(GameMode.Adventure, Game.CurrentMode);
        Assert.Same(Game.World.Parties[0].Party, TurnManager.Instance.FocusPlayer.GetComponent<PartyComponent>().Party);
        StepIntoMonster();
        Fight();
        Assert.Empty(Dungeon.Instance.Monsters.SelectMany(m => m.Cast<Transform>()));
        // Single also asserts the lair's treasure holds exactly one item.
        Item loot = Dungeon.Instance.Treasure.Items.Single();
        // Read while still in the dungeon: the world's gold plus the treasure's gold is what the
        // world must hold after leaving.
        int gold = Game.World.Resources.Gold + Dungeon.Instance.Treasure.Resources.Gold;
        Play.Click("Show Map");
        Play.Click("Exit Dungeon");
        Player.RunFor(0.1f);
        Assert.Equal(GameMode.World, Game.CurrentMode);
        Assert.DoesNotContain(goblins, Game.World.Objects);
        Assert.NotNull(Player.Find("Victory!"));
        Assert.Contains(loot, Game.Inventory.Items);
        Assert.Equal(gold, Game.World.Resources.Gold);
        Play.Click("Ok");
        Player.RunFrame();
        Assert.True(WorldUI.Instance.enabled);
        Assert.Empty(Player.Exceptions);
    }

    // Goblins needing two parties: one alone is told so; with a second party there, Ok builds a tower for each, the HUD on the
    // first. The fight lost, the defeat dialog shows and every hero there is alive at 1 HP at least; the next try
    // (in the same turn) finds the lair as it was left: the party beside its goblins.
    [Fact]
    public void GoblinsWinAndKeepTheirLair()
    {
        MonsterWorldObject goblins = MeetGoblins(2);
        Assert.Contains(Player.Controls, c => c.Text?.EndsWith("You need 2 parties to enter") == true);
        // With too few parties the dialog offers only Ok.
        Assert.Null(Player.Find("Cancel"));
        Play.Ok();
        // The first party's fourth hero becomes the second party, standing on the goblins' tile.
        Party first = Game.World.Parties[0].Party, second = Play.Split(goblins.Position).Party;
        Play.ClickTile(goblins.Position);
        Player.RunFrame();
        Play.Click("Goblins");
        Play.Ok();
        List<Transform> players = Dungeon.Instance.Players;
        // Towers are built in party order, the first party first.
        Assert.Equal(new[] { first, second }, players.Select(p => p.GetComponent<PartyComponent>().Party));
        Assert.Equal(players[0], TurnManager.Instance.FocusPlayer);
        foreach (Creature h in first.ActiveMembers)
        {
            // Only the first hero is left standing, at 1 HP, so the goblins win quickly; the rest
            // are dead before the fight.
            h.Stats.HP = h == first.Members[0] ? 1 : 0;
            h.Status = h == first.Members[0] ? CreatureStatus.Alive : CreatureStatus.Dead;
        }
        StepIntoMonster();
        // Recorded after stepping in and before the fight, to compare with where the next visit
        // puts the party.
        Point at = players[0].GetComponent<GridTransform>().Position;
        Fight();
        // Extra time for the defeat to end the adventure and return to the world map.
        Player.RunFor(0.1f);
        Assert.Equal(GameMode.World, Game.CurrentMode);
        Assert.NotNull(Player.Find("Defeat"));
        // Heroes set dead above must also come back alive.
        Assert.All(first.ActiveMembers.Concat(second.ActiveMembers), h => Assert.True(h.Stats.HP >= 1 && h.Status == CreatureStatus.Alive));
        Assert.Contains(goblins, Game.World.Objects);
        Play.Ok();
        Play.ClickTile(goblins.Position);
        Player.RunFrame();
        Play.Click("Goblins");
        Play.Ok();
        Assert.Equal(at, Play.Me.Position);
        // Counted over all monster groups: the goblins survived the lost fight.
        Assert.Equal(2, Dungeon.Instance.Monsters.Sum(m => m.childCount));
        Assert.Empty(Player.Exceptions);
    }

    // The Warrior Trainer's Trial tab: a level 5 Fighter pays 500 G and enters the trial dungeon alone.
    static Character EnterKnightTrial()
    {
        Visit("Warrior Trainer");
        Character cedric = (Character)Game.World.Parties[0].Party.Members[0];
        // Level 5 is what the trial needs; Cedric starts below it.
        while (cedric.Level < 5)
        {
            cedric.LevelUp(null);
        }
        // Healed after levelling so the fight starts at full HP.
        cedric.Heal();
        Play.Click("Trial");
        // Only heroes that meet the trial's terms are listed.
        Assert.Null(Player.Find("Nessa"));
        Play.Click("Cedric");
        Player.RunFor(0.1f);
        // 1500 is the starting gold less the 500 G fee.
        Assert.Equal(1500, Game.World.Resources.Gold);
        Assert.Equal(new Creature[] { cedric }, TurnManager.Instance.FocusPlayer.GetComponent<PartyComponent>().Party.ActiveMembers);
        StepIntoMonster();
        return cedric;
    }

    // The trial won: the victory dialog, Cedric is a Knight (with its Protect skill) back in his party, no longer offered the trial.
    [Fact]
    public void KnightTrialWonPromotes()
    {
        Character cedric = EnterKnightTrial();
        Fight();
        Play.Click("Show Map");
        Play.Click("Exit Dungeon");
        Player.RunFor(0.1f);
        Assert.NotNull(Player.Find("Victory!"));
        Assert.Equal("Knight", cedric.Class.Name);
        Assert.Contains(cedric.Skills, k => k.Name == "Protect");
        Assert.Same(Game.World.Parties[0].Party, cedric.Party);
        Play.Ok();
        // Cedric, now a Knight, no longer qualifies, and no other hero does.
        Assert.NotNull(Player.Find("No hero can be chosen."));
        Assert.Empty(Player.Exceptions);
    }

    // The trial lost: the defeat dialog, Cedric alive at 1 HP and still a Fighter, the trial offered again.
    [Fact]
    public void KnightTrialLostLeavesTheHeroAlive()
    {
        Character cedric = EnterKnightTrial();
        // At 1 HP and no attack Cedric cannot win, so the trial is lost.
        cedric.Stats.HP = 1;
        cedric.Stats.Attack = 0;
        Fight();
        Player.RunFor(0.1f);
        Assert.NotNull(Player.Find("Defeat"));
        // A lost trial leaves him at exactly 1 HP, not dead.
        Assert.True(cedric.Stats.HP == 1 && cedric.Status == CreatureStatus.Alive);
        Assert.Equal("Fighter", cedric.Class.Name);
        Assert.Same(Game.World.Parties[0].Party, cedric.Party);
        Play.Ok();
        Assert.NotNull(Player.Find("Cedric"));
        Assert.Empty(Player.Exceptions);
    }
}
