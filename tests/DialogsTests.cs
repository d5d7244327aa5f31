using UnityEngine;
using Xunit;

// The Keyboard dialog (Settings) and the Encyclopedia (world screen, dungeon HUD's Help).
public class DialogsTests
{
    // Quest Log rebound to L: PlayerPrefs keeps it and L opens the Quest Log on the world screen.
    [Fact]
    public void KeyReboundMovesTheCommand()
    {
        Play.NewWorld();
        Play.Click("Settings");
        Play.Click("Keyboard");
        Play.Click("Quest Log");
        Player.Key(KeyCode.L);
        Play.Ok();
        // The first Ok closes Keyboard and the second closes Settings.
        Play.Ok();
        Player.Key(KeyCode.Q);
        // The old key no longer opens the Quest Log.
        Assert.Null(UIManager.CurrentDialog);
        Player.Key(KeyCode.L);
        Assert.IsType<QuestManagerUI>(UIManager.CurrentDialog);
        // Restores the shared binding table for other tests. PlayerPrefs still holds L, as the
        // next check shows.
        GameUI.KeyBindings[(int)KeyCommand.QuestLog] = KeyCode.Q;
        Assert.Equal((int)KeyCode.L, PlayerPrefs.GetInt("Key_QuestLog"));
        Assert.Empty(Player.Exceptions);
    }

    // A chosen topic shows its text; Ok gives the world screen back.
    [Fact]
    public void EncyclopediaShowsATopicAndCloses()
    {
        Play.NewWorld();
        Play.Click("Encyclopedia");
        // The world screen stays disabled while the Encyclopedia is open.
        Assert.False(WorldUI.Instance.enabled);
        Play.Click("Dungeons");
        Assert.StartsWith("Move onto a dungeon", Player.Find("Move onto", 1).Text);
        Play.Click("Ok");
        Assert.True(WorldUI.Instance.enabled);
        Assert.Null(UIManager.CurrentDialog);
        Assert.Empty(Player.Exceptions);
    }

    // The dungeon HUD's Help hides the HUD until Ok.
    [Fact]
    public void DungeonHelpGivesTheHudBack()
    {
        Play.NewWorld();
        Play.EnterCave();
        PlayerHud hud = TurnManager.Instance.FocusPlayer.GetComponent<PlayerHud>();
        Play.Click("Help");
        // Help hides the HUD.
        Assert.Equal(PlayerHudMode.Hide, hud.Mode);
        Play.Click("Battles");
        Play.Click("Ok");
        Assert.Equal(PlayerHudMode.Default, hud.Mode);
        Assert.NotNull(Player.Find("Move Forward"));
        Assert.Empty(Player.Exceptions);
    }
}
