using System.Linq;
using UnityEngine;
using Xunit;

// The town screen and its buildings, played through the stand-in's player API.
public class TownTests
{
    static Town Home
    {
        get { return Game.World.Towns[0]; }
    }

    // A new world with gold and crystal to spend, the home town's screen open.
    static void OpenTown(int gold = 10000)
    {
        Play.NewWorld();
        // The generated resources are replaced so every test starts with the same amounts. The 10
        // crystal covers buildings that cost crystal.
        Game.World.Resources = new TownResources { Gold = gold, Crystal = 10 };
        Play.Click("Town");
        // One frame lets the town screen open before its buttons are looked up.
        Player.RunFrame();
    }

    static void Build(string name)
    {
        BuildingType type = BuildingType.Find(name);
        // The button's label is built from the name and cost, for example "Farm 500 G 0 C".
        Play.Click(name + " " + type.Cost.Gold + " G " + type.Cost.Crystal + " C");
    }

    // Builds it and enters its screen.
    static void Enter(string name)
    {
        Build(name);
        Play.Click("Enter");
        Player.RunFrame();
    }

    // The side bar's town button opens the screen; a building is built on a lot, raised (pegasus stables: the party flies), and Ok gives the world back.
    // With three parties in the town, a row of buttons shows one at a time, clear of Equip Party.
    [Fact]
    public void BuildRaiseAndCloseTheTown()
    {
        OpenTown();
        // Two added parties plus the starting one make three in the town, and each added party has
        // six members, so Members[5] is the last one.
        Play.AddParty(Home.Position, 6);
        WorldParty third = Play.AddParty(Home.Position, 6);
        Player.RunFrame();
        Play.Click("Party 3");
        Assert.NotNull(Player.Find(third.Party.Members[5].Name));
        Assert.Same(Home, TownUI.Town);
        Build("Stables");
        // Buildings[1] is the building just built.
        Building stables = Home.Buildings[1];
        Assert.IsType<BuildingStables>(stables);
        Assert.Equal(FlowController.Instance.WorldTextures.FindAnimationIndex("stables"), Home.Proxies[0].WorldIcon);
        Play.Click("Raise Level 1000 G 0 C");
        // One raise is not enough for pegasus stables; the second, reaching level 2, is.
        Assert.False(BuildingStables.HasPegasusStables);
        Play.Click("Raise Level 1000 G 0 C");
        Assert.Equal(2, stables.Level);
        Assert.True(BuildingStables.HasPegasusStables);
        Assert.Equal("partyw_0", Game.World.Parties[0].Icon.Name);
        // The balance works out as 10000 less the stables and two raises of 1000 G each, so the
        // stables cost 1000 G here.
        Assert.Equal(7000, Game.World.Resources.Gold);
        // No raise is offered past level 2.
        Assert.Null(Player.Find("Raise Level 1000 G 0 C"));
        Play.Click("Equip Party");
        Player.RunFrame();
        Assert.IsType<EquipPartyUI>(UIManager.CurrentDialog);
        // The first Ok closes Equip Party and the second closes the town screen.
        Play.Ok();
        Play.Ok();
        Assert.True(WorldUI.Instance.enabled);
        Assert.Null(WorldUI.Instance.SelectedObject);
        Assert.Empty(Player.Exceptions);
    }

    // A hero leaves the party for the town; when the last one leaves the party is gone, and a town hero forms a new one (no moves left).
    [Fact]
    public void HeroesLeaveAndJoinPartiesInTheTown()
    {
        OpenTown();
        string[] names = Game.World.Parties[0].Party.ActiveMembers.Select(c => c.Name).ToArray();
        // Clicking a party hero sends them to the town, and clicking them again brings them back
        // to the party's first place.
        Play.Click(names[0]);
        Assert.Contains(Home.Heroes, h => h != null && h.Name == names[0]);
        Play.Click(names[0]);
        Assert.Equal(names[0], Game.World.Parties[0].Party.Members[0].Name);
        // Each hero leaves in turn, so the last one leaving ends the party.
        foreach (string name in names)
        {
            Play.Click(name);
        }
        Assert.Empty(Game.World.Parties);
        // A town hero forms a new party at the town, with no movement points left.
        Play.Click(names[2]);
        Assert.Equal(names[2], Assert.Single(Game.World.Parties).Party.Leader.Name);
        Assert.Equal(0, Game.World.Parties[0].MovementPoints);
        Assert.Equal(Home.Position, Game.World.Parties[0].Position);
        Assert.Empty(Player.Exceptions);
    }

