using System.Linq;
using DungeonGenerator;
using UnityEngine;
using Xunit;

// Dungeon sites of the world map played through the stand-in's player API: misc dungeons, towers, quest dungeons, mines.
public class DungeonSitesTests
{
    // A new world (no world events) with a site of that type two tiles east of the party.
    static WorldObject Place(string type)
    {
        Play.NewWorld();
        // Pushing the next world event to turn 100 keeps an event dialog from holding the world
        // screen during the test.
        Game.World.NextEvent = 100;
        return Play.Place(type);
    }

    // The focus party, made level 5 and healed (a level-1 party loses to a boss), takes the last step into the goal cell
    // with the pad; a monster there is fought by clicking its button on each hero's turn.
    static void Reach(Point goal)
    {
        // Every active member is raised and healed, so a hero who is not first in line still
        // fights at full strength.
        foreach (Character c in Play.Me.GetComponent<PartyComponent>().Party.ActiveMembers)
        {
            while (c.Level < 5)
            {
                c.LevelUp(null);
            }
            c.Heal();
        }
        Play.StepInto(goal);
        // Frames run until the battle manager turns itself off. On a monster's turn nothing is
        // clicked and the frames just pass.
        for (BattleManager b = BattleManager.Instance; b.enabled; Player.RunFor(0.1f))
        {
            Creature m = b.Monsters.Find(c => c.Status == CreatureStatus.Alive);
            if (b.Current is Character)
            {
                // A monster's button is its name and its HP over MaxHP. For example, a monster
                // with 12 of 20 HP is "<name> 12/20", so the label has to be rebuilt from the live
                // stats.
                Play.Click(m.Name + " " + m.Stats.HP + "/" + m.Stats.MaxHP);
            }
        }
    }

    // The focus party's goal: the boss, else the treasure on its tower's last floor.
    static Point Goal()
    {
        Dungeon d = Dungeon.Instance;
        // The dungeon's Monsters are groups whose child transforms are the creatures. Only a child
        // named "Boss" counts as the goal.
        Transform boss = d.Monsters.SelectMany(m => m.Cast<Transform>()).FirstOrDefault(m => m.name == "Boss");
        if (boss)
        {
            return boss.GetComponent<GridTransform>().Position;
        }
        // The treasure is looked up in the focus party's own tower, which matters when two parties
        // sit in twin towers.
        int t = d.GetTowerIndex(Play.Me.Position), f = d.NumFloors - 1;
        return d.FloorToWorld(t, f, d.GetFloor(t, f).SpecialCells.Find(c => c.Type == SpecialCellType.Treasure).Location);
    }

    // Ok on the site's dialog enters; the mission is played; Exit Dungeon on the map goes back to the world map.
    static Dungeon.Loot Play1(int parties = 1)
    {
        Play.Ok();
        Assert.Equal(GameMode.Adventure, Game.CurrentMode);
        // Each party that entered is one player transform in the dungeon.
        Assert.Equal(parties, Dungeon.Instance.Players.Count);
        Reach(Goal());
        return Exit();
    }

    static Dungeon.Loot Exit()
    {
        // Exit Dungeon is offered only once the mission is complete, so this is checked before the
        // map is opened.
        Assert.True(TurnManager.Instance.GetComponent<MissionManager>().m_missionComplete);
        Dungeon.Loot loot = Dungeon.Instance.Treasure;
        Play.Click("Show Map");
        // The map needs a moment to open before its Exit Dungeon button can be clicked.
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
        Play.Visit(crypt);
        Assert.NotNull(Player.Find("An old crypt.\n\nRisk   : Moderate"));
        Dungeon.Loot loot = Play1();
        Item item = Assert.Single(loot.Items);
        Assert.NotNull(Player.Find("Victory!"));
        // The gold is 100 per level above zero. For example, a level-2 crypt gives 300.
        Assert.NotNull(Player.Find("You found:\nGold: " + 100 * (crypt.Level + 1) + "\n" + item.Name, 1));
        Assert.True(crypt.Cleared);
        // The tooltip keeps its leading newline and space.
        Assert.Equal("\n Cleared", crypt.ToolTipInfo());
        Assert.Equal(gold + 100 * (crypt.Level + 1), Game.World.Resources.Gold);
        Assert.Equal(items + 1, Game.Inventory.Count);
        Play.Ok();
        Assert.True(WorldUI.Instance.enabled);
        Assert.Empty(Player.Exceptions);
    }

