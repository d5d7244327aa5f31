using System.Linq;
using DungeonGenerator;
using UnityEngine;
using Xunit;

// Dungeon sites of the world map played through the stand-in's player API: misc dungeons, towers, quest dungeons, mines.
public class DungeonSitesTests
{
    static void ClickTile(Point p)
    {
        Player.Click(WorldUI.Instance.TileRenderer.TileCenterToScreen(p));
    }

    static void EndTurn()
    {
        Player.Hover(new Vector2(160, 120));
        Player.Key(KeyCode.Space);
        Player.RunFor(0.5f);
    }

    static void Ok()
    {
        Play.Click("Ok");
        Player.RunFor(0.1f);
    }

    // A new world (no world events) with a site of that type two tiles east of the party.
    static WorldObject Place(string type)
    {
        Play.NewWorld();
        Game.World.NextEvent = 100;
        return Game.World.AddObject(WorldObject.CreateObject(WorldObjectType.FindType(type), new Point(27, 24)));
    }

    // The party is set beside the site, then the player routes it onto the site and clicks it.
    static void Visit(WorldObject site)
    {
        World w = Game.World;
        Point next = w.Terrain.Neighbours(site.Position).First(q => w.Terrain[q] is > 0 and < 7 && w.FindObject(q) == null);
        w.MoveTo(w.Parties[0], next);
        WorldUI.Instance.SetView(next);
        ClickTile(next);
        ClickTile(site.Position);
        ClickTile(site.Position);
        Player.RunFor(1);
        ClickTile(site.Position);
        Player.RunFrame();
    }

    static GridTransform Me
    {
        get { return TurnManager.Instance.FocusPlayer.GetComponent<GridTransform>(); }
    }

    // The focus party is put beside the goal cell (the dungeon's own Place) and takes the last step with the pad;
    // a monster there is fought by clicking its button on each hero's turn.
    static void StepInto(Point goal)
    {
        Dungeon d = Dungeon.Instance;
        GridDirection g = GridDirection.North;
        while (d.GetFloor(goal)[d.WorldToFloor(goal)].HasWall((Direction)(((int)g + 2) % 4)))
        {
            g++;
        }
        d.Place(Me, goal + GridTransform.DirectionToPoint(g));
        Me.Direction = (GridDirection)(((int)g + 2) % 4);
        foreach (Character c in Me.GetComponent<PartyComponent>().Party.ActiveMembers)
        {
            while (c.Level < 5)
            {
                c.LevelUp(null);    // a level-1 party loses to a boss
            }
            c.Heal();
        }
        Play.Click("Move Forward");
        Player.RunFor(0.1f);
        for (BattleManager b = BattleManager.Instance; b.enabled; Player.RunFor(0.1f))
        {
            Creature m = b.Monsters.Find(c => c.Status == CreatureStatus.Alive);
            if (b.Current is Character)
            {
                Play.Click(m.Name + " " + m.Stats.HP + "/" + m.Stats.MaxHP);
            }
        }
    }

    // The focus party's goal: the boss, else the treasure on its tower's last floor.
    static Point Goal()
    {
        Dungeon d = Dungeon.Instance;
        Transform boss = d.Monsters.SelectMany(m => m.Cast<Transform>()).FirstOrDefault(m => m.name == "Boss");
        if (boss)
        {
            return boss.GetComponent<GridTransform>().Position;
        }
        int t = d.GetTowerIndex(Me.Position), f = d.NumFloors - 1;
        return d.FloorToWorld(t, f, d.GetFloor(t, f).SpecialCells.Find(c => c.Type == SpecialCellType.Treasure).Location);
    }

    // Ok on the site's dialog enters; the mission is played; Exit Dungeon on the map goes back to the world map.
    static Dungeon.Loot Play1(int parties = 1)
    {
        Ok();
        Assert.Equal(GameMode.Adventure, Game.CurrentMode);
        Assert.Equal(parties, Dungeon.Instance.Players.Count);
        StepInto(Goal());
        return Exit();
    }

    static Dungeon.Loot Exit()
    {
        Assert.True(TurnManager.Instance.GetComponent<MissionManager>().m_missionComplete);
        Dungeon.Loot loot = Dungeon.Instance.Treasure;
        Play.Click("Show Map");
        Player.RunFor(0.1f);
        Play.Click("Exit Dungeon");
        Player.RunFor(0.1f);
        Assert.Equal(GameMode.World, Game.CurrentMode);
        return loot;
    }