    // The first party is disbanded, Dara's split party stays: Equip Party's Next Hero in Party finds her alone in it.
    [Fact]
    public void NextHeroInPartyAfterASplit()
    {
        OpenTown();
        Play.Split(Home.Position);
        // With these three gone, the first party is disbanded and only Dara's split party remains.
        Play.Click("Cedric");
        Play.Click("Nessa");
        Play.Click("Edwin");
        Play.Click("Equip Party");
        Player.RunFrame();
        // Next Hero in Party must not throw when the party holds one hero.
        Play.Click("Next Hero in Party");
        Player.RunFrame();
        Assert.Empty(Player.Exceptions);
    }

    // The farm tells what it gives, and each turn every party gets two more movement points.
    [Fact]
    public void TheFarmFeedsThePartiesEachTurn()
    {
        OpenTown();
        Enter("Farm");
        Assert.NotNull(Player.Find(BuildingType.Find("Farm").Description));
        // The first Ok closes the farm screen and the second closes the town screen.
        Play.Ok();
        Play.Ok();
        Play.Click("End Turn");
        Player.RunFor(2);
        WorldParty party = Game.World.Parties[0];
        // The farm adds 2 to the party's full movement points.
        Assert.Equal(party.MaxMovementPoints + 2, party.MovementPoints);
        Assert.Empty(Player.Exceptions);
    }

    // The stables send a party of the town to an owned outpost for 50 G a tile less 10% for stables of level 0.
    [Fact]
    public void StablesFlyAPartyToAnOwnedTown()
    {
        Play.NewWorld();
        CapturableTown outpost = Game.World.Towns.OfType<CapturableTown>().First();
        // An alliance of 100 makes the outpost owned, so the stables offer it.
        outpost.AdjustAllianceDirect(100);
        Game.World.Resources = new TownResources { Gold = 10000 };
        Play.Click("Town");
        Player.RunFrame();
        Enter("Stables");
        Play.Click(outpost.Name);
        Player.RunFor(0.1f);
        Assert.Equal(outpost.Position, Game.World.Parties[0].Position);
        // The 9000 is 10000 less the 1000 G stables. Each tile costs 50 G less 10%, which is 45,
        // so 10 tiles cost 450 G.
        Assert.Equal(9000 - Home.Position.Distance(outpost.Position) * 45, Game.World.Resources.Gold);
        Assert.Equal(0, Game.World.Parties[0].MovementPoints);
        Assert.Empty(Player.Exceptions);
    }

    // With no party in the town there is no one to send: the towns cannot be chosen.
    [Fact]
    public void StablesWithoutAPartySendNoOne()
    {
        Play.NewWorld();
        Game.World.Towns.OfType<CapturableTown>().First().AdjustAllianceDirect(100);
        // The party is moved off the home town, leaving no one there to send.
        Game.World.MoveTo(Game.World.Parties[0], new Point(25, 25));
        Game.World.Resources = new TownResources { Gold = 10000 };
        Play.Click("Town");
        Player.RunFrame();
        Enter("Stables");
        Play.Click(Game.World.Towns.OfType<CapturableTown>().First().Name);
        // Only the stables were paid for, because choosing the outpost does nothing.
        Assert.Equal(9000, Game.World.Resources.Gold);
        Assert.Empty(Player.Exceptions);
    }

    // The golem factory builds a golem who waits in the home town.
    [Fact]
    public void TheGolemFactoryBuildsAGolem()
    {
        OpenTown();
        Build("Golem Factory");
        Play.Click("Enter");
        Player.RunFor(0.1f);
        Play.Ok();
        Character golem = Assert.Single(Home.Heroes, h => h != null);
        Assert.Equal("Golem", golem.Class.Name);
        // The factory costs 2000 G and the golem 1000 G.
        Assert.Equal(10000 - 2000 - 1000, Game.World.Resources.Gold);
        Assert.NotNull(Player.Find("Golem Created"));
        Assert.Empty(Player.Exceptions);
    }

    // Upgrading a golem: a bought attribute point is undone by Cancel.
    [Fact]
    public void CancelRestoresAnUpgradedGolem()
    {
        OpenTown();
        Build("Golem Factory");
        Play.Click("Enter");
        Player.RunFor(0.1f);
        Play.Ok();
        Play.Ok();
        Character golem = Home.Heroes.First(h => h != null);
        Play.Click("Enter");
        Player.RunFor(0.1f);
        Play.Click(golem.Name);
        Player.Click(new Vector2(118, 100));
        Assert.Equal(2, golem.BaseAttributes.GetAttribute(Attribute.Strength));
        Play.Click("Cancel");
        // Cancel takes the bought point back, returning Strength from 2 to 1.
        Assert.Equal(1, golem.BaseAttributes.GetAttribute(Attribute.Strength));
        Assert.Empty(Player.Exceptions);
    }

