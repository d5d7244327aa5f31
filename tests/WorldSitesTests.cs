using System.Linq;
using UnityEngine;
using Xunit;

// World sites without a tabbed UI: treasure, quest givers, monsters, world events, outposts.
public class WorldSitesTests
{
    // The cottage offers a quest: Ok logs it and places its cave; the cave cleared (as the map's Exit Dungeon ends it),
    // the next turn completes the quest; back at the cottage the reward is paid; idle, it offers again after 12 to 24 turns.
    [Fact]
    public void QuestGiverGivesAQuestAndPaysTheReward()
    {
        Play.NewWorld();
        // Pushes NextEvent to 100 so no world event comes up in the turns below.
        Game.World.NextEvent = 100;
        QuestWorldObject cottage = (QuestWorldObject)Play.Place("Cottage");
        Play.Visit(cottage);
        Assert.NotNull(Player.Find("We need help! Goblins raid us from a cave nearby. Will you clear it?"));
        Play.Ok();
        Assert.True(WorldUI.Instance.enabled);
        Quest quest = QuestManager.Instance.Quests.Last();
        Assert.Equal("Clear the goblin cave.", quest.Description);
        Assert.Equal(cottage.Position, quest.Start);
        DungeonWorldObject cave = (DungeonWorldObject)Game.World.FindObject(quest.End);
        Assert.Equal("Cave", cave.Name);
        // A DestroyOnExit cave leaves the map once it is exited.
        Assert.True(cave.DestroyOnExit);
        Assert.Equal(1, cave.Level);    // the party's average level

        Play.Visit(cave);
        Play.Ok();
        Assert.Equal(GameMode.Adventure, Game.CurrentMode);
        Play.Complete();
        Assert.True(cave.Cleared);
        Assert.Null(Game.World.FindObject(quest.End));
        // Clearing the cave is not enough; the quest completes only at the next turn.
        Play.EndTurn();
        Assert.True(quest.Completed);
        Assert.Equal("The cottagers wait to reward you.", cottage.Description);

        int gold = Game.World.Resources.Gold, items = Game.Inventory.Count;
        Play.Visit(cottage);
        Assert.NotNull(Player.Find("You saved us! Take this.", 1));
        Play.Ok();
        Assert.Equal(gold + 200, Game.World.Resources.Gold);
        Assert.Equal(items + 1, Game.Inventory.Count);
        Assert.DoesNotContain(quest, QuestManager.Instance.Quests);
        // Icon 1 marks the idle cottage.
        Assert.Equal(1, cottage.Icon);
        Assert.Equal("Thank you again.", cottage.Description);
        for (int i = 0; i < 12; i++)
        {
            Game.World.NextTurn();
        }
        Assert.Equal(1, cottage.Icon);
        // The new offer must come between turn 12 and turn 24; the bound of 26 gives a little
        // slack.
        for (int i = 12; i < 26 && cottage.Icon == 1; i++)
        {
            Game.World.NextTurn();
        }
        Assert.Equal("The cottagers need help.", cottage.Description);
        Assert.Empty(Player.Exceptions);
    }

    // A chest stopped on gives gold and an item (its bonus adjusted once for the Good item quality), a crystal heap
    // gives crystal; both are gone, Ok gives the map back.
    [Fact]
    public void TreasureAndCrystalArePickedUp()
    {
        Play.NewWorld();
        World w = Game.World;
        // Item quality 1.25 is what adjusts the chest item's bonus.
        Game.Difficulty.ItemQuality = 1.25f;
        TreasureWorldObject chest = (TreasureWorldObject)Play.Place("Treasure");
        int gold = w.Resources.Gold, items = Game.Inventory.Count;
        Random.seed = 7;    // a roll that gave +4 adjusted twice
        Play.WalkOnto(chest.Position);
        Assert.InRange(Game.Inventory.Last().Quality, 0, 3);
        Assert.NotNull(Player.Find("A treasure chest.\n\nYou found:", 1));
        // Gold is 100 per quality step plus 100: quality 2 gives 300.
        Assert.Equal(gold + 100 * (chest.Quality + 1), w.Resources.Gold);
        Assert.Equal(items + 1, Game.Inventory.Count);
        Assert.Equal(1, Game.Stats.TreasureFound);
        Assert.Null(w.FindObject(chest.Position));
        Play.Ok();
        Assert.True(WorldUI.Instance.enabled);

        int crystal = w.Resources.Crystal;
        TreasureWorldObject heap = (TreasureWorldObject)Play.Place("Crystal", 29);
        Play.WalkOnto(heap.Position);
        Play.Ok();
        // Integer division: quality 9 gives 1 + 2 = 3 crystal.
        Assert.Equal(crystal + 1 + heap.Quality / 4, w.Resources.Crystal);
        Assert.Empty(Player.Exceptions);
    }

