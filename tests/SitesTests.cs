using System.Linq;
using UnityEngine;
using Xunit;

// World sites with a tabbed UI, visited by the party on the world map.
public class SitesTests
{
    // A new world with its generated site of that type, or (not on the Tiny world) one placed two tiles east of the party,
    // as generation would.
    static WorldObject Site(string type)
    {
        Play.NewWorld();
        // The generated site is used when there is one, so the test visits the same site with the
        // same stock that generation produced.
        return Game.World.Objects.FirstOrDefault(o => o.Name == type) ?? Play.Place(type);
    }

    // The Inn: Rest pays 2 G a missing HP and 3 G a missing MP and heals the party; a recruit hired joins the party.
    [Fact]
    public void InnRestsAndHires()
    {
        InnWorldObject inn = (InnWorldObject)Site("Inn");
        Party party = Game.World.Parties[0].Party;
        Creature hurt = party.Members[0], tired = party.Members[2];
        // This leaves 5 HP and 2 MP missing: 5 × 2 G + 2 × 3 G = 16 G, which matches the Rest
        // button's label.
        hurt.Stats.HP -= 5;
        tired.Stats.MP -= 2;
        Play.Visit(inn);
        Assert.NotNull(Player.Find("Will you rest at this Inn?"));
        Play.Click("Rest\n16 G");
        Assert.Equal(2000 - 16, Game.World.Resources.Gold);
        Assert.Equal(hurt.Stats.MaxHP, hurt.Stats.HP);
        Assert.Equal(tired.Stats.MaxMP, tired.Stats.MP);
        Play.Click("Recruit");
        Character recruit = inn.Recruits[0];
        // Hiring costs 750 G per total level, so gold is raised enough to hire any recruit.
        Game.World.Resources.Gold = 10000;
        Play.Click(recruit.Name);
        Play.Click("Ok");
        // Members[4] is the first free place after the four starting heroes.
        Assert.Same(recruit, party.Members[4]);
        Assert.DoesNotContain(recruit, inn.Recruits);
        Assert.Equal(10000 - 750 * recruit.TotalLevel, Game.World.Resources.Gold);
        // Running a short time lets the hire's message appear before the second Ok closes it.
        Player.RunFor(0.1f);
        Play.Click("Ok");
        Assert.True(WorldUI.Instance.enabled);
        Assert.Empty(Player.Exceptions);
    }

    // A store: Buy takes the item from the stock into the inventory for its price, Sell gives half of it back;
    // in Equip mode a bought item goes onto the chosen hero.
    [Fact]
    public void StoreBuysSellsAndEquips()
    {
        StoreWorldObject store = (StoreWorldObject)Site("Armorsmith");
        Play.Visit(store);
        // A price above 1 means half the price, rounded down by integer division, is at least 1,
        // so the sale visibly changes the gold. For example, a price of 5 gives 2 back.
        Item item = store.Inventory.First(i => i.Price > 1);
        Player.Click(Player.Controls.First(c => c.Text == GameUIEx.FormatItemName(item)).Rect.center);
        Play.Click("Buy");
        Assert.DoesNotContain(item, store.Inventory);
        Assert.Contains(item, Game.Inventory.Items);
        Assert.Equal(2000 - item.Price, Game.World.Resources.Gold);
        // The party inventory sits below the store list. Scrolling brings it into view, and Last
        // picks its row rather than the store's.
        Play.Click("Scroll Down", 2);
        Player.Click(Player.Controls.Last(c => c.Text == GameUIEx.FormatItemName(item)).Rect.center);
        Play.Click("Sell");
        Assert.DoesNotContain(item, Game.Inventory.Items);
        Assert.Equal(2000 - item.Price + item.Price / 2, Game.World.Resources.Gold);
        Play.Click("Equip");
        Character cedric = (Character)Game.World.Parties[0].Party.Members[0];
        // The first store item Cedric can wear in its own slot. If a worn item comes off, it goes
        // to the inventory, and the bought one goes straight onto Cedric.
        EquippableItem wear = store.Inventory.OfType<EquippableItem>().First(i => i.CanEquip(cedric, i.GetSlot()));
        EquippableItem worn = cedric.Equipment.GetItem(wear.GetSlot());
        Play.Click(GameUIEx.FormatItemName(wear));
        Play.Click("Buy");
        Assert.Same(wear, cedric.Equipment.GetItem(wear.GetSlot()));
        Assert.True(worn == null || Game.Inventory.Items.Contains(worn));
        Assert.DoesNotContain(wear, Game.Inventory.Items);
        Play.Click("Ok");
        Assert.True(WorldUI.Instance.enabled);
        Assert.Empty(Player.Exceptions);
    }

    // A school: a skill learned by a hero who can, for its cost; a hero who knows it cannot learn it again.
    [Fact]
    public void TrainerTeachesASkill()
    {
        Play.Visit(Site("School of Stone"));
        Play.DoubleClick("Stone Spike");
        Assert.NotNull(Player.Find("Who will learn?"));
        Play.Click("Edwin");
        Character edwin = (Character)Game.World.Parties[0].Party.Members[2];
        Assert.Contains(edwin.Skills, s => s.Name == "Stone Spike");
        // Stone Spike costs 400 G per hero taught.
        Assert.Equal(2000 - 400, Game.World.Resources.Gold);
        Play.DoubleClick("Stone Spike");
        // On the second pick, Edwin's row still sits one profile plus ProfilePadding below
        // Cedric's.
        Assert.Equal(Player.Find("Cedric").Rect.yMax + GameUI.ProfilePadding, Player.Find("Edwin").Rect.y);
        Play.Click("Edwin");
        // Choosing Edwin, who already knows the skill, charges nothing.
        Assert.Equal(2000 - 400, Game.World.Resources.Gold);
        Play.Click("Dara");
        Assert.Contains(Game.World.Parties[0].Party.Members[3].Skills, s => s.Name == "Stone Spike");
        // A second hero pays again: 2 × 400 = 800.
        Assert.Equal(2000 - 800, Game.World.Resources.Gold);
        Assert.Empty(Player.Exceptions);
    }