    // Shield improves on Protect: offered only to a golem that knows Protect, it replaces it (and its price), and Protect is
    // neither known nor offered again.
    [Fact]
    public void TheGolemFactoryUpgradesASkill()
    {
        OpenTown();
        Enter("Golem Factory");
        Play.Click("Skills");
        // Shield is not offered until a golem knows Protect.
        Assert.Null(Player.Find("Shield"));
        Play.DoubleClick("Protect");
        Play.DoubleClick("Shield");
        Assert.Null(Player.Find("Protect"));
        Play.Ok();
        Character golem = Home.Heroes.First(h => h != null);
        Assert.Contains(golem.Skills, s => s.Name == "Shield");
        // The total is 10000 less the 2000 G factory, the 1000 G golem and 1000 G for the skills.
        Assert.Equal(10000 - 2000 - 1000 - 1000, Game.World.Resources.Gold);
        Assert.Empty(Player.Exceptions);
    }

    // A party in its town: a click on the town's tile offers the town, which opens its screen.
    [Fact]
    public void APartyInTheTownOpensIt()
    {
        Play.NewWorld();
        // The first click selects the party and the second offers the town on its tile.
        Play.ClickTile(Home.Position);
        Play.ClickTile(Home.Position);
        Play.Click(Home.Name);
        Player.RunFrame();
        Assert.IsType<TownUI>(UIManager.CurrentDialog);
        Play.Ok();
        Assert.True(WorldUI.Instance.enabled);
        Assert.Empty(Player.Exceptions);
    }

    // An owned outpost opens the same screen from its side bar button.
    [Fact]
    public void AnOwnedOutpostOpensTheTownScreen()
    {
        Play.NewWorld();
        CapturableTown outpost = Game.World.Towns.OfType<CapturableTown>().First();
        outpost.AdjustAllianceDirect(100);
        Player.RunFrame();
        Play.Click(outpost.Name);
        Player.RunFrame();
        Assert.Same(outpost, TownUI.Town);
        // The Farm button shows the outpost's screen offers building.
        Assert.NotNull(Player.Find("Farm 500 G 0 C"));
        Assert.Empty(Player.Exceptions);
    }
    // The town's market buys from its own stock and sells, with no Equip mode; Ok gives the town screen back.
    [Fact]
    public void TheMarketBuysAndSellsWithoutEquip()
    {
        OpenTown();
        Enter("Market");
        // The market is the building just built, at Buildings[1].
        Item item = ((BuildingMarket)Home.Buildings[1]).Inventory[0];
        Player.Click(Player.Controls.First(c => c.Text == GameUIEx.FormatItemName(item)).Rect.center);
        Play.Click("Buy");
        Assert.Contains(item, Game.Inventory.Items);
        Play.Click("Scroll Down", 2);
        Player.Click(Player.Controls.Last(c => c.Text == GameUIEx.FormatItemName(item)).Rect.center);
        Play.Click("Sell");
        Assert.DoesNotContain(item, Game.Inventory.Items);
        // The 9000 is 10000 less the 1000 G market. Half of the item's price, rounded down, comes
        // back on the sale.
        Assert.Equal(9000 - item.Price + item.Price / 2, Game.World.Resources.Gold);
        Assert.Null(Player.Find("Equip"));
        Play.Ok();
        Assert.IsType<TownUI>(UIManager.CurrentDialog);
        Assert.Empty(Player.Exceptions);
    }

    // The barracks' trial offers the heroes waiting in the town.
    [Fact]
    public void TheBarracksTrialListsTheTownsHeroes()
    {
        OpenTown();
        Character cedric = (Character)Game.World.Parties[0].Party.Members[0];
        while (cedric.Level < 5)
        {
            cedric.LevelUp(null);
        }
        // Cedric leaves the party for the town so that the trial has a hero to list.
        Play.Click("Cedric");
        Enter("Barracks");
        Assert.Contains(cedric, Home.Heroes);
        Assert.NotNull(Player.Find("Cedric"));
        Assert.NotNull(Player.Find("Choose a hero."));
        Assert.Empty(Player.Exceptions);
    }
}