    // Goblins walk to an allied outpost and besiege it: alerts, then gold is taken, the alliance falls to Friendly
    // and the outpost is lost; the goblins leave the map.
    [Fact]
    public void MonstersBesiegeAnOutpost()
    {
        Play.NewWorld();
        World w = Game.World;
        w.NextEvent = 100;
        CapturableTown outpost = w.Towns.OfType<CapturableTown>().First();
        // At 60 the outpost is allied and owned; the siege leaves it at 50, which is Friendly and
        // not owned.
        outpost.AdjustAllianceDirect(60);
        Assert.True(outpost.Owned);
        // An empty tile of terrain 1 to 6, three away, so the goblins have to walk.
        Point p = w.Terrain.TileLocations.First(q => q.Distance(outpost.Position) == 3 && w.Terrain[q] is > 0 and < 7 && w.FindObject(q) == null);
        MonsterWorldObject goblins = (MonsterWorldObject)w.AddObject(WorldObject.CreateObject(WorldObjectType.FindType("Goblins"), p));
        int gold = w.Resources.Gold;
        var alerts = new System.Collections.Generic.List<string>();
        // Forty turns bound the siege; the loop stops once the goblins are gone.
        for (int i = 0; i < 40 && goblins.Alive; i++)
        {
            w.NextTurn();
            alerts.AddRange(w.Events.OfType<NotificationWorldEvent>().Select(e => e.Message));
        }
        Assert.False(goblins.Alive);
        Assert.DoesNotContain(goblins, w.Objects);
        // Alerts repeat from turn to turn, so only their distinct order is checked.
        Assert.Equal(new[] { "You are under attack!", "Defenses are weakening!", "Your defenses have been breached!" }, alerts.Distinct());
        Assert.True(w.Resources.Gold < gold);
        Assert.Equal(50, outpost.Alliance);
        Assert.Equal(TownAllianceLevel.Friendly, CapturableTown.GetAllianceLevel(outpost.Alliance));
        Assert.False(outpost.Owned);
        Assert.Empty(Player.Exceptions);
    }

    // A party of two level-1 heroes: the tooltip and the goblins' dialog tell the same risk; Cancel gives the map back.
    [Fact]
    public void MonsterRiskIsTheSameInTooltipAndDialog()
    {
        Play.NewWorld();
        // The second argument gives the party two heroes.
        WorldParty wp = Play.AddParty(new Point(26, 23), 2);
        WorldObject goblins = Play.Place("Goblins");
        Play.ClickTile(wp.Position);
        Play.Hover(goblins.Position);
        Assert.NotNull(Player.Find("Goblins\n Lv 1\n Risk: Moderate"));
        Play.Visit(goblins, wp);
        Assert.Contains(Player.Controls, c => c.Text?.EndsWith("Risk   : Moderate") == true);
        Play.Click("Cancel");
        // The dialog's close takes a moment before the map takes input.
        Player.RunFor(0.1f);
        Assert.True(WorldUI.Instance.enabled);
        Assert.True(goblins.Alive);
        Assert.Empty(Player.Exceptions);
    }

    // Two outposts quarrel: siding with the first raises it and lowers the others; the tooltip shows the new mood.
    [Fact]
    public void TownEventChangesAlliances()
    {
        Play.NewWorld();
        World w = Game.World;
        CapturableTown[] outposts = w.Towns.OfType<CapturableTown>().ToArray();
        Play.OpenEvent("Border Dispute");
        Assert.NotNull(Player.Find(outposts[0].Name + " and " + outposts[1].Name + " both claim a spring between them and ask you to judge."));
        Play.Choose("Side with " + outposts[0].Name);
        Assert.NotNull(Player.Find(outposts[0].Name + " cheers. " + outposts[1].Name + " will remember.", 1));
        Play.Ok();
        // Siding gives +20 to the chosen outpost and −20 to every other outpost.
        Assert.Equal(20, outposts[0].Alliance);
        Assert.All(outposts.Skip(1), t => Assert.Equal(-20, t.Alliance));
        w.RemoveShroud(outposts[0].Position, 1, false);
        WorldUI.Instance.SetView(outposts[0].Position);
        Play.Hover(outposts[0].Position);
        Assert.NotNull(Player.Find(outposts[0].Name + "\n Town is Friendly"));
        Assert.Empty(Player.Exceptions);
    }