    // Twin towers: one party cannot enter (Ok gives the map back); Arrange Party makes a second party on the tile;
    // both enter, one a tower; Next Party shows the other tower's party, which finds its treasure.
    [Fact]
    public void TwinTowersTakeTwoParties()
    {
        DungeonWorldObject towers = (DungeonWorldObject)Place("TwinTowers");
        Play.Visit(towers);
        // Controls without text give null, which the comparison with true turns into false.
        Assert.Contains(Player.Controls, c => c.Text?.EndsWith("You need 2 parties to enter") == true);
        Play.Ok();
        Assert.True(WorldUI.Instance.enabled);
        Play.NewParty();
        Play.Click("Nessa");
        // Nessa and Dara go to the new party, as the member check after Next Party confirms.
        Play.Click("Move", 3);
        Play.Click("Dara");
        Play.Click("Move", 4);
        Play.Ok();
        Play.ClickTile(towers.Position);
        // With two parties on the tile, the click lists the parties and the site, and the site's
        // button is the one chosen.
        Play.Click("TwinTowers");
        Player.RunFrame();
        Play.Ok();
        Dungeon d = Dungeon.Instance;
        Assert.Equal(2, d.NumTowers);
        // The entering party starts in tower 0. Next Party moves the focus to the party in tower
        // 1.
        Assert.Equal(0, d.GetTowerIndex(Play.Me.Position));
        Play.Click("Next Party");
        Assert.Equal(1, d.GetTowerIndex(Play.Me.Position));
        Assert.Equal(new[] { "Nessa", "Dara" }, Play.Me.GetComponent<PartyComponent>().Party.ActiveMembers.Select(c => c.Name));
        Reach(Goal());
        Exit();
        Assert.NotNull(Player.Find("Victory!"));
        Assert.True(towers.Cleared);
        // Leaving the dungeon puts both parties back on the towers' tile.
        Assert.All(Game.World.Parties, p => Assert.Equal(towers.Position, p.Position));
        Assert.Empty(Player.Exceptions);
    }

    // The bandits' cave of a quest event, played, completes its quest.
    [Fact]
    public void QuestEventsCavePlayedCompletesTheQuest()
    {
        Play.NewWorld();
        Game.World.NextEvent = 100;
        Play.OpenEvent("Bandits");
        Play.Choose("Hunt them down");
        Play.Ok();
        // The quest just accepted is the last one in the manager's list.
        Quest quest = QuestManager.Instance.Quests.Last();
        Play.Visit(Game.World.FindObject(quest.End));
        Play1();
        Play.Ok();
        // The quest is only marked completed when the turn ends.
        Play.EndTurn();
        Assert.True(quest.Completed);
        Assert.Empty(Player.Exceptions);
    }

    // The crystal mine yields nothing until cleared; then a crystal every turn and its cleared icon and text.
    [Fact]
    public void MineYieldsCrystalOnceCleared()
    {
        MineWorldObject mine = (MineWorldObject)Place("Crystal Mine");
        int crystal = Game.World.Resources.Crystal;
        // An uncleared mine adds no crystal at the end of a turn.
        Play.EndTurn();
        Assert.Equal(crystal, Game.World.Resources.Crystal);
        Play.Visit(mine);
        Play1();
        Assert.NotNull(Player.Find("Victory!"));
        Play.Ok();
        Assert.True(mine.Cleared);
        // Icon 1 is the cleared mine's icon.
        Assert.Equal(1, mine.Icon);
        Assert.Equal("The mine yields crystal every turn.", mine.Description);
        Play.EndTurn();
        Assert.Equal(crystal + 1, Game.World.Resources.Crystal);
        Assert.Empty(Player.Exceptions);
    }
}
