using System.Linq;
using UnityEngine;
using Xunit;

// View Party: the party HUD in World mode with the character sheet, skill and item use, Arrange Party.
public class ViewPartyTests
{
    static Party Open()
    {
        Play.NewWorld();
        Player.Key(KeyCode.Alpha1);     // selects the party
        Player.Key(KeyCode.Alpha1);     // opens it
        return Game.World.Parties[0].Party;
    }

    static GUIControl Label(string text)
    {
        // Only labels are matched, so a button with the same text is not picked up.
        return Player.Controls.First(c => c.Kind == GUIControlKind.Label && c.Text == text);
    }

    // The character sheet's four tabs show the first hero's equipment, stats, skills and info; on the Skills tab a click on
    // a right-hand portrait shows that hero's skills, and a skill's description below them.
    [Fact]
    public void TheSheetShowsItsFourTabs()
    {
        Open();
        Play.Click("Equip");
        Assert.NotNull(Player.Find("Sort by quality"));
        Play.Click("Inventory");
        Assert.NotNull(Player.Find("Lv 1 Fighter"));
        Play.Click("Skills");
        Assert.NotNull(Player.Find("Bezerk"));
        Play.Click("Dara");
        Play.Click("Heal");
        // The skill description is the screen's only TextArea.
        Assert.StartsWith("Heal\nHeals a friend.\nMP: ", Player.Controls.Single(c => c.Kind == GUIControlKind.TextArea).Text);
        Play.Click("Info");
        Assert.NotNull(Player.Find("Value"));
        Assert.Empty(Player.Exceptions);
    }

    // Pick the weapon slot and an item: the preview shows the ATK change; a double click swaps, another unequips.
    [Fact]
    public void DoubleClicksEquipAndUnequip()
    {
        Creature hero = Open().Members[0];
        Item sword = ItemGenerator.GenerateItem("Long Sword");
        Game.Inventory.Add(sword);
        Item old = hero.Equipment.GetItem(EquipmentSlots.MainHand);
        Play.Click("Equip");
        // Clicking the equipped weapon picks the main-hand slot for the preview.
        Play.Click(old.Name);
        Player.ClickControl(Label(sword.Name));
        Assert.NotNull(Player.Find("+4"));
        Player.DoubleClick(Label(sword.Name).Rect.center);
        Assert.Same(sword, hero.Equipment.GetItem(EquipmentSlots.MainHand));
        Assert.Contains(old, Game.Inventory.Items);
        // The sword is now worn, so a double click on it takes it off and puts it back in the
        // inventory.
        Player.DoubleClick(Label(sword.Name).Rect.center);
        Assert.Null(hero.Equipment.GetItem(EquipmentSlots.MainHand));
        Assert.Contains(sword, Game.Inventory.Items);
        Assert.Empty(Player.Exceptions);
    }

    // ATK and DEF put the strongest first; Sort orders by price, most costly first, then the other way.
    [Fact]
    public void TheSortsOrderTheInventory()
    {
        Open();
        foreach (string name in new[] { "Dagger", "Iron Helm", "Long Sword", "Leather Boots" })
        {
            Game.Inventory.Add(ItemGenerator.GenerateItem(name));
        }
        Play.Click("Equip");
        string[] firsts = new[] { "Sort by attack", "Sort by defense", "Sort by quality", "Sort by quality" }.Select(s =>
        {
            Play.Click(s);
            // The label at y 158 is the first row of the list.
            return Player.Controls.First(c => c.Kind == GUIControlKind.Label && c.Rect.y == 158).Text;
        }).ToArray();
        // Clicking Sort by quality twice reverses the order: the costliest item first, then the
        // cheapest.
        Assert.Equal(new[] { "Long Sword", "Iron Helm", "Long Sword", "Leather Boots" }, firsts);
        Assert.Empty(Player.Exceptions);
    }

    // Dara casts Heal on wounded Edwin: she pays its MP, he gets HP back.
    [Fact]
    public void ASkillHealsTheChosenFriend()
    {
        Party party = Open();
        Creature edwin = party.Members[2], dara = party.Members[3];
        edwin.Stats.HP = 1;
        Play.Click("Dara");
        Play.Click("Skill");
        Player.DoubleClick(Label("Heal").Rect.center);
        Assert.NotNull(Player.Find("Heal: Choose Target"));
        Play.Click("Edwin");
        Assert.Equal(edwin.Stats.MaxHP, edwin.Stats.HP);
        // Heal costs 3 MP.
        Assert.Equal(dara.Stats.MaxMP - 3, dara.Stats.MP);
        Assert.Empty(Player.Exceptions);
    }

    // A Healing Vial used on Nessa heals her and leaves the bag.
    [Fact]
    public void AnItemIsUsedOnTheChosenFriend()
    {
        Creature nessa = Open().Members[1];
        nessa.Stats.HP = 1;
        Play.Click("Item");
        Player.DoubleClick(Label("Healing Vial x3").Rect.center);
        Play.Click("Nessa");
        Assert.True(nessa.Stats.HP > 1);
        Assert.Equal(1, Game.Inventory.Items.Single(i => i.BaseName == "Healing Vial").StackCount);
        Assert.Empty(Player.Exceptions);
    }

    // Auto Heal casts Heal on every wounded member until all are healed.
    [Fact]
    public void AutoHealHealsEveryWoundedMember()
    {
        Party party = Open();
        party.Members[0].Stats.HP = 1;
        party.Members[2].Stats.HP = 1;
        Play.Click("Dara");
        Play.Click("Skill");
        Play.Click("Auto Heal");
        Assert.All(party.LivingMembers, c => Assert.Equal(c.Stats.MaxHP, c.Stats.HP));
        Assert.Empty(Player.Exceptions);
    }

    // In World mode Arrange Party closes the HUD and opens Manage Parties for the parties on the tile;
    // its empty places read "Move" while a hero is picked, the town screen's do not.
    [Fact]
    public void ArrangePartyOpensManageParties()
    {
        Open();
        Play.Click("Arrange Party");
        Assert.IsType<ManagePartyUI>(UIManager.CurrentDialog);
        // Arrange Party closes the HUD rather than opening over it.
        Assert.Empty(Object.FindObjectsOfType(typeof(PlayerHud)));
        Play.Click("Cedric");
        Assert.Contains(Player.Controls, c => c.Tooltip == "Move");
        Play.Ok();
        Play.Click("Town");
        Player.RunFrame();
        // The town screen's Manage Parties never marks its empty places "Move".
        Assert.DoesNotContain(Player.Controls, c => c.Tooltip == "Move");
        Assert.Empty(Player.Exceptions);
    }
}
