/*
 * Draws the party HUD inside a 320x240 GUI group: eight profile cells, a sliding compass, a grid
 * of movement buttons in adventure mode, and per-character action menus for skills, items and
 * equipment. Update turns each character's attacked effects into timed flash modifiers, which
 * RenderUI then paints over the matching profile. Update also eases the compass texture toward the
 * facing direction. Mode holds the input state, and changing it destroys any menu spawned for
 * skill or item selection. UseSkill either runs a skill at once or switches to Target mode and
 * installs the three targeting callbacks that profile clicks then invoke.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

// Container class for screen-effects.
class VisualModifier
{
    /// <summary>
    /// Profile this modifier is drawn over; RenderUI matches it against each party member by
    /// reference.
    /// </summary>
    public Creature Target;
    /// <summary>
    /// Together with Duration, sets expiry: Update removes the modifier once StartTime + Duration
    /// is earlier than Time.time.
    /// </summary>
    public float StartTime;
    public float Duration;

    /// <summary>
    /// Called inside OnGUI just before the profile overlay is drawn, so overrides set GUI.color for
    /// that one draw.
    /// </summary>
    public virtual void Apply()
    {

    }
}

// Causes a visual modifier to flash.
class VisualModifierFlash : VisualModifier
{
    /// <summary>
    /// Current on/off phase; it starts false, so the first Apply turns the flash on.
    /// </summary>
    public bool Visible;
    /// <summary>
    /// Time of the next toggle; it is advanced by FlashRate rather than reset from the current
    /// time, so toggles stay on a fixed schedule.
    /// </summary>
    public float NextFlash;
    public float FlashRate;
    public Color Color;

    public override void Apply()
    {
        // With NextFlash = start time and FlashRate 0.2, the flash toggles at +0, +0.2, +0.4 and
        // +0.6 seconds, giving two visible pulses within the 0.8 second duration that Update uses.
        if (NextFlash <= Time.time)
        {
            // Toggle flashing.
            Visible = !Visible;
            NextFlash += FlashRate;
        }

        // Update color.
        var tint = Color;
        // Alpha is multiplied by 1 or 0, so the hidden phase draws fully transparent while keeping
        // the tint's RGB.
        tint.a *= Visible ? 1 : 0;
        // RenderUI resets GUI.color to white after drawing the overlay; otherwise this tint would
        // leak into later GUI calls.
        GUI.color = tint;
    }
}

/// <summary>
/// Displays the in-game player HUD.
/// </summary>
[RequireComponent(typeof(PlayerInventoryHud))]
public class PlayerHud : MonoBehaviour
{
    #region Inspector Properties

    public int GUIDepth;
    public BattleItemUI ItemMenu;
    public BattleSkillUI SkillMenu;

    public bool ShowOverlay;
    public Texture Overlay;

    public bool ShowCompass;
    public Texture Compass;
    /// <summary>
    /// Drawn on top of the compass strip with DrawTexture; the strip itself is drawn through
    /// CompassUV.
    /// </summary>
    public Texture CompassMask;

    public Rect CompassRect;
    public Rect CompassMaskRect;
    /// <summary>
    /// Only x is animated; Update moves it toward the current facing, and DrawTextureWithTexCoords
    /// uses it to pick the visible part of the compass texture.
    /// </summary>
    public Rect CompassUV;
    /// <summary>
    /// Added to every facing's base u (0, 0.25, 0.5, 0.75) to align the texture with the compass
    /// mask.
    /// </summary>
    public float CompassUVOffset;

    /// <summary>
    /// Overwritten in Start with 0,0,320,240; all layout constants below assume that 320-wide
    /// space.
    /// </summary>
    public Rect UIRect;
    public UIDialog LogDialog;
    public UIDialog ArrangePartyDialog;

    #endregion Inspector Properties

    #region Members

    /// <summary>
    /// Profile cells drawn in total; cells past Party.Members.Count are filled with empty profiles.
    /// </summary>
    private const int MaxCreatureSlots = 8;
    private PlayerHudMode m_mode;
    /// <summary>
    /// Menu instance owned by the HUD; the Mode setter destroys it, so any mode change closes the
    /// skill or item menu.
    /// </summary>
    private GameObject m_activeMenu;

    // Callbacks for skill usage- when a skill is activated, and used on a target,
    //   we need to store off information to figure out who the skill was used on,
    //   and whether a particular player can be targetted.

    /// <summary>
    /// Called when a skill is used on a target.
    /// </summary>
    public System.Action<Creature> OnPlayerSelected;

    /// <summary>
    /// Called when checking to see if a skill can be used on a player.
    /// </summary>
    public System.Func<Creature, bool> CanPlayerSelect;

    /// <summary>
    /// Called when the skill used is cancelled by the user.
    /// </summary>
    public System.Action OnSelectionCancel;

    /// <summary>
    /// Called when all skills are used.
    /// </summary>
    public System.Action OnDone;

    public ButtonInfo[] PlayerActions;
    public ButtonInfo HelpButton;
    public Vector2 HelpButtonPos;

    private ButtonInfo m_arrangePartyButton;
    private PlayerInventoryHud m_inventory;
    /// <summary>
    /// Flash overlays created in Update from character effects and pruned there once expired.
    /// </summary>
    private List<VisualModifier> m_modifiers;
    /// <summary>
    /// Built in Start; array order is both the on-screen grid order and the index used to flag
    /// KeyHeld buttons.
    /// </summary>
    private ButtonInfo[] Buttons;
    #endregion Members

    #region Properties

    /// <summary>
    /// Gets or sets the HUD's current mode.
    /// </summary>
    public PlayerHudMode Mode
    {
        get { return m_mode; }
        // The Set*SelectionMode methods assign Mode before storing the new menu here, so the
        // setter does not destroy the menu they just created.
        set
        {
            // Close any opened menus.
            if (null != m_activeMenu)
            {
                Destroy(m_activeMenu);
                m_activeMenu = null;
            }

            m_mode = value;
        }
    }

    /// <summary>
    /// Gets the current active player party.
    /// </summary>
    public Party Party { get; set; }

    #endregion Properties

    /// <summary>
    /// Party is read here, so it must be assigned before Unity calls Start.
    /// </summary>
    void Start()
    {
        this.UIRect = new Rect(0, 0, 320, 240);
        this.m_modifiers = new List<VisualModifier>();
        this.m_inventory = GetComponent<PlayerInventoryHud>();

        foreach (var chr in Party.ActiveMembers)
        {
            // Clear out any visual effects that may have carried into the battle (e.g. status-ailment effects)
            chr.Effects.Clear();
        }

        // Held apart from the movement grid and drawn only in the world or selected-player
        // layouts.
        this.m_arrangePartyButton = GameUI.CreateButtonInfo("Arrange Party", IconTypes.Swap, KeyCommand.ArrangeParty);

        // Ten buttons laid out by RenderUI as two rows of five: indices 0-4 on the top row, 5-9 on
        // the bottom. The Name strings ("Pass", "Map" and so on) are matched in RenderUI's switch.
        ButtonInfo[] ButtonList = new ButtonInfo[]
        {
            GameUI.CreateButtonInfo("Pass", "Wait", IconTypes.Hourglass, KeyCommand.Wait),			// Pass
			GameUI.CreateButtonInfo("LeftTurn", "Turn Left", IconTypes.LeftTurn, KeyCommand.TurnLeft),			// LTurn
			GameUI.CreateButtonInfo("Up", "Move Forward", IconTypes.Up, KeyCommand.MoveForward),			 // Up
			GameUI.CreateButtonInfo("RightTurn", "Turn Right", IconTypes.RightTurn, KeyCommand.TurnRight),		// Rturn

			GameUI.CreateButtonInfo("Map", "Show Map", IconTypes.Map, KeyCommand.ShowMap),				// Map
			GameUI.CreateButtonInfo("Next", "Next Party", IconTypes.Swap, KeyCommand.NextParty),			// Next
			GameUI.CreateButtonInfo("Left", "Move Left", IconTypes.Left, KeyCommand.MoveLeft),			// Left
			GameUI.CreateButtonInfo("Down", "Move Back", IconTypes.Down, KeyCommand.MoveBackward),		// Down
			GameUI.CreateButtonInfo("Right", "Move Right", IconTypes.Right, KeyCommand.MoveRight),		// Right

			GameUI.CreateButtonInfo("Menu", "Main Menu", IconTypes.Settings, KeyCommand.Settings),		// Menu
		};

        // Assignment, not OR, so every button starts with only Silent before KeyHeld is added
        // below.
        foreach (var button in ButtonList)
            button.Options = GameUI.ButtonOptions.Silent;

        // Make some buttons activate without waiting for release.
        ButtonList[0].Options |= GameUI.ButtonOptions.KeyHeld;	// Pass
		// Indices 1-3 and 6-8 are the turn and move buttons, and 0 is Pass; Map, Next and Menu (4,
		// 5, 9) keep release-only activation.
		ButtonList[1].Options |= GameUI.ButtonOptions.KeyHeld; // Left Turn
		ButtonList[2].Options |= GameUI.ButtonOptions.KeyHeld;	// Up
		ButtonList[3].Options |= GameUI.ButtonOptions.KeyHeld;	// Right Turn
		ButtonList[6].Options |= GameUI.ButtonOptions.KeyHeld;	// Left
		ButtonList[7].Options |= GameUI.ButtonOptions.KeyHeld;	// Down
		ButtonList[8].Options |= GameUI.ButtonOptions.KeyHeld;	// Right

        this.Buttons = ButtonList;
    }

    /// <summary>
    /// Interpolates on a circular 0..1 range, taking the short way round when the gap exceeds half
    /// a turn. Example: start 0.9, end 0.1, value 0.5. end - start = -0.8 is less than -0.5, so
    /// diff = ((1 - 0.9) + 0.1) * 0.5 = 0.1, and the result is 1.0, moving forward past 1. Results
    /// can therefore leave 0..1, and Update wraps them.
    /// </summary>
    public static float Clerp(float start, float end, float value)
    {
        float min = 0.0f;
        float max = 1.0f;
        float half = Mathf.Abs((max - min) / 2.0f);
        float retval = 0.0f;
        float diff = 0.0f;
        if ((end - start) < -half)
        {
            diff = ((max - start) + end) * value;
            retval = start + diff;
        }
        else if ((end - start) > half)
        {
            diff = -((max - end) + start) * value;
            retval = start + diff;
        }
        else retval = start + (end - start) * value;
        return retval;
    }

    /// <summary>
    /// Mode is set to Default through the setter, which already destroys and clears m_activeMenu.
    /// </summary>
    public void Reset()
    {
        Mode = PlayerHudMode.Default;
        if (null != m_activeMenu)
        {
            Destroy(m_activeMenu);
        }
    }

    /// <summary>
    /// Runs each frame. It animates the compass, syncs the pause flag with the inventory view, and
    /// converts new attacked effects into flash overlays.
    /// </summary>
    void Update()
    {
        if (Game.CurrentMode == GameMode.Adventure)
        {
            float u = 0.0f;
            // The GridTransform is looked up every frame; this component must share its
            // GameObject.
            switch (this.GetComponent<GridTransform>().Direction)
            {
                case GridDirection.East: u = 0.00f + CompassUVOffset; break;
                case GridDirection.South: u = 0.25f + CompassUVOffset; break;
                case GridDirection.West: u = 0.50f + CompassUVOffset; break;
                case GridDirection.North: u = 0.75f + CompassUVOffset; break;
            }

            // The factor Time.deltaTime * 4 eases the compass roughly a quarter of the remaining
            // gap per 1/16 second rather than at a fixed speed.
            this.CompassUV.x = Clerp(this.CompassUV.x, u, Time.deltaTime * 4);

            // Clerp may overshoot below 0 or above 1 when crossing the seam; shifting by a whole
            // turn keeps x within -0.5..1.5 without a visible jump, since the texture repeats
            // every 1.0.
            if (this.CompassUV.x < -0.5f) { this.CompassUV.x += 1.0f; }
            else if (this.CompassUV.x > 1.5f) { this.CompassUV.x -= 1.0f; }
        }

        // A dialog (the game menu) keeps the pause it was opened with.
        if (null == UIManager.CurrentDialog)
            TurnManager.Instance.Paused = !(null == this.m_inventory.SelectedCharacter);

        // Add in any effects.
        for (int i = 0; i < this.Party.Members.Count; ++i)
        {
            // Only Character members carry effects that become overlays; other member types are
            // skipped.
            var chr = this.Party.Members[i] as Character;
            if (chr != null)
            {
                foreach (var effect in chr.Effects)
                {
                    if (effect is BattleEffectAttacked)
                    {
                        var attack = effect as BattleEffectAttacked;
                        m_modifiers.Add(
                            new VisualModifierFlash
                            {
                                Target = chr,
                                StartTime = Time.time,
                                Duration = 0.8f,
                                FlashRate = 0.2f,
                                NextFlash = Time.time,
                                Color = attack.Hit ? new Color(1, 0, 0, 0.5f) : new Color(1, 1, 1, 0.5f)
                            });
                    }
                }
                // Effects are consumed here, so each attacked effect spawns exactly one overlay.
                // Start clears them too, so effects from before the HUD existed are dropped.
                chr.Effects.Clear();
            }
        }
        // Expired overlays are dropped after new ones are added, so a freshly created overlay
        // always survives its first frame.
        m_modifiers.RemoveAll((VisualModifier vm) => { return vm.StartTime + vm.Duration < Time.time; });
    }

    /// <summary>
    /// Draws the HUD each GUI event. Save and Load keys are handled first and end the frame without
    /// drawing.
    /// </summary>
    void OnGUI()
    {
        // With an empty party nothing is drawn, including the empty placeholder profiles.
        if (this.Party.Members.Count == 0)
            return;

        if (Mode == PlayerHudMode.Hide)
            return;

        // Quick save and quick load are only accepted when no turn is being processed and the game
        // is in adventure mode.
        if ((TurnManager.Instance.Mode == TurnManager.TurnModes.Idle) && (Game.CurrentMode == GameMode.Adventure))
        {
            if (GameUI.KeyPressed(KeyCommand.Save))
            {

                // Looks up the scene object by name on each key press; the save and load are
                // skipped while the ClearMini mission is current.
                MissionManager missionManager = GameObject.Find("AdventureManager").GetComponent<MissionManager>();
                if (missionManager.CurrentMission != MissionType.ClearMini)
                {
                    SaveLoadXml.SaveGame(FlowController.Instance.SaveSlot);
                    MessageLog.AddMessage("Game Saved");
                }
                // Returning here skips drawing the HUD for that GUI event, even when the save was
                // skipped.
                return;
            }
            else if (GameUI.KeyPressed(KeyCommand.Load))
            {
                MissionManager missionManager = GameObject.Find("AdventureManager").GetComponent<MissionManager>();
                if (missionManager.CurrentMission != MissionType.ClearMini)
                {
                    SaveLoadXml.LoadGame(FlowController.Instance.SaveSlot);
                    MessageLog.AddMessage("Game Loaded");
                }
                return;
            }
        }

        // GameUI.Setup runs before BeginGroup so the group and RenderUI use the configured GUI
        // state.
        GameUI.Setup();

        // Begin UI space.
        GameUI.BeginGroup(this.UIRect);

        RenderUI();

        GameUI.EndGroup();
    }

    /// <summary>
    /// Draws the compass, the profile cells with their selection logic, the mode-specific buttons
    /// and the selected character's action menu. Several branches return early after changing Mode
    /// or invoking a callback, which skips the rest of the frame's drawing.
    /// </summary>
    private void RenderUI()
    {
        GUI.depth = GUIDepth;

        if (Game.CurrentMode == GameMode.Adventure)
        {
            if (ShowCompass)
            {
                GUI.DrawTextureWithTexCoords(this.CompassRect, Compass, CompassUV);
                GUI.DrawTexture(this.CompassMaskRect, CompassMask);
            }

            // Clicking the compass area opens the log dialog, even when ShowCompass is false and
            // nothing is drawn there.
            if (this.CompassRect.Contains(GameUI.MousePosition) && GameUI.GetMouseButtonUp(0))
            {
                UIManager.ShowDialog(this.LogDialog);
            }
        }

        for (int i = 0; i < this.Party.Members.Count; ++i)   // Character profiles
        {
            Character player = this.Party.Members[i] as Character;

            // Find which cell we're at and where to draw this profile.
            //   Cells are |0|1|, |2|3| etc.
            int cell = i / 2;

            // Empty slots (non-Character members) are never targetable. In Target mode
            // CanPlayerSelect must be set, which UseSkill does before switching to Target.
            bool targetable = null != player;
            if (Mode == PlayerHudMode.Target)
                targetable &= CanPlayerSelect(player);

            // Column is i % 2. The left column sits at 0 + offsetX, the right at 320 - profile
            // width - offsetX, so both are pulled inward by the same offset. Example: i = 3 gives
            // column 1, cell 1, x = 320 - W - offsetX, y = H + offsetY.
            float x = ((i % 2) * (320 - GameUI.BattleProfileWidth)) + GameUI.BattleProfileOffsetX * (1 - (i % 2) * 2);
            float y = (GameUI.BattleProfileHeight * cell) + GameUI.BattleProfileOffsetY;

            bool keyPressed = false;
            // Keys 1-8 select the matching profile, using KeyCode.Alpha1 + i.
            if (targetable && GameUI.KeyPressed(KeyCode.Alpha1 + i))
                keyPressed = true;

            // Cancel in inventory mode closes the inventory, unpauses and returns to Default. It
            // is checked inside the loop, so it fires on the first cell drawn.
            if (Mode == PlayerHudMode.Inventory && GameUI.KeyPressed(KeyCommand.Cancel))
            {
                this.m_inventory.SelectedCharacter = null;
                this.m_inventory.enabled = false;
                TurnManager.Instance.Paused = false;
                Mode = PlayerHudMode.Default;
                return;
            }

            // Display profile, accept input.
            if (GameUI.DrawBattleProfile(player, x, y, targetable, TurnManager.Instance.Mode == TurnManager.TurnModes.Battle) || keyPressed)
            {
                // In Target mode a click hands the clicked creature to the skill callback that
                // UseSkill installed; that callback resets Mode and clears itself.
                if (Mode == PlayerHudMode.Target && OnPlayerSelected != null)
                {
                    OnPlayerSelected(player);
                    return;
                }
                else if (TurnManager.Instance.Mode == TurnManager.TurnModes.Idle)
                {
                    // From Default, the first click moves to SelectPlayer; the SelectPlayer branch
                    // below then handles the same click in this frame.
                    if (Mode == PlayerHudMode.Default) Mode = PlayerHudMode.SelectPlayer;
                    if (Mode == PlayerHudMode.Inventory)
                    {
                        // Clicking the character already shown in the inventory closes it.
                        // Clicking another character switches the inventory to that character and
                        // makes it the only active member.
                        if (m_inventory.SelectedCharacter == player)
                        {
                            this.m_inventory.SelectedCharacter = null;
                            this.m_inventory.enabled = false;
                            TurnManager.Instance.Paused = false;

                            Mode = PlayerHudMode.Default;
                        }
                        else
                        {
                            // Unequip when loading up a new player.
                            foreach (var creature in this.Party.ActiveMembers) { creature.Active = false; }

                            player.Active = true;

                            m_inventory.SelectedCharacter = player;
                            this.m_inventory.enabled = true;
                            TurnManager.Instance.Paused = true;

                            Mode = PlayerHudMode.Inventory;
                        }
                    }
                    else if (Mode == PlayerHudMode.SelectPlayer || Mode == PlayerHudMode.Skill || Mode == PlayerHudMode.Item)
                    {
                        // The previously active member is captured before all are deactivated, so
                        // the comparison below can tell a second click on the same character,
                        // which toggles it off.
                        var activePlayer = this.Party.ActiveMembers.Where((Creature c) => { return c.Active; }).FirstOrDefault();

                        foreach (var creature in this.Party.ActiveMembers) { creature.Active = false; }

                        if (player == activePlayer)
                        {
                            // Deselect character, go back to player-select mode.
                            TurnManager.Instance.Paused = false;
                            Mode = PlayerHudMode.Default;
                        }
                        else
                        {
                            player.Active = true;
                        }

                        // If a skill or item menu was open, it is reopened for the newly clicked
                        // character. The Mode assignment inside those calls destroys the old menu.
                        if (Mode == PlayerHudMode.Skill)
                        {
                            SetSkillSelectionMode(player);
                            return;
                        }
                        else if (Mode == PlayerHudMode.Item)
                        {
                            SetItemSelectionMode(player);
                            return;
                        }
                    }
                }
            }

            // Highlight player that's "taking a hit".
            foreach (var effect in m_modifiers)
            {
                // Each overlay for this character applies its tint and draws a white quad over the
                // profile area.
                if (effect.Target == player)
                {
                    effect.Apply();
                    GUI.DrawTexture(
                        new Rect(x, y, GameUI.ProfileWidth, GameUI.ProfileHeight),
                        GameUI.White);
                    GUI.color = Color.white;
                }
            }

            // Show target value, not including toggle.
            if (targetable && Mode == PlayerHudMode.Target)
            {
                // Shows the 1-based number that matches the Alpha1 + i key shortcut.
                GameUI.Label(x + (GameUI.BattleProfileWidth / 2), y + (GameUI.ProfileHeight / 2) - 6, (i + 1).ToString(), TextAlignment.Center);
            }
        }

        // Now fill in any missing profiles w/ dummy characters.
        for (int i = this.Party.Members.Count; i < MaxCreatureSlots; ++i)
        {
            // Placeholders use the bare cell grid without BattleProfileOffsetX or
            // BattleProfileOffsetY.
            int cell = i / 2;
            GameUI.DrawBattleProfile(null,
                (i % 2) * (320 - GameUI.BattleProfileWidth),
                GameUI.BattleProfileHeight * cell, true, false);
        }

        // Disable draws no buttons; it is used while the arrange-party dialog is open, whose
        // OnDone returns the HUD to Default.
        if (Mode == PlayerHudMode.Disable)
        {
        }
        else if (Mode == PlayerHudMode.Target)
        {
            // OnSelectionCancel is called without a null check, so this button relies on UseSkill
            // having installed it before entering Target mode.
            if (GameUI.Button((320 - GameUI.ButtonWidth) * 0.5f,
                120 + GameUI.ButtonHeight,
                GameUI.CancelButton))
            {
                OnSelectionCancel();
            }
        }
        else if (Game.CurrentMode != GameMode.Adventure)
        {
            // This branch covers every non-adventure mode. Cancel returns to Default and calls
            // OnDone without a null check.
            if (GameUI.Button(
                (320 - GameUI.ButtonWidth) * 0.5f,
                240 - GameUI.ButtonHeight - GameUI.ButtonSpacing * 3,
                GameUI.CancelButton))
            {
                Mode = PlayerHudMode.Default;
                OnDone();
            }

            // Arrange party button.
            if (GameUI.Button(
                (320 - GameUI.ButtonWidth) * 0.25f,
                240 - GameUI.ButtonHeight - GameUI.ButtonSpacing * 3,
                this.m_arrangePartyButton))
            {
                // In world mode, arranging gathers every world party at this party's position and
                // hands them to WorldUI. This requires this Party to appear in Game.World.Parties.
                if (Game.CurrentMode == GameMode.World)
                {
                    // Just close this dialog, and go into arrange party mode.
                    if (OnDone != null)
                        OnDone();

                    foreach (var chr in this.Party.ActiveMembers)
                    {
                        chr.Active = false;
                    }
                    Mode = PlayerHudMode.Default;

                    // We need to include all the parties we're bumping into.
                    var parties = Game.World.FindParties(Game.World.Parties.Find((WorldParty p) => p.Party == this.Party).Position);
                    WorldUI.Instance.ManageParties(parties);
                    return;
                }
                else
                {
                    // Select "arrange party" mode.
                    ArrangePartyUI arrangeUI = UIManager.ShowDialog(this.ArrangePartyDialog) as ArrangePartyUI;
                    arrangeUI.Party = this.Party;
                    arrangeUI.OnDone = () => { Mode = PlayerHudMode.Default; };
                    Mode = PlayerHudMode.Disable;
                }
            }
        }
        else
        {
            // Movement buttons appear only in adventure mode, in Default mode, during Idle or
            // InteractUI turns, with no dialog open, while unpaused and with the inventory closed.
            // Otherwise the map is closed.
            if (Mode == PlayerHudMode.Default && Game.CurrentMode == GameMode.Adventure
                && ((TurnManager.Instance.Mode == TurnManager.TurnModes.Idle)
                    || (TurnManager.Instance.Mode == TurnManager.TurnModes.InteractUI))
                && (null == UIManager.CurrentDialog)
                && !TurnManager.Instance.Paused && (null == m_inventory.SelectedCharacter))
            {
                int ButtonRows = 2;
                // With the 10 buttons from Start this gives 5 columns.
                int ButtonCols = Buttons.Length / ButtonRows;

                PlayerController controller = GetComponent<PlayerController>();

                // Help button.
                if (GameUI.Button(this.HelpButtonPos.x, this.HelpButtonPos.y, HelpButton))
                {
                    var help = UIManager.ShowDialog(UIManager.Instance.HelpMenu);
                    // The HUD is hidden while help is open; OnGUI returns early in Hide mode until
                    // the dialog's OnDone restores Default.
                    help.OnDone = () => { Mode = PlayerHudMode.Default; };
                    Mode = PlayerHudMode.Hide;
                    return;
                }

                for (int i = 0; i < Buttons.Length; ++i)
                {
                    GameUI.ButtonOptions options = Buttons[i].Options | GameUI.ButtonOptions.Normal;
                    if (Buttons[i].Name == "Next")
                    {
                        // If we have other parties to toggle to, then enable the toggle button.
                        int count = Dungeon.Instance.Players.Sum((Transform p) => p.GetComponent<PlayerController>().enabled ? 1 : 0);
                        options = GameUI.ButtonOptions.Disabled;
                        if (count > 1)
                        {
                            options = GameUI.ButtonOptions.Normal;
                        }
                    }

                    // Under automation every button except Pass is disabled, and Pass then cancels
                    // the automated actions.
                    if (controller.IsAutomated && Buttons[i].Name != "Pass")
                    {
                        // If we're in autopilot, disable virtually everything.
                        options = GameUI.ButtonOptions.Disabled;
                    }

                    // We calculate our row here.
                    int row = i / ButtonCols;
                    float y = 185 + (row * GameUI.ButtonHeight);
                    float spacing = GameUI.ButtonSpacing * 4;
                    // Centres the row. With 5 columns and spacing s = ButtonSpacing * 4, the row
                    // is 5W + 4s wide, so the first x is (320 - 5W - 4s) / 2, and each column adds
                    // W + s.
                    float x = (320 - ((ButtonCols * GameUI.ButtonWidth) + ((ButtonCols - 1) * spacing))) * 0.5f;
                    x += (i % ButtonCols) * (GameUI.ButtonWidth + spacing);

                    if (GameUI.Button(x, y, Buttons[i], options))
                    {
                        switch (Buttons[i].Name)
                        {
                            case "Map":
                                // Toggles the map and always points it at this player's
                                // GridTransform, whether opening or closing.
                                GetComponent<MapUI>().enabled = !GetComponent<MapUI>().enabled;
                                GetComponent<MapUI>().PlayerTransform = GetComponent<GridTransform>();
                                break;

                            case "Menu":
                                var dialog = UIManager.ShowDialog(UIManager.Instance.GameMenu);
                                // Pauses while the game menu is open; Update leaves the pause
                                // alone while a dialog is current, and the menu's OnDone unpauses.
                                TurnManager.Instance.Paused = true;
                                dialog.OnDone = () => { TurnManager.Instance.Paused = false; };
                                break;

                            case "Next":
                                // We should toggle to the next player.
                                if (Dungeon.Instance.Players.Count > 1)
                                {
                                    // Walks forward from this player's index, wrapping with
                                    // modulo, until it finds a player whose PlayerController is
                                    // enabled, then gives that player focus.
                                    int iBasePlayer = Dungeon.Instance.Players.IndexOf(this.transform);
                                    int iNext = iBasePlayer;
                                    do
                                    {
                                        iNext = (iNext + 1) % Dungeon.Instance.Players.Count;
                                    } while (!Dungeon.Instance.Players[iNext].GetComponent<PlayerController>().enabled);
                                    TurnManager.Instance.SetFocusPlayer(Dungeon.Instance.Players[iNext]);
                                }
                                break;

                            case "Pass":
                                if (controller.IsAutomated)
                                {
                                    // Null actions clear the automated action queue; the pass
                                    // still counts as the user's act below.
                                    controller.SetActions(null);
                                }
                                else
                                {
                                    MessageLog.AddMessage("You wait a turn");

                                    // A manual pass idles, picks up clutter and activates objects
                                    // on the current cell before ending the turn.
                                    controller.ActIdle();

                                    CollectClutter();
                                    ActivateObjects();
                                }
                                // Every movement, turn and pass ends with UserActed so the turn
                                // manager advances; Map, Menu and Next do not.
                                TurnManager.Instance.UserActed();
                                break;

                            case "LeftTurn":
                                // +1 is a left turn and -1 a right turn in PlayerController's
                                // convention.
                                controller.ActTurn(+1);
                                TurnManager.Instance.UserActed();
                                break;

                            case "Left":
                                controller.ActMove(GridDirection.West);
                                TurnManager.Instance.UserActed();
                                break;

                            case "RightTurn":
                                controller.ActTurn(-1);
                                TurnManager.Instance.UserActed();
                                break;

                            case "Right":
                                controller.ActMove(GridDirection.East);
                                TurnManager.Instance.UserActed();
                                break;


                            case "Up":
                                controller.ActMove(GridDirection.North);
                                TurnManager.Instance.UserActed();
                                break;

                            case "Down":
                                controller.ActMove(GridDirection.South);
                                TurnManager.Instance.UserActed();
                                break;
                        }
                    }

                    // Increment.
                    x += GameUI.ButtonWidth + spacing;
                }
            }
            else
            {
                // Ensure map is closed.
                MapUI mapUI = GetComponent<MapUI>();
                if (null != mapUI)
                {
                    mapUI.enabled = false;
                }
            }
        }

        // Skills.
        if (TurnManager.Instance.Mode == TurnManager.TurnModes.Idle)
        {
            // Show skill options if player is selected.
            var activePlayer = this.Party.ActiveMembers.Where((Creature c) => { return c.Active; }).FirstOrDefault() as Character;
            // IndexOf returns -1 when no member is active; it is only used inside the null check
            // below.
            int activeIndex = this.Party.Members.IndexOf(activePlayer);
            if ((Mode == PlayerHudMode.Default || Mode == PlayerHudMode.SelectPlayer))
            {
                if (activePlayer != null)
                {
                    // Pause when this character is selected.
                    TurnManager.Instance.Paused = true;

                    // Calculate our cell.
                    float x = ((activeIndex % 2) * (320 - GameUI.BattleProfileWidth));
                    // Even-index profiles sit on the left, so actions go to their right. Odd-index
                    // profiles sit on the right, so actions go to their left, shifted by the full
                    // width of all action buttons.
                    if ((activeIndex % 2) == 0)
                        x += (GameUI.BattleProfileWidth + GameUI.ButtonSpacing);
                    else
                        x -= ((GameUI.ButtonWidth + GameUI.ButtonSpacing) * PlayerActions.Length);

                    // Vertically centres the button row inside the character's profile cell.
                    float y = (GameUI.BattleProfileHeight * (activeIndex / 2)) + (GameUI.BattleProfileHeight - GameUI.ButtonHeight) * 0.5f;

                    for (int i = 0; i < PlayerActions.Length; ++i)
                    {
                        if (GameUI.Button(x, y, PlayerActions[i]))
                        {
                            string name = PlayerActions[i].Name;
                            if ("Skill" == name)
                            {
                                SetSkillSelectionMode(activePlayer);
                                return;
                            }
                            else if ("Item" == name)
                            {
                                SetItemSelectionMode(activePlayer);
                                return;
                            }
                            else if ("Equip" == name)
                            {
                                // Opens the equipment inventory for the active character; setting
                                // SelectedCharacter also builds that character's skill and info
                                // lists.
                                Mode = PlayerHudMode.Inventory;
                                // Setup.
                                m_inventory.SelectedCharacter = activePlayer;
                                m_inventory.enabled = true;
                            }
                        }

                        x += GameUI.ButtonWidth + GameUI.ButtonSpacing;
                    }

                    if (GameUI.Button(
                    (320 - GameUI.ButtonWidth) * 0.5f,
                    240 - GameUI.ButtonHeight - GameUI.ButtonSpacing * 3,
                    GameUI.CancelButton))
                    {
                        // Return to main mode.
                        if (OnDone != null)
                            OnDone();

                        // All active members are cleared so the next frame starts with no
                        // selection.
                        foreach (var chr in this.Party.ActiveMembers)
                        {
                            chr.Active = false;
                        }
                        Mode = PlayerHudMode.Default;
                        return;
                    }

                    // Arrange party button.
                    if (GameUI.Button(
                        (320 - GameUI.ButtonWidth) * 0.25f,
                        240 - GameUI.ButtonHeight - GameUI.ButtonSpacing * 3,
                        this.m_arrangePartyButton))
                    {
                        // Show arrange-party dialog.
                        ArrangePartyUI arrangeUI = UIManager.ShowDialog(this.ArrangePartyDialog) as ArrangePartyUI;
                        arrangeUI.Party = this.Party;
                        arrangeUI.OnDone = () => { Mode = PlayerHudMode.Default; };
                        Mode = PlayerHudMode.Disable;
                        return;
                    }
                }

                // World mode doesn't require a player to be selected to deselect.
                if ((Game.CurrentMode != GameMode.Adventure) || (TurnManager.Instance.Paused))
                {
                    // Clicking elsewhere deselects, too.
                    if (GameUI.GetMouseButtonUp(0))
                    {
                        // Deselect party ("done").
                        if (OnDone != null)
                            OnDone();

                        // Close out all open windows, and pan to default.
                        if (null != activePlayer)
                        {
                            activePlayer.Active = false;
                        }
                        Mode = PlayerHudMode.Default;
                        return;
                    }
                }
            }
        }

        // Resets the tint in case a branch above left GUI.color changed.
        GUI.color = Color.white;
    }

    /// <summary>
    /// Runs a skill or item effect. For Friend-targeted skills it defers execution until a profile
    /// is chosen in Target mode. Otherwise it picks targets at once (all living members, one random
    /// living member, or the caller) and executes immediately. skillOwner is null for items, which
    /// skips PreExecute.
    /// </summary>
    void UseSkill(Creature self, Skill skill, int skillLevel, Creature skillOwner, string usedMessage, string usedOnMessage, System.Action onExecuteCallback, System.Action onCancelCallback)
    {
        // Check for needing targeting.
        if (skill.GetTargeting(skillOwner) == SkillTargetingMode.Friend)
        {
            // Look for a target first.
            this.Mode = PlayerHudMode.Target;
            MessageLog.SetStatus(skill.Name + ": Choose Target");

            this.OnPlayerSelected = (Creature c) =>
            {
                // Show target.
                var creatures = new List<Creature>();
                creatures.Add(c);
                // usedOnMessage still holds a "{0}" placeholder, which is filled here with the
                // chosen target's name.
                MessageLog.AddMessage(string.Format(usedOnMessage, c.Name));

                // In this targeted path the callback runs before PreExecute and Execute; in the
                // immediate path below it runs after PreExecute.
                if (onExecuteCallback != null)
                {
                    onExecuteCallback();
                }

                // Execute the skill.
                if (skillOwner != null)
                {
                    skill.PreExecute(null, skillLevel, skillOwner, creatures);
                }
                skill.Execute(null, skillLevel, skillOwner, creatures, false);

                // Unselect everything.
                this.Mode = PlayerHudMode.Default;
                MessageLog.ClearStatus();

                // Clear targeting logic.
                this.OnPlayerSelected = null;
                // All three callbacks are cleared after use so a stale skill cannot be triggered
                // by later Target mode clicks.
                this.CanPlayerSelect = null;
                this.OnSelectionCancel = null;
            };

            this.CanPlayerSelect = (Creature target) =>
            {
                return skill.CanTarget(target);
            };

            // Cancel restores Default and clears the callbacks without executing, so an item is
            // not consumed when targeting is cancelled.
            this.OnSelectionCancel = () =>
            {
                // Unselect everything.
                this.Mode = PlayerHudMode.Default;
                MessageLog.ClearStatus();

                if( onCancelCallback != null )
                {
                    onCancelCallback();
                }

                // Clear targeting logic.
                this.OnPlayerSelected = null;
                this.CanPlayerSelect = null;
                this.OnSelectionCancel = null;
            };
        }
        else
        {
            // Assume whole party or caster.
            var targets = new List<Creature>();
            if (skill.GetTargeting(skillOwner) == SkillTargetingMode.AllFriends || skill.GetTargeting(skillOwner) == SkillTargetingMode.All)
            {
                targets.AddRange(Party.LivingMembers);
            }
            else if( skill.GetTargeting(skillOwner) == SkillTargetingMode.RandomFriend )
            {
                // Picks a single random living member. The call is given the list
                // Party.LivingMembers, so the behaviour on an empty party depends on RandomEx.
                targets.Add( RandomEx.FromArray<Creature>(Party.LivingMembers) );
            }
            else if (skill.GetTargeting(skillOwner) == SkillTargetingMode.Self)
            {
                targets.Add(self);
            }
            else
            {
                // Any other targeting mode is logged, and the skill still executes with an empty
                // target list.
                Debug.LogError("Wrong targeting mode " + skill.GetTargeting(skillOwner));
            }

            MessageLog.AddMessage(usedMessage);

            // Execute the skill.
            if (skillOwner != null)
            {
                skill.PreExecute(null, skillLevel, skillOwner, targets);
            }
            if( onExecuteCallback != null )
            {
                onExecuteCallback();
            }
            skill.Execute(null, skillLevel, skillOwner, targets, false);
            this.Mode = PlayerHudMode.Default;
        }
    }

    /// <summary>
    /// Opens the skill menu for a character. Uses are made at the character's TotalLevel, with the
    /// character as owner.
    /// </summary>
    void SetSkillSelectionMode(Creature activePlayer)
    {
        this.Mode = PlayerHudMode.Skill;
        // The menu is stored as m_activeMenu after Mode is set, so the next Mode change destroys
        // it.
        BattleSkillUI ui = (Instantiate(SkillMenu) as BattleSkillUI);
        ui.Executor = activePlayer as Character;
        ui.AllowAutoHeal = true;
        // Filters skills by context: adventure-type skills in adventure mode, world-type skills
        // everywhere else.
        if (Game.CurrentMode == GameMode.Adventure)
            ui.SkillMode = SkillType.Adventure;
        else
            ui.SkillMode = SkillType.World;
        m_activeMenu = ui.gameObject;
        ui.OnUsed += (Skill skill) =>
        {
            UseSkill(activePlayer, skill, activePlayer.TotalLevel, activePlayer, 
                string.Format("{0} used {1}", activePlayer.Name, skill.Name),
                string.Format("{0} used {1} on ", activePlayer.Name, skill.Name) + "{0}",
                null, null );
        };
        ui.OnCancel += () => { this.Mode = PlayerHudMode.Default; };
    }
    /// <summary>
    /// Opens the item menu. A chosen item is cast to UsableItem and its Skill is run at the item's
    /// own SkillLevel with no owner. The item is removed from Game.Inventory through the execute
    /// callback, so it is only consumed if the effect actually executes.
    /// </summary>
    void SetItemSelectionMode(Creature activePlayer)
    {
        this.Mode = PlayerHudMode.Item;
        BattleItemUI ui = (Instantiate(ItemMenu) as BattleItemUI);
        ui.Executor = activePlayer as Character;
        ui.AllowAutoHeal = true;
        if (Game.CurrentMode == GameMode.Adventure)
            ui.ItemFilter = SkillType.Adventure;
        else
            ui.ItemFilter = SkillType.World;
        m_activeMenu = ui.gameObject;
        ui.OnUsed += (Item item) =>
        {
            UsableItem use = (UsableItem)item;
            Skill skill = use.Skill;

            UseSkill(activePlayer, skill, use.SkillLevel, null,
                string.Format("{0} used {1}", activePlayer.Name, use.BaseName),
                string.Format("{0} used {1} on ", activePlayer.Name, use.BaseName) + "{0}",
                ()=> { Game.Inventory.Remove( use ); }, 
                null );
        };
        ui.OnCancel += () => { this.Mode = PlayerHudMode.Default; };
    }

    /// <summary>
    /// Sends the player's grid position to every component under the dungeon that implements
    /// PlayerActivateObject; with DontRequireReceiver, having no handler raises no error.
    /// </summary>
    public void ActivateObjects()
    {
        // Get our position.
        var pos = GetComponent<GridTransform>().Position;

        // Send an event to all dungeons.
        Dungeon.Instance.BroadcastMessage("PlayerActivateObject", pos, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Broadcasts PlayerCollectClutter with no argument; objects under the dungeon decide for
    /// themselves whether the player is on their cell.
    /// </summary>
    private void CollectClutter()
    {
        Dungeon.Instance.BroadcastMessage("PlayerCollectClutter", SendMessageOptions.DontRequireReceiver);
    }
}
