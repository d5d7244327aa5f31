using System;
using System.IO;
using UnityEngine;
using Xunit;

// Settings (GameMenuUI), opened by the world screen's "Settings" button.
public class SettingsTests
{
    // The sliders go to PlayerPrefs and FlowController reads them at the next start; "<" resets a speed; Disable Tutorial.
    [Fact]
    public void SettingsAreReadAtTheNextStart()
    {
        // Play.NewWorld opens a Tiny world with a party of four heroes and 2000 gold, which later
        // tests count down from.
        Play.NewWorld();
        Play.Click("Settings");
        Player.SetSlider(1, 0.5f);
        // Slider 3 is set to 3 and then reset by "<", so the 1f read back at the next start shows
        // the reset was stored, not the slider value.
        Player.SetSlider(3, 3f);
        Play.Click("<");
        Player.SetSlider(4, 2f);
        Player.SetSlider(5, 0.25f);
        Play.Click("Disable Tutorial");
        // Disabling the tutorial is checked before Ok, because the tutorial manager is switched
        // off as soon as the button is clicked.
        Assert.True(TutorialManager.Instance.CheckState("TutorialDisabled"));
        Assert.False(TutorialManager.Instance.enabled);
        Play.Click("Ok");
        Assert.True(WorldUI.Instance.enabled);
        Assert.Empty(Player.Exceptions);

        // These are changed before the restart so the asserts below can only pass if the values
        // were read back from PlayerPrefs.
        FlowController.MusicVolume = 1f;
        FlowController.MovementSpeed = 3f;
        Player.Reset(Application.persistentDataPath);
        Player.LoadScene("Main");
        Assert.Equal(0.5f, FlowController.MusicVolume);
        Assert.Equal(1f, FlowController.MovementSpeed);
        Assert.Equal(2f, FlowController.CombatSpeed);
        Assert.Equal(0.25f, FlowController.Brightness);
        // FlowController keeps these values in statics, so they are set back here or the tests
        // that follow would inherit them.
        FlowController.CombatSpeed = 1f;
        FlowController.Brightness = 0f;
    }

    // A double click applies a size at once (fullscreen takes the desktop's size: FlowController.Update), Cancel
    // restores the window; Ok applies the picked size.
    [Fact]
    public void ResolutionCancelRestoresOkApplies()
    {
        Play.NewWorld();
        Play.Click("Settings");
        Play.Click("Set Resolution");
        Play.Click("Fullscreen");
        // The double click applies 640 x 480 straight away, but fullscreen uses the desktop size,
        // which is why the width reads 1280 and not 640.
        Play.DoubleClick("640 x 480");
        Assert.True(Screen.fullScreen);
        Assert.Equal(1280, Screen.width);
        Play.Click("Cancel");
        Assert.False(Screen.fullScreen);
        // Cancel returns to the window as it was before the dialog: windowed and 320 wide.
        Assert.Equal(320, Screen.width);
        Play.Click("Set Resolution");
        Play.Click("960 x 720");
        Play.Click("Ok");
        Assert.Equal(720, Screen.height);
        // The settings dialog comes back after Ok, and its Set Save Folder button shows it is
        // open.
        Assert.NotNull(Player.Find("Set Save Folder"));
        Assert.Empty(Player.Exceptions);
    }

    // The typed folder is stored by OK and becomes the save folder; Reset gives the default folder back.
    [Fact]
    public void SaveFolderIsStored()
    {
        Play.NewWorld();
        Play.Click("Settings");
        Play.Click("Set Save Folder");
        Player.Type("/x");
        Play.Click("Ok");
        string folder = Application.persistentDataPath;
        // The typed text is added to the end of persistentDataPath, so "/x" is stored as folder +
        // "/x".
        Assert.Equal(folder + "/x", PlayerPrefs.GetString("SaveGameFolder"));
        Assert.Equal(folder + "/x", SaveLoadXml.GetSaveFolder());
        Play.Click("Set Save Folder");
        Play.Click("Reset");
        Play.Click("Ok");
        Assert.Equal(folder, SaveLoadXml.GetSaveFolder());
        Assert.Empty(Player.Exceptions);
    }

    // Send Bug Report prints its URL; Quit asks first: Cancel stays, Ok goes back to the main menu.
    [Fact]
    public void BugReportAndQuit()
    {
        Play.NewWorld();
        Play.Click("Settings");
        // Console output is captured because Send Bug Report prints its OpenURL line there. The
        // original writer is put back before the asserts, so a failing assert cannot leave Console
        // redirected.
        TextWriter output = Console.Out;
        StringWriter url = new StringWriter();
        Console.SetOut(url);
        Play.Click("Send Bug Report");
        Console.SetOut(output);
        Assert.Contains("OpenURL: http://studio.example/bugs.php?version=", url.ToString());
        // NewWorld makes a Tiny world, and the report includes its size.
        Assert.Contains("&worldSize=Tiny", url.ToString());
        Play.Click("Exit to Main Menu");
        // Cancel keeps the game open, so the button must be clicked again for Ok to reach the main
        // menu.
        Play.Click("Cancel");
        Play.Click("Exit to Main Menu");
        Play.Click("Ok");
        Assert.NotNull(Player.Find("New Game"));
        Assert.Empty(Player.Exceptions);
    }
}
