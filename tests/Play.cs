using System.IO;
using UnityEngine;

// Plays the game as a player does, through the stand-in's player API and the host's scenes.
public static class Play
{
    public static void StartMain()
    {
        Player.SceneLoader = Scenes.Load;
        Player.Reset(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        Game.FixedRandom = false;
        Player.LoadScene("Main");
        Player.RunFrame();
    }

    public static void Click(string text, int n = 1)
    {
        Player.ClickControl(Player.Find(text, n));
    }

    // New Game, a Tiny world, the intro and four recruits: the world screen with one party on Day 1.
    public static void NewWorld()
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
    }
}
