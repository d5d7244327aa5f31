using UnityEngine;
using Xunit;

// Starting the program as a player does: scene "Main" (the host's scenes), the main menu and world creation.
public class StartTests
{
    // The example script's path: New Game, a Tiny world, the intro and four recruits, End Turn.
    [Fact]
    public void NewGameReachesTheWorldWithAParty()
    {
        Play.NewWorld();
        Play.Click("End Turn");
        // Running for two seconds gives the new day's banner time to appear.
        Player.RunFor(2);
        Assert.NotNull(Player.Find("Day 2"));
        Assert.Equal(GameWorldSize.Tiny, FlowController.Instance.WorldSettings.WorldSize);
        Assert.Equal(4, Assert.Single(Game.World.Parties).Party.ActiveMembers.Count);
        Assert.Empty(Player.Exceptions);
    }

    // Customize Difficulty: a slider and Fixed Random reach the game's difficulty at Create World.
    [Fact]
    public void CustomizedDifficultyReachesTheGame()
    {
        Play.StartMain();
        // This is turned off first so the final assert shows that the Fixed Random click turned it
        // on.
        Game.FixedRandom = false;
        Play.Click("New Game");
        Play.Click("Customize");
        Player.SetSlider(2, 0);
        Play.Click("Fixed Random");
        Play.Click("Ok");
        Player.SetSlider(1, 0);
        Play.Click("Create World");
        Assert.Equal("Custom", Game.DifficultyPresets.Name);
        Assert.Equal(0, Game.DifficultyPresets.XpRate);
        // With slider 2 at 0, the XP rate comes from the first entry of the presets' XpRates.
        Assert.Equal(Resources.Load<DifficultySettings>("DifficultySettings/DifficultyPresets").XpRates[0], Game.Difficulty.XpRate);
        Assert.True(Game.FixedRandom);
    }

    // Cancel returns to the main menu without a game to load; Quit ends the program.
    [Fact]
    public void CancelReturnsToTheMenuAndQuitEnds()
    {
        Play.StartMain();
        Play.Click("New Game");
        Play.Click("Cancel");
        // Cancel leaves no game to load.
        Assert.False(FlowController.Instance.LoadGame);
        Play.Click("Quit");
        Assert.True(Player.QuitRequested);
    }
}
