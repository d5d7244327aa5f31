/*
 * Draws an in-game settings menu with immediate-mode GUI. It has volume, speed and brightness
 * sliders saved to PlayerPrefs, a tutorial toggle, and a row of buttons that open sub-dialogs,
 * start a save or load, report a bug or quit. Start decides whether saving is allowed, based on
 * the current mission, map position and turn mode. Save and Load go through a small state machine
 * in OnGUI: the slot dialog is opened once, and the menu then stays in a select state that draws
 * nothing. It leaves that state when the slot dialog's cancel callback returns it to Default, or
 * when a chosen slot closes the menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class GameMenuUI : UIDialog
{
  public UIDialog KeyboardConfig;
  public UIDialog ResolutionConfig;
  public UIDialog SaveSlotDialog;
  public UIDialog SavePathDialog;
  public System.Action OnLoad;
  public System.Action OnSave;

  public Rect MenuRect;
  /// <summary>
  /// Controls only the Save button. Start overwrites it only when a TurnManager exists and is
  /// enabled; otherwise the assigned value stays.
  /// </summary>
  public bool SaveLoadEnabled;

  /// <summary>
  /// The last entry is the Ok button, drawn on its own in the corner, and the others form the
  /// centred row.
  /// </summary>
  ButtonInfo[] Buttons;
  public Rect SaveLoadBG;

  void Start()
  {
    Buttons = new ButtonInfo[]
    {
      GameUI.CreateButtonInfo("Keyboard","Keyboard", IconTypes.Keyboard),
      GameUI.CreateButtonInfo("Resolution", "Set Resolution", IconTypes.Monitor),
      GameUI.CreateButtonInfo("Load","Load Game", IconTypes.Load),
      GameUI.CreateButtonInfo("Save", "Save Game", IconTypes.Save),
      GameUI.CreateButtonInfo("Bug","Send Bug Report", IconTypes.Bug),
      GameUI.CreateButtonInfo("Quit","Exit to Main Menu", IconTypes.Quit),
      GameUI.CreateButtonInfo("Ok", string.Empty, IconTypes.Ok, KeyCommand.Ok),
    };

    // saving and loading
    if (TurnManager.Instance != null && TurnManager.Instance.enabled)
    {
      if (GameObject.Find("AdventureManager") != null)
      {
        var manager = GameObject.Find("AdventureManager").GetComponent<MissionManager>();
        // Saving starts out allowed inside an adventure, and each check below can turn it off.
        SaveLoadEnabled = true;

        if (manager.CurrentMission == MissionType.ClearMini)
          SaveLoadEnabled = false;
        // When you are on the world map the position is -1, -1
        if (Dungeon.Instance.WorldPosition == new Point(-1, -1))
          SaveLoadEnabled = false;

        if (TurnManager.Instance.Mode == TurnManager.TurnModes.Battle)
          SaveLoadEnabled = false;
      }
      else
      {
        SaveLoadEnabled = false;
      }
    }
  }


  private enum MenuMode
  {
    Default,
    Save,
    SaveSelect,
    Load,
    LoadSelect
  }
  private MenuMode m_mode;

  private List<string> m_saveGameInfo;



  private void OnGUI()
  {
    GameUI.Setup();
    // A negative depth draws this menu above other GUI.
    GUI.depth = -1000;

    // SaveSelect and LoadSelect have no case, so the menu draws nothing while the slot dialog is
    // open.
    switch (m_mode)
    {
      case MenuMode.Default:
        DefaultMenu();
        break;
      case MenuMode.Load:
        LoadGame();
        // Moving to LoadSelect at once stops the slot dialog from being opened again on the next
        // OnGUI call.
        m_mode = MenuMode.LoadSelect;
        break;
      case MenuMode.Save:
        SaveGame();
        m_mode = MenuMode.SaveSelect;
        break;
    }
  }



  void LoadGame()
  {
    var chooseDialog = UIManager.ShowDialog(SaveSlotDialog) as ChooseLoadSaveSlotUI;
    chooseDialog.IsLoading = true;
    chooseDialog.AllowAutoSave = true;
    // Cancelling the slot dialog brings the settings menu back.
    chooseDialog.OnCancel = () => m_mode = MenuMode.Default;
    chooseDialog.OnSlotChosen = (int slot, bool autosave) =>
    {
      if (null != OnLoad)
        OnLoad();

      if (OnDone != null)
      {
        OnDone();
        // Unity's Destroy takes effect after the current frame, so the load call below still runs.
        Destroy(gameObject);
      }

      // The dialog's autosave flag decides which loader reads the chosen slot.
      if (autosave)
        SaveLoadXml.LoadAutoSaveGame(slot);
      else
        SaveLoadXml.LoadGame(slot);
    };
  }

  void SaveGame()
  {
    var chooseDialog = UIManager.ShowDialog(SaveSlotDialog) as ChooseLoadSaveSlotUI;
    chooseDialog.IsLoading = false;
    // Autosave slots are offered only when loading.
    chooseDialog.AllowAutoSave = false;
    chooseDialog.OnCancel = () => m_mode = MenuMode.Default;
    chooseDialog.OnSlotChosen = (int slot, bool autosave) =>
    {
      if (null != OnSave)
        OnSave();

      if (OnDone != null)
      {
        OnDone();
        Destroy(gameObject);
      }
      // Save Game
      FlowController.Instance.SaveSlot = slot;
      // Records the slot in FlowController, then saves to that slot and logs a message.
      SaveLoadXml.SaveGame(FlowController.Instance.SaveSlot);
      MessageLog.AddMessage("Game Saved");
    };
  }

  void DefaultMenu()
  {
    GUI.Box(MenuRect, string.Empty);
    var insideRect = GUI.skin.box.border.Remove(MenuRect);

    GameUI.BeginGroup(insideRect);

    GameUI.Label(insideRect.width * 0.5f, GameUI.ButtonSpacing, "Settings", TextAlignment.Center);

    float y = 22;
    float textX = 4;
    float spacerY = 18;
    float sliderX = 100;
    float sliderWidth = insideRect.width - 120;

    GameUI.Label(textX, y, "Music");
    FlowController.MusicVolume = GUI.HorizontalSlider(new Rect(sliderX, y + 2, sliderWidth, 16), FlowController.MusicVolume, 0, 1);
    // Each value is written to PlayerPrefs on every OnGUI call, so changes persist without a
    // separate apply step.
    PlayerPrefs.SetFloat("MusicVolume", FlowController.MusicVolume);
    y += spacerY;

    GameUI.Label(textX, y, "Effects");
    FlowController.SoundVolume = GUI.HorizontalSlider(new Rect(sliderX, y + 2, sliderWidth, 16), FlowController.SoundVolume, 0, 1);
    PlayerPrefs.SetFloat("SoundVolume", FlowController.SoundVolume);
    y += spacerY;

    y += spacerY * 0.5f;

    GameUI.Label(textX, y, "Movement Speed");
    FlowController.MovementSpeed = GUI.HorizontalSlider(new Rect(sliderX, y + 2, sliderWidth, 16), FlowController.MovementSpeed, 0.5f, 4f);
    // The small '<' button sets the speed back to 1, inside the slider's 0.5 to 4 range.
    if (GUI.Button(new Rect(sliderX + sliderWidth + 4, y + 2, 12, 12), "<"))
    {
      FlowController.MovementSpeed = 1;
    }
    PlayerPrefs.SetFloat("MovementSpeed", FlowController.MovementSpeed);
    y += spacerY;

    GameUI.Label(textX, y, "Combat Speed");
    FlowController.CombatSpeed = GUI.HorizontalSlider(new Rect(sliderX, y + 2, sliderWidth, 16), FlowController.CombatSpeed, 0.5f, 4f);
    if (GUI.Button(new Rect(sliderX + sliderWidth + 4, y + 2, 12, 12), "<"))
    {
      FlowController.CombatSpeed = 1;
    }
    PlayerPrefs.SetFloat("CombatSpeed", FlowController.CombatSpeed);
    y += spacerY * 1.5f;

    GameUI.Label(textX, y, "Brightness");
    FlowController.Brightness = GUI.HorizontalSlider(new Rect(sliderX, y + 2, sliderWidth, 16), FlowController.Brightness, 0, 0.5f);
    PlayerPrefs.SetFloat("Brightness", FlowController.Brightness);
    y += spacerY * 1.5f;

    // Brightness drives the scene's ambient light only in Adventure mode; elsewhere it is only
    // stored.
    if (Game.CurrentMode == GameMode.Adventure)
    {
      float brightness = FlowController.Brightness;
      RenderSettings.ambientLight = new Color(brightness, brightness, brightness, 1);
    }


    // The checkbox shows the tutorial's disabled flag, and the manager component is enabled
    // exactly when that flag is off.
    bool tutorial = TutorialManager.Instance.CheckState("TutorialDisabled");
    tutorial = GUI.Toggle(new Rect(4, y, sliderWidth, 16), tutorial, "   Disable Tutorial");
    TutorialManager.SetState("TutorialDisabled", tutorial);
    TutorialManager.Instance.enabled = !tutorial;

    if (GameUI.TextButton(new Rect(insideRect.width - 112, y -2, 110, 16), "Set Save Folder"))
    {
      // Ends the group before the early return so BeginGroup and EndGroup stay paired.
      GameUI.EndGroup();
      var pathDialog = UIManager.ShowDialog(SavePathDialog);
      return;
    }

    float buttonY = insideRect.height - GameUI.ButtonSpacing - GameUI.ButtonHeight;
    // Centres every button but the last: the row is (ButtonWidth + ButtonSpacing) times one less
    // than the button count wide.
    float buttonX = (insideRect.width - (GameUI.ButtonWidth + GameUI.ButtonSpacing) * (Buttons.Length-1)) / 2;
    for (int i = 0; i < Buttons.Length-1; ++i)
    {
      var op = GameUI.ButtonOptions.Normal;
      if (Buttons[i].Name == "Save")
      {
        // Only Save is greyed out when saving is not allowed; Load stays enabled.
        op = SaveLoadEnabled ? op : GameUI.ButtonOptions.Disabled;
      }
      if (GameUI.Button(buttonX, buttonY, Buttons[i], op))
      {
        switch (Buttons[i].Name)
        {
          case "Keyboard":
            GameUI.EndGroup();
            var keyDialog = UIManager.ShowDialog(KeyboardConfig);
            return;
          case "Resolution":
            GameUI.EndGroup();
            var resDialog = UIManager.ShowDialog(ResolutionConfig);
            return;
          case "Save":
            m_mode = MenuMode.Save;
            break;
          case "Load":
            m_mode = MenuMode.Load;
            break;
          case "Quit":
            // The scene change happens only if the confirmation returns "Ok".
            GameUI.ShowDialogYesNo("Quit Game?", "Do you wish to quit?\n\nUnsaved progress will be lost", (choice) =>
            {
              if (choice == "Ok")
              {
                Destroy(gameObject);
                Application.LoadLevel("Main");
              }
            });
            break;
          case "Bug":
            PrepareBugReport();
            break;
        }
      }
      buttonX += GameUI.ButtonWidth + GameUI.ButtonSpacing;
    }
    // Either the Ok button or the Cancel key closes the menu, but only when an OnDone handler is
    // set.
    if (GameUI.Button(insideRect.width - GameUI.ButtonWidth - GameUI.ButtonSpacing,
                     insideRect.height - GameUI.ButtonHeight - GameUI.ButtonSpacing, Buttons[Buttons.Length-1]) ||
                     GameUI.KeyPressed(KeyCommand.Cancel))
    {
      if (null != OnDone)
      {
        OnDone();
        Destroy(gameObject);
      }
    }

    GameUI.EndGroup();

  }

  /// <summary>
  /// Builds a query holding the app version and platform, world id and world size, plus the dungeon
  /// style name and seed in Adventure mode, then opens it with Application.OpenURL.
  /// </summary>
  void PrepareBugReport()
  {

    string url = "http://studio.example/bugs.php?";

    url += "version=" + GoogleAnalytics.Instance.AppVersion + " " + Application.platform;
    url += "&world=" + Game.World.GenerationSettings.Id;
    url += "&worldSize=" + Game.World.GenerationSettings.WorldSize;

    if (Game.CurrentMode == GameMode.Adventure)
    {
      var dungeon = GameObject.Find("Dungeon").GetComponent<Dungeon>();
      url += "&dungeonType=" + dungeon.Style.name;
      url += "&dungeonId=" + dungeon.Seed;
    }

    Application.OpenURL(url);
  }

}