    // The Temple of Light: a hero taught Shield, which improves on Protect, is not taught Protect again.
    [Fact]
    public void TrainerDoesNotTeachAnImprovedSkill()
    {
        Play.Visit(Site("Temple of Light"));
        Character dara = (Character)Game.World.Parties[0].Party.Members[3];
        Play.DoubleClick("Protect");
        Play.Click("Dara");
        Play.DoubleClick("Shield");
        Play.Click("Dara");
        Assert.Contains(dara.Skills, s => s.Name == "Shield");
        Play.DoubleClick("Protect");
        Play.Click("Dara");
        Assert.DoesNotContain(dara.Skills, s => s.Name == "Protect");
        // Protect at 400 and Shield at 800 are paid, but the third pick charges nothing.
        Assert.Equal(2000 - 400 - 800, Game.World.Resources.Gold);
        Assert.Empty(Player.Exceptions);
    }

    // The Temple of Light: a skill selected stays selected when a header re-sorts the list; Ok teaches it for its cost.
    [Fact]
    public void TrainerKeepsTheSelectedSkillWhenSorted()
    {
        Play.Visit(Site("Temple of Light"));
        Play.Click("Protect");
        // "Skill" is the header that re-sorts the list. The description that follows shows Protect
        // is still the selected skill.
        Play.Click("Skill");
        Assert.NotNull(Player.Find("Raises a friend's defense."));
        // Return acts as Ok.
        Player.Key(KeyCode.Return);
        Play.Click("Dara");
        Assert.Contains(Game.World.Parties[0].Party.Members[3].Skills, s => s.Name == "Protect");
        Assert.Equal(2000 - 400, Game.World.Resources.Gold);
        Assert.Empty(Player.Exceptions);
    }

    // The Thieves' Guild: a map bought logs a treasure hunt; walking its stages puts a treasure at the last one.
    // The guild is then closed: its generic dialog says so, Ok gives the world screen back.
    [Fact]
    public void ThievesGuildSellsATreasureHunt()
    {
        WorldObject guild = Site("Thieves Guild");
        Play.Visit(guild);
        Play.DoubleClick("Buy a map for 500 Gold");
        // The map costs 500 of the starting 2000 gold.
        Assert.Equal(1500, Game.World.Resources.Gold);
        MultiStageQuest hunt = (MultiStageQuest)QuestManager.Instance.Quests.Last();
        Assert.Equal("Find the buried treasure.", hunt.Description);
        Assert.Equal(3, hunt.Stages.Count);
        Assert.True(WorldUI.Instance.enabled);
        Play.Visit(guild);
        Assert.NotNull(Player.Find("The guild is closed. Come back later."));
        Play.Click("Ok");
        // One frame lets the dialog close before the world screen is checked.
        Player.RunFrame();
        Assert.True(WorldUI.Instance.enabled);
        foreach (Quest stage in hunt.Stages)
        {
            // Ending a turn before each stage gives the party movement points to walk onto the
            // stage's end.
            Play.EndTurn();
            Play.WalkOnto(stage.End);
        }
        Assert.True(hunt.Completed);
        Assert.NotNull(Player.Find("You found the treasure!"));
        Assert.NotNull(Player.Find("A treasure chest."));
        Play.Click("Ok");
        Player.RunFrame();
        Assert.True(WorldUI.Instance.enabled);
        Assert.Empty(Player.Exceptions);
    }

    // A full party sends the hired recruit to the home town.
    [Fact]
    public void InnSendsARecruitHomeWhenThePartyIsFull()
    {
        InnWorldObject inn = (InnWorldObject)Site("Inn");
        Party party = Game.World.Parties[0].Party;
        // Places 4 and 5 are filled, so with the four starting heroes no free place is left.
        party.AddToParty(Character.CreatePlayer(ClassManager.Instance.BlankClass, 1, null, null), 4);
        party.AddToParty(Character.CreatePlayer(ClassManager.Instance.BlankClass, 1, null, null), 5);
        Play.Visit(inn);
        Play.Click("Recruit");
        Character recruit = inn.Recruits[0];
        Play.Click(recruit.Name);
        Play.Click("Ok");
        Assert.Contains(recruit, Game.World.Towns[0].Heroes);
        Assert.DoesNotContain(recruit, party.Members);
        Assert.Empty(Player.Exceptions);
    }

    // Recruits and stock are drawn anew within 15 turns.
    [Fact]
    public void InnAndStoreRefreshWithinFifteenTurns()
    {
        InnWorldObject inn = (InnWorldObject)Site("Inn");
        StoreWorldObject store = (StoreWorldObject)Play.Place("Weaponsmith", 28);
        // References are kept so NotSame proves each list was replaced, not just changed in place.
        var recruits = inn.Recruits;
        var stock = store.Inventory;
        for (int i = 0; i < 15; i++)
        {
            Game.World.NextTurn();
        }
        Assert.NotSame(recruits, inn.Recruits);
        Assert.NotSame(stock, store.Inventory);
        Assert.NotEmpty(store.Inventory);
    }
}
