using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The main quest: the four pillars, the forge they open, then the crystal towers (two parties each); each site's dungeon is ended as
// the map's Exit Dungeon ends a completed mission (TurnManager.EndAdventure(Completed)).
public class MainQuestTests
{
    // The first party walks onto the site, the others join it there; the site is clicked.
    static void Visit(WorldObject site, params WorldParty[] parties)
    {
        Play.WalkOnto(site.Position, parties[0]);
        foreach (WorldParty wp in parties.Skip(1))
        {
            // The other parties are moved there directly, without walking.
            Game.World.MoveTo(wp, site.Position);
        }
        Play.ClickTile(site.Position);
        if (parties.Length > 1)
        {
            Play.Click(site.Name);
        }
        Player.RunFrame();
    }

    static void Enter(WorldObject site, params WorldParty[] parties)
    {
        Visit(site, parties);
        Play.Ok();
        Assert.Equal(GameMode.Adventure, Game.CurrentMode);
    }

    // Enters the site's dungeon and leaves it with its mission complete; Ok closes the victory dialog.
    static void Clear(WorldObject site, params WorldParty[] parties)
    {
        Enter(site, parties);
        Play.Complete();
    }

    // The stages the quest log shows under the opened main quest.
    static List<string> Log()
    {
        Play.Click("Quest Log");
        Play.DoubleClick("Restore the broken land.");
        // Stage lines are the labels indented by three spaces.
        List<string> log = Player.Controls.Where(c => c.Kind == GUIControlKind.Label && c.Text.StartsWith("   ")).Select(c => c.Text.Trim()).ToList();
        Play.Ok();
        return log;
    }

    // The forge stays closed until the last pillar is freed; each pillar's phase completes at the end of the turn, the four complete
    // the first stage and the forge opens; the forge cleared completes its stage and stays closed; the towers complete the quest,
    // and the ending tells that the Crystal Heart is recovered.
    [Fact]
    public void PillarsForgeAndTowersCompleteInOrder()
    {
        Play.NewWorld();
        World w = Game.World;
        w.NextEvent = 100;
        MultiStageQuest main = (MultiStageQuest)QuestManager.Instance.Quests[0];
        MultiPhaseQuest pillars = (MultiPhaseQuest)main.Stages[0];
        ForgeWorldObject forge = w.Objects.OfType<ForgeWorldObject>().Single();
        WorldParty first = w.Parties[0];
        Visit(forge, first);
        // The closed forge's dialog only informs and offers no Cancel.
        Assert.Null(Player.Find("Cancel"));
        Play.Ok();
        string[] names = { "Air", "Earth", "Fire", "Water" };
        // The pillars are freed out of name order, so each phase is checked by its name. After i =
        // 1, Water and Earth are done: false, true, false, true.
        int[] order = { 3, 1, 2, 0 };
        for (int i = 0; i < 4; i++)
        {
            // The forge counts as cleared while it is still closed.
            Assert.True(forge.Cleared);
            Clear(w.Objects.Single(o => o.Name == "Pillar of " + names[order[i]]), first);
            Play.EndTurn();
            Assert.Equal(names.Select((n, k) => order.Take(i + 1).Contains(k)), pillars.Phases.Select(p => p.Completed));
            Assert.Equal(i == 3 ? 1 : 0, main.CurrentStage);
        }
        Assert.False(forge.Cleared);
        // Icon 0 is the open forge.
        Assert.Equal(0, forge.Icon);
        Assert.Equal(new[] { "Free the four pillars.", "Clear the Forge." }, Log());

        Clear(forge, first);
        Play.EndTurn();
        Assert.True(forge.Cleared);
        Assert.Equal(2, main.CurrentStage);
        Assert.Equal(new[] { "Free the four pillars.", "Clear the Forge.", "Take the crystal towers." }, Log());

        // The second party is split off on the first party's tile.
        WorldParty second = Play.Split(first.Position);
        foreach (CrystalTowerWorldObject tower in w.Objects.OfType<CrystalTowerWorldObject>().ToList())
        {
            Assert.False(main.Completed);
            Clear(tower, first, second);
            Play.EndTurn();
        }
        Assert.True(main.Completed);
        Assert.NotNull(Player.Find("You have recovered the Crystal Heart and healed this Fragment."));
        Play.Ok();
        Assert.True(WorldUI.Instance.enabled);
        Assert.Empty(Player.Exceptions);
    }

    // Two parties in a crystal tower, the second one's HUD active, saved and loaded from the main menu (through WorldUI.LoadDungeon):
    // both parties are back in their towers, the second active; the dungeon completed, the tower is cleared on the world map.
    [Fact]
    public void SavedInCrystalTowerLoadsBothParties()
    {
        Play.NewWorld();
        WorldParty second = Play.Split(Game.World.Parties[0].Position);
        Point tower = Game.World.Objects.OfType<CrystalTowerWorldObject>().First().Position;
        Enter(Game.World.FindObject(tower), Game.World.Parties[0], second);
        Play.Click("Next Party");
        Play.SaveAndLoad();
        Assert.Equal(GameMode.Adventure, Game.CurrentMode);
        List<Transform> players = Dungeon.Instance.Players;
        Assert.Equal(Game.World.Parties.Select(p => p.Party), players.Select(p => p.GetComponent<PartyComponent>().Party));
        // Only the active party's HUD is enabled, and after loading that is still the second one.
        Assert.Equal(new[] { false, true }, players.Select(p => p.GetComponent<PlayerHud>().enabled));
        Play.Complete();
        Assert.True(((DungeonWorldObject)Game.World.FindObject(tower)).Cleared);
        Assert.True(WorldUI.Instance.enabled);
        Assert.Empty(Player.Exceptions);
    }
}