    // Hunting the bandits brings fame, places their cave away from the town and logs the quest to clear it.
    [Fact]
    public void QuestEventPlacesADungeonAndLogsItsQuest()
    {
        Play.NewWorld();
        Play.OpenEvent("Bandits");
        Play.Choose("Hunt them down");
        Play.Ok();
        Assert.Null(UIManager.CurrentDialog);
        Assert.Equal(5, Game.Fame);
        Quest quest = QuestManager.Instance.Quests.Last();
        Assert.Equal("Clear the bandits' cave.", quest.Description);
        DungeonWorldObject cave = (DungeonWorldObject)Game.World.FindObject(quest.End);
        Assert.Equal("Cave", cave.Name);
        Assert.Equal(1, cave.Level);
        Assert.True(cave.DestroyOnExit);
        Assert.Empty(Player.Exceptions);
    }

    // Hunting every gang places a cave for each phase of its quest; seeking their loot lays out the treasure hunt's stages from the
    // home town, each from the last; the Quest Log lists both. Walking the stages leaves a treasure at the last one, which pays.
    [Fact]
    public void QuestEventsPlacePhasesAndTreasureStages()
    {
        Play.NewWorld();
        Play.OpenEvent("Bandits");
        Play.Choose("Hunt down every gang");
        Play.Ok();
        Play.OpenEvent("Bandits");
        Play.Choose("Seek their loot");
        Play.Ok();
        MultiPhaseQuest gangs = (MultiPhaseQuest)QuestManager.Instance.Quests[1];
        // The two phases each point at a cave of their own.
        Assert.Equal(2, gangs.Phases.Select(p => Game.World.FindObject(p.End)).OfType<DungeonWorldObject>().Distinct().Count());
        Play.Click("Quest Log");
        Assert.NotNull(Player.Find("Clear the bandits' caves."));
        Assert.NotNull(Player.Find("Find the Bandit Treasure."));
        Play.Ok();
        Point from = Game.World.Towns[0].Position;
        int gold = Game.World.Resources.Gold;
        // The first stage starts at the home town, and each later stage starts where the last one
        // ended.
        foreach (Quest stage in ((MultiStageQuest)QuestManager.Instance.Quests[2]).Stages)
        {
            Assert.Equal(from, stage.Start);
            Assert.NotEqual(from, stage.End);
            from = stage.End;
            Play.EndTurn();
            Play.WalkOnto(stage.End);
        }
        Assert.NotNull(Player.Find("You found the treasure!"));
        Assert.NotNull(Player.Find("A treasure chest."));
        Assert.True(Game.World.Resources.Gold > gold);
        Assert.Empty(Player.Exceptions);
    }

    // Asking the refugees for payment brings the item their answer names into the inventory; the stranger asked to serve the
    // land volunteers: he waits in the home town, for nothing.
    [Fact]
    public void EventsGiveAnItemAndAVolunteer()
    {
        Play.NewWorld();
        World w = Game.World;
        Play.OpenEvent("Refugees");
        Play.Choose("Ask for payment");
        string shown = Player.Find("They hand over").Text.Split('\n').Last();
        // Counting StackCount + 1 per entry shows the gain even when the item joins an existing
        // stack.
        int count = Game.Inventory.Items.Sum(i => i.StackCount + 1);
        Play.Ok();
        Assert.Equal(count + 1, Game.Inventory.Items.Sum(i => i.StackCount + 1));
        Assert.Contains(Game.Inventory.Items, i => shown.Contains(i.Name));
        int gold = w.Resources.Gold;
        Play.OpenEvent("Stranger");
        Play.Choose("Ask him to serve the land");
        Play.Ok();
        Assert.Single(w.Towns[0].Heroes, h => h != null);
        // The volunteer costs nothing.
        Assert.Equal(gold, w.Resources.Gold);
        Assert.Empty(Player.Exceptions);
    }

    // Hiring the hooded stranger pays his price once and puts him in the home town.
    [Fact]
    public void RecruitEventHiresAndPaysOnce()
    {
        Play.NewWorld();
        World w = Game.World;
        Play.OpenEvent("Stranger");
        GUIControl row = Player.Find("Hire him (Gold: ");
        // "Hire him (Gold: 300)" splits to "300)", and the trim leaves 300.
        int cost = int.Parse(row.Text.Split(": ")[1].TrimEnd(')'));
        Play.Choose(row.Text);
        Assert.IsType<PlayerRecruitUI>(UIManager.CurrentDialog);
        Play.Ok();
        // The new world's gold is taken as 2000, so the price is taken exactly once.
        Assert.Equal(2000 - cost, w.Resources.Gold);
        Assert.Single(w.Towns[0].Heroes, h => h != null);
        Assert.Null(UIManager.CurrentDialog);
        Assert.Empty(Player.Exceptions);
    }
}
