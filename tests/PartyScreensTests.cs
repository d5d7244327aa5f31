using UnityEngine;
using Xunit;

// The party screens: the town's Equip Party, the dungeon party HUD's menu.
public class PartyScreensTests
{
    /// <summary>
    /// A new world's home town; returns the first party, whose members the tests change.
    /// </summary>
    static Party OpenTown()
    {
        Play.NewWorld();
        Play.Click("Town");
        Player.RunFrame();
        return Game.World.Parties[0].Party;
    }

    static void EquipParty()
    {
        Play.Click("Equip Party");
        Player.RunFrame();
    }

    // Next Hero in Party passes over a dead member: from Cedric past dead Nessa to Edwin.
    [Fact]
    public void NextHeroInPartySkipsTheDead()
    {
        Party party = OpenTown();
        // Nessa is marked dead before the screen opens, so the screen sees her as dead.
        party.Members[1].Status = CreatureStatus.Dead;
        EquipParty();
        Play.Click("Next Hero in Party");
        Player.RunFrame();
        // Members[2] is Edwin: the dead hero is skipped, not shown.
        Assert.NotNull(Player.Find(party.Members[2].Name));
        Assert.Empty(Player.Exceptions);
    }

    // With the weapon slot picked, Remove lists Cedric's sword at once; Remove All then lists Nessa's dagger too.
    [Fact]
    public void RemovedEquipmentIsListed()
    {
        OpenTown();
        EquipParty();
        Play.Click("Short Sword");
        Play.Click("Remove");
        Assert.NotNull(Player.Find("Short Sword"));
        Play.Click("Scroll Right");
        Play.Click("Remove All");
        // Remove All asks for confirmation first.
        Play.Ok();
        Assert.NotNull(Player.Find("Dagger"));
        Assert.Empty(Player.Exceptions);
    }

    // The dungeon HUD's Main Menu keeps the turns paused until its Ok.
    [Fact]
    public void TheMenuPausesTheDungeon()
    {
        Play.NewWorld();
        Play.EnterCave();
        Play.Click("Main Menu");
        // Time for the menu to open before the pause is checked.
        Player.RunFor(0.1f);
        Assert.True(TurnManager.Instance.Paused);
        Play.Ok();
        Assert.False(TurnManager.Instance.Paused);
        // After Ok the dungeon HUD is back.
        Assert.NotNull(Player.Find("Move Forward"));
        Assert.Empty(Player.Exceptions);
    }
}
