/*
 * Draws a two-screen world creation dialog with immediate-mode GUI. The default screen picks a
 * world size and a difficulty preset, and the customize screen edits a separate custom preset
 * field by field. The difficulty index does two jobs: a value below the preset count picks that
 * preset, and a value equal to the count picks the custom preset. Creating the world writes the
 * chosen size and difficulty into the shared FlowController and Game state, then removes the
 * dialog and loads the intro scene. Cancelling clears the pending load state instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameCreationUI : UIDialog
{
  /// <summary>
  /// Layout rectangles and positions are assigned from outside, and OnGUI places every element
  /// relative to them.
  /// </summary>
  public Rect WorldSettingsBGRect;
  public float WorldSettingsTextX;
  public Rect WorldSizeSliderRect;
  public float WorldDifficultyTextX;
  public Rect WorldDifficultySliderRect;
  public float CustomizeLabelX;
  public float CustomizeLabelY;
  public float CustomizeSpacing;
  public Rect CustomizeSliderRect;

  /// <summary>
  /// Holds the presets from DifficultyPreset.GetPresets. Its Length is also the index that stands
  /// for the custom preset.
  /// </summary>
  private DifficultyPreset[] m_difficultySettings;
  private GameWorldSize m_gameWorldSize = GameWorldSize.Small;
  /// <summary>
  /// Indexes m_difficultySettings, or equals its Length when the custom preset is selected.
  /// </summary>
  private int m_gameDifficulty;
  private ButtonInfo m_newWorldButton;

  /// <summary>
  /// Supplies the option tables, both values and display names, that the customize screen indexes
  /// with the custom preset's integer fields.
  /// </summary>
  public DifficultySettings Settings;

  /// <summary>
  /// The customize screen edits this preset, and it is used when m_gameDifficulty equals the preset
  /// count.
  /// </summary>
  private DifficultyPreset m_customSettings;

  private Modes m_mode;
  private enum Modes
  {
    Default,
    CustomizeDifficulty
  }

  private void Start()
  {
    m_difficultySettings = DifficultyPreset.GetPresets();
    // The default preset's position in the list becomes the initial difficulty.
    m_gameDifficulty = Array.IndexOf(m_difficultySettings, DifficultyPreset.GetDefaultPreset());
    m_newWorldButton = GameUI.CreateButtonInfo("Create World", IconTypes.World);

    // A blank preset gives the custom slot an object before Customize first copies a preset into
    // it.
    m_customSettings = ScriptableObject.CreateInstance<DifficultyPreset>();
  }

  /// <summary>
  /// Standard and any value without its own case share the standard text.
  /// </summary>
  string GetWorldSizeDescription(GameWorldSize size)
  {
    switch (size)
    {
      case GameWorldSize.Tiny:
        return "Short and simple. A few hours to complete.";
      case GameWorldSize.Small:
        return "A decent size, lots to see.";
      case GameWorldSize.Standard:
      default:
        return "Standard sized world.";
      case GameWorldSize.Large:
        return "Provide dozens of hours of exploration.";
      case GameWorldSize.Huge:
        return "Huge. You have been warned.";
      case GameWorldSize.Enormous:
        return "This world is kind of silly large.";
    }
  }
  
  string GetModeName()
  {
    switch (m_mode)
    {
      case Modes.CustomizeDifficulty:
        return "Customize Difficulty";
      default:
        return "World Generation";
    }
  }

  private void OnGUI()
  {
    GameUI.Setup();

    GUI.Box(WorldSettingsBGRect, string.Empty);
    // Shrinks the background by the box style's border so the title and buttons sit inside the
    // frame.
    var insideRect = GUI.skin.box.border.Remove(WorldSettingsBGRect);
    GameUI.Label(insideRect.x + insideRect.width * 0.5f, insideRect.y + 4, GetModeName(), TextAlignment.Center);

    if (m_mode == Modes.Default)
    {
      var maxSize = GameWorldSize.Enormous;

      GameUI.Label(WorldSettingsTextX, WorldSizeSliderRect.y, "Size: " + m_gameWorldSize);
      // With a thumb size of 1, the scrollbar runs from 0 to the right edge minus 1, so the value
      // covers 0 through Enormous. The float is cast back to the enum, which drops any fraction.
      m_gameWorldSize = (GameWorldSize)GUI.HorizontalScrollbar(WorldSizeSliderRect, (float)m_gameWorldSize, 1, 0, (int)maxSize + 1);
      GameUI.Label(WorldSettingsTextX, WorldSizeSliderRect.yMax, GetWorldSizeDescription(m_gameWorldSize));

      GameUI.Label(WorldDifficultyTextX, WorldDifficultySliderRect.y, "Difficulty:\n      " + GetDifficultyName(m_gameDifficulty));
      // The right edge is the preset count plus 1, so the reachable range is 0 through the preset
      // count, and the last position is the custom preset. For example, with 4 presets the value
      // runs 0 to 4, and 4 shows as Custom.
      m_gameDifficulty = (int)GUI.HorizontalScrollbar(WorldDifficultySliderRect, m_gameDifficulty, 1, 0, m_difficultySettings.Length + 1);
      GameUI.Label(WorldDifficultyTextX, WorldDifficultySliderRect.yMax + 4, GetDifficultyDescription(m_gameDifficulty));

      if (GameUI.TextButton(new Rect(WorldDifficultySliderRect.x + (WorldDifficultySliderRect.width -80) * 0.5f,  WorldDifficultySliderRect.yMax + 24, 80, 20), "Customize"))
      {
        m_mode = Modes.CustomizeDifficulty;
        // Seeds the custom preset only when a real preset is selected. If Custom is already
        // selected, the earlier custom edits are kept.
        if (m_gameDifficulty != m_difficultySettings.Length)
        {
          m_customSettings = m_difficultySettings[m_gameDifficulty].Clone();
          m_customSettings.Name = "Custom";
          m_customSettings.Description = string.Empty;
        }
        // Moves the selection to the custom slot so the edited values are used when the world is
        // created.
        m_gameDifficulty = m_difficultySettings.Length;
      }

      if (GameUI.Button(insideRect.xMax - (GameUI.ButtonWidth + GameUI.ButtonSpacing),
                       insideRect.yMax - (GameUI.ButtonHeight + GameUI.ButtonSpacing), m_newWorldButton))
      {
        // Each new world gets a random id drawn from MyRandom.Range(0, int.MaxValue).
        FlowController.Instance.WorldSettings = new GameWorldSettings()
        {
          Id = MyRandom.Range(0, int.MaxValue),
          WorldSize = m_gameWorldSize,
        };

        // Uses the same index rule as the slider: the preset count picks the custom preset.
        var preset = m_gameDifficulty == m_difficultySettings.Length ? m_customSettings : m_difficultySettings[m_gameDifficulty];
        Game.DifficultyPresets = preset.Clone();
        Game.Difficulty = preset.CreateDifficulty();

        // Listeners are told before the dialog object is destroyed, the mode is set to Intro and
        // the intro scene is loaded.
        if (null != OnDone)
          OnDone();

        Destroy(this.gameObject);

        Game.SetMode(GameMode.Intro);
        Application.LoadLevel("Intro");
      }
      if (GameUI.Button(insideRect.xMax - (GameUI.ButtonWidth + GameUI.ButtonSpacing) * 2,
                        insideRect.yMax - (GameUI.ButtonHeight + GameUI.ButtonSpacing), GameUI.CancelButton))
      {
        // Cancelling clears the pending load flag and sets the save slot held by FlowController to
        // -1.
        FlowController.Instance.LoadGame = false;
        FlowController.Instance.SaveSlot = -1;

        if (null != OnCancel)
          OnCancel();

        Destroy(this.gameObject);
      }
    }
    else if (m_mode == Modes.CustomizeDifficulty)
    {
      // Each row below advances the label position, slider and tooltip area by CustomizeSpacing,
      // so the rows stack at fixed intervals from CustomizeLabelY.
      float y = CustomizeLabelY;
      float x = CustomizeLabelX;

      Rect sliderRect = CustomizeSliderRect;
      // The tooltip area spans from the label start to the slider's right edge and is one row
      // tall, so hovering over either the label or the slider shows the hint.
      Rect hoverRect = new Rect(x, y, CustomizeSliderRect.xMax - x, CustomizeSpacing);
      
      // Each slider uses its option table's length as the right edge with a thumb size of 1. This
      // keeps the stored index between 0 and Length - 1, so it can index both the value table and
      // the name table.
      m_customSettings.StartingResources = (int)(GUI.HorizontalScrollbar(sliderRect, m_customSettings.StartingResources, 1, 0, Settings.StartingResources.Length));
      GameUI.Label(x, y, "Resources: " + Settings.StartingResourceName[m_customSettings.StartingResources]);
      ToolTipUI.SetToolTip(hoverRect, "Amount of starting resources:\n" + GameUIEx.GetTreasureDescription(Settings.StartingResources[m_customSettings.StartingResources]));

      hoverRect.y += CustomizeSpacing;
      sliderRect.y += CustomizeSpacing;
      y += CustomizeSpacing;

      m_customSettings.XpRate = (int)(GUI.HorizontalScrollbar(sliderRect, m_customSettings.XpRate, 1, 0, Settings.XpRates.Length));
      GameUI.Label(x, y, "XP Rate: " + Settings.XpRateNames[m_customSettings.XpRate]);
      // XpRates holds percentages, so a rate of 150 would show as 'Adjusts XP by 50%'.
      ToolTipUI.SetToolTip(hoverRect, "Adjusts XP by " + (Settings.XpRates[m_customSettings.XpRate] - 100) + "%");

      hoverRect.y += CustomizeSpacing;
      sliderRect.y += CustomizeSpacing;
      y += CustomizeSpacing;

      m_customSettings.ItemQuality = (int)(GUI.HorizontalScrollbar(sliderRect, m_customSettings.ItemQuality, 1, 0, Settings.ItemQualities.Length));
      GameUI.Label(x, y, "Item Quality: " + Settings.ItemQualityNames[m_customSettings.ItemQuality]);
      // ItemQualities holds multipliers: 1.25 becomes 125, minus 100, and shows as 25%.
      ToolTipUI.SetToolTip(hoverRect, "Item quality is adjusted by " + ((int)(Settings.ItemQualities[m_customSettings.ItemQuality] * 100.0) - 100) + "%");

      hoverRect.y += CustomizeSpacing;
      sliderRect.y += CustomizeSpacing;
      y += CustomizeSpacing;

      m_customSettings.GoldRate = (int)(GUI.HorizontalScrollbar(sliderRect, m_customSettings.GoldRate, 1, 0, Settings.GoldRates.Length));
      // Crystal rate has no slider of its own and always follows the treasure (gold) index.
      m_customSettings.CrystalRate = m_customSettings.GoldRate;
      GameUI.Label(x, y, "Treasure Rate: " + Settings.GoldRateNames[m_customSettings.GoldRate]);
      ToolTipUI.SetToolTip(hoverRect, "Treasure is adjusted by " + (Settings.GoldRates[m_customSettings.GoldRate] - 100) + "%");

      hoverRect.y += CustomizeSpacing;
      sliderRect.y += CustomizeSpacing;
      y += CustomizeSpacing;

      m_customSettings.StartingHeroQuality = (int)(GUI.HorizontalScrollbar(sliderRect, m_customSettings.StartingHeroQuality, 1, 0, Settings.StartingHeroQuality.Length));
      GameUI.Label(x, y, "Starting Heroes: " + Settings.StartingHeroQualityNames[m_customSettings.StartingHeroQuality]);
      // The dice count comes from the index plus one, so index 2 reads as 3d6.
      ToolTipUI.SetToolTip(hoverRect, "Starting Hero stats are " + (m_customSettings.StartingHeroQuality + 1) + "d6");

      hoverRect.y += CustomizeSpacing;
      sliderRect.y += CustomizeSpacing;
      y += CustomizeSpacing;


      m_customSettings.HeroQuality = (int)(GUI.HorizontalScrollbar(sliderRect, m_customSettings.HeroQuality, 1, 0, Settings.HeroQuality.Length));
      GameUI.Label(x, y, "Heroes Quality: " + Settings.HeroQualityNames[m_customSettings.HeroQuality]);
      ToolTipUI.SetToolTip(hoverRect, "Hero stats are " + (m_customSettings.HeroQuality + 1) + "d6");

      hoverRect.y += CustomizeSpacing;
      sliderRect.y += CustomizeSpacing;
      y += CustomizeSpacing;
      
      
      m_customSettings.DungeonDistanceFactor = (int)(GUI.HorizontalScrollbar(sliderRect, m_customSettings.DungeonDistanceFactor, 1, 0, Settings.DungeonDistanceFactors.Length));
      GameUI.Label(x, y, "Dungeons: " + Settings.DungeonDistanceFactorNames[m_customSettings.DungeonDistanceFactor]);
      // The tooltip shows the table value directly as a tile count.
      ToolTipUI.SetToolTip(hoverRect, "Dungeon level increases every " + Settings.DungeonDistanceFactors[m_customSettings.DungeonDistanceFactor] + " tiles");

      hoverRect.y += CustomizeSpacing;
      sliderRect.y += CustomizeSpacing;
      y += CustomizeSpacing;

      m_customSettings.MonsterScale = (int)(GUI.HorizontalScrollbar(sliderRect, m_customSettings.MonsterScale, 1, 0, Settings.MonsterScaleSettings.Length));
      GameUI.Label(x, y, "Monsters: " + Settings.MonsterScaleSettingNames[m_customSettings.MonsterScale]);
      ToolTipUI.SetToolTip(hoverRect, "Monster stats are adjusted " + ((int)(100.0 * Settings.MonsterScaleSettings[m_customSettings.MonsterScale].MonsterStatsScale) - 100) + "%");

      hoverRect.y += CustomizeSpacing;
      sliderRect.y += CustomizeSpacing;
      y += CustomizeSpacing;

      m_customSettings.MonsterQuantity = (int)(GUI.HorizontalScrollbar(sliderRect, m_customSettings.MonsterQuantity, 1, 0, Settings.MonsterQuantitySettings.Length));
      GameUI.Label(x, y, "Monsters Quantity: " + Settings.MonsterQuantitySettingNames[m_customSettings.MonsterQuantity]);
      // This row shows the multiplier as a whole percentage without subtracting 100, so 0.5 shows
      // as 50%.
      ToolTipUI.SetToolTip(hoverRect, "Quantity of monsters is adjusted " + (int)(100.0 * Settings.MonsterQuantitySettings[m_customSettings.MonsterQuantity]) + "%");
        
      hoverRect.y += CustomizeSpacing;
      sliderRect.y += CustomizeSpacing;
      y += CustomizeSpacing;

      m_customSettings.MonsterLevelScale = (int)(GUI.HorizontalScrollbar(sliderRect, m_customSettings.MonsterLevelScale, 1, 0, Settings.MonsterLevelScaleSettings.Length));
      GameUI.Label(x,y , "Monster Level: " + Settings.MonsterLevelScaleSettingNames[m_customSettings.MonsterLevelScale]);
      ToolTipUI.SetToolTip(hoverRect, "Subtly affects higher level monster strength");

      hoverRect.y += CustomizeSpacing;
      sliderRect.y += CustomizeSpacing;
      y += CustomizeSpacing;
      
      // Fixed Random writes straight to Game.FixedRandom rather than to the custom preset, so it
      // takes effect at once, whichever preset is later chosen.
      Game.FixedRandom = GUI.Toggle(new Rect(x, y, hoverRect.width / 2, CustomizeSpacing), Game.FixedRandom, "     Fixed Random");
      ToolTipUI.SetToolTip(new Rect(x, y, hoverRect.width / 2, CustomizeSpacing), "Traps, altars, etc. are not affected by reloading. Disable to make each use random.");


      hoverRect.y += CustomizeSpacing;
      sliderRect.y += CustomizeSpacing;
      y += CustomizeSpacing;

      if (GameUI.Button(insideRect.xMax - (GameUI.ButtonWidth + GameUI.ButtonSpacing),
                       insideRect.yMax - (GameUI.ButtonHeight + GameUI.ButtonSpacing), GameUI.OkButton))
      {
        // Returning leaves m_gameDifficulty on the custom slot, so the default screen shows
        // Custom.
        m_mode = Modes.Default;
      }
    }
  }

  /// <summary>
  /// Any index at or past the preset count names the custom preset.
  /// </summary>
  private string GetDifficultyName(int difficulty)
  {
    if (difficulty < m_difficultySettings.Length)
      return m_difficultySettings[difficulty].Name;
    return "Custom";
  }
  private string GetDifficultyDescription(int difficulty)
  {
    if (difficulty < m_difficultySettings.Length)
      return m_difficultySettings[difficulty].Description;
    return "Custom difficulty settings.";
  }
}
