using System.IO;
using UnityEngine;
using Xunit;

// Starting the program as a player does: scene "Main" (the host's scenes), the main menu and world creation.
public class StartTests
{
    static void StartMain()
    {
        Player.SceneLoader = Scenes.Load;
        Player.Reset(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        Player.LoadScene("Main");
        Player.RunFrame();
    }

    static void Click(string text)
    {
        Player.ClickControl(Player.Find(text));
    }

    // The example script's path: New Game, a Tiny world, the intro and four recruits, End Turn.
    [Fact]
    public void NewGameReachesTheWorldWithAParty()
    {
        StartMain();
        Click("New Game");
        Player.SetSlider(1, 0);
        Click("Create World");
        for (int i = 0; i < 5; i++)
        {
            Click("Ok");
            Player.RunFor(0.1f);
        }
        Click("End Turn");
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
        StartMain();
        Game.FixedRandom = false;
        Click("New Game");
        Click("Customize");
        Player.SetSlider(2, 0);
        Click("Fixed Random");
        Click("Ok");
        Player.SetSlider(1, 0);
        Click("Create World");
        Assert.Equal("Custom", Game.DifficultyPresets.Name);
        Assert.Equal(0, Game.DifficultyPresets.XpRate);
        Assert.Equal(Resources.Load<DifficultySettings>("DifficultySettings/DifficultyPresets").XpRates[0], Game.Difficulty.XpRate);
        Assert.True(Game.FixedRandom);
    }

    // Cancel returns to the main menu without a game to load; Quit ends the program.
    [Fact]
    public void CancelReturnsToTheMenuAndQuitEnds()
    {
        StartMain();
        Click("New Game");
        Click("Cancel");
        Assert.False(FlowController.Instance.LoadGame);
        Click("Quit");
        Assert.True(Player.QuitRequested);
    }
}