    // The crypt: its boss is fought on the last floor; back on the map it is cleared, the victory dialog lists
    // the treasure (gold and the boss's item), which the world receives.
    [Fact]
    public void CryptIsClearedByKillingItsBoss()
    {
        DungeonWorldObject crypt = (DungeonWorldObject)Place("Crypt");
        int gold = Game.World.Resources.Gold, items = Game.Inventory.Count;
        Visit(crypt);
        Assert.NotNull(Player.Find("An old crypt.\n\nRisk   : Moderate"));
        Dungeon.Loot loot = Play1();
        Item item = Assert.Single(loot.Items);
        Assert.NotNull(Player.Find("Victory!"));
        Assert.NotNull(Player.Find("You found:\nGold: " + 100 * (crypt.Level + 1) + "\n" + item.Name, 1));
        Assert.True(crypt.Cleared);
        Assert.Equal("\n Cleared", crypt.ToolTipInfo());
        Assert.Equal(gold + 100 * (crypt.Level + 1), Game.World.Resources.Gold);
        Assert.Equal(items + 1, Game.Inventory.Count);
        Ok();
        Assert.True(WorldUI.Instance.enabled);
        Assert.Empty(Player.Exceptions);
    }

    // Twin towers: one party cannot enter (Ok gives the map back); Arrange Party makes a second party on the tile;
    // both enter, one a tower; Next Party shows the other tower's party, which finds its treasure.
    [Fact]
    public void TwinTowersTakeTwoParties()
    {
        DungeonWorldObject towers = (DungeonWorldObject)Place("TwinTowers");
        Visit(towers);
        Assert.Contains(Player.Controls, c => c.Text?.EndsWith("You need 2 parties to enter") == true);
        Ok();
        Assert.True(WorldUI.Instance.enabled);
        Play.Click("Cedric");
        Play.Click("Cedric");
        Play.Click("Arrange Party");
        Play.Click("Create Party");
        Play.Click("Nessa");
        Play.Click("Move", 3);
        Play.Click("Dara");
        Play.Click("Move", 4);
        Ok();
        ClickTile(towers.Position);
        Play.Click("TwinTowers");
        Player.RunFrame();
        Ok();
        Dungeon d = Dungeon.Instance;
        Assert.Equal(2, d.NumTowers);
        Assert.Equal(0, d.GetTowerIndex(Me.Position));
        Play.Click("Next Party");
        Assert.Equal(1, d.GetTowerIndex(Me.Position));
        Assert.Equal(new[] { "Nessa", "Dara" }, Me.GetComponent<PartyComponent>().Party.ActiveMembers.Select(c => c.Name));
        StepInto(Goal());
        Exit();
        Assert.NotNull(Player.Find("Victory!"));
        Assert.True(towers.Cleared);
        Assert.All(Game.World.Parties, p => Assert.Equal(towers.Position, p.Position));
        Assert.Empty(Player.Exceptions);
    }

    // Crystal Camp: its crypt, played, is gone; the next turn marks the quest done and the camp pays (the log lets it go).
    [Fact]
    public void QuestGiversCryptPlayedCompletesTheQuest()
    {
        QuestWorldObject camp = (QuestWorldObject)Place("Crystal Camp");
        Visit(camp);
        Ok();
        Quest quest = QuestManager.Instance.Quests.Last();
        DungeonWorldObject crypt = (DungeonWorldObject)Game.World.FindObject(quest.End);
        Visit(crypt);
        Play1();
        Ok();
        Assert.Null(Game.World.FindObject(quest.End));
        EndTurn();
        Assert.True(quest.Completed);
        int crystal = Game.World.Resources.Crystal;
        Visit(camp);
        Ok();
        Assert.Equal(crystal + 1, Game.World.Resources.Crystal);
        Assert.DoesNotContain(quest, QuestManager.Instance.Quests);
        Assert.Empty(Player.Exceptions);
    }

    // The bandits' cave of a quest event, played, completes its quest.
    [Fact]
    public void QuestEventsCavePlayedCompletesTheQuest()
    {
        Play.NewWorld();
        Game.World.NextEvent = 100;
        WorldEventType.CreateEvent(WorldEventType.WorldEventTypes().First(e => e.name == "Bandits"));
        Player.RunFor(0.1f);
        Player.DoubleClick(Player.Find("Hunt them down").Rect.center);
        Player.RunFor(0.1f);
        Ok();
        Quest quest = QuestManager.Instance.Quests.Last();
        Visit(Game.World.FindObject(quest.End));
        Play1();
        Ok();
        EndTurn();
        Assert.True(quest.Completed);
        Assert.Empty(Player.Exceptions);
    }

    // The crystal mine yields nothing until cleared; then a crystal every turn and its cleared icon and text.
    [Fact]
    public void MineYieldsCrystalOnceCleared()
    {
        MineWorldObject mine = (MineWorldObject)Place("Crystal Mine");
        int crystal = Game.World.Resources.Crystal;
        EndTurn();
        Assert.Equal(crystal, Game.World.Resources.Crystal);
        Visit(mine);
        Play1();
        Assert.NotNull(Player.Find("Victory!"));
        Ok();
        Assert.True(mine.Cleared);
        Assert.Equal(1, mine.Icon);
        Assert.Equal("The mine yields crystal every turn.", mine.Description);
        EndTurn();
        Assert.Equal(crystal + 1, Game.World.Resources.Crystal);
        Assert.Empty(Player.Exceptions);
    }
}
