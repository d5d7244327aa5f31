/*
 * Drives the world-map screen: it scrolls and zooms the view, selects parties, towns and objects,
 * moves parties, hands off to object interactions and builds minimap textures. Per-frame `Update`
 * handles input, camera tours and timed movement steps, while `OnGUI` draws the control panel,
 * town list, party portraits and the multi-select bar and reacts to clicks. Everything hangs on
 * the `Mode` property, whose setter clears selection and multi-select state, so the order of
 * setting `Mode` and selection fields matters. New games run a four-step hero recruitment before
 * play starts, and static helpers paint terrain, object and party maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using IconTypes = GameUI.IconTypes;

public class WorldUI : MonoBehaviour
{
    /// <summary>
    /// Assigned to `GUI.depth` at the start of each `OnGUI` pass, which sets this component's draw
    /// order against other GUI scripts.
    /// </summary>
    public int GUIDepth = 1;

    /// <summary>
    /// The first `HexTileRenderer` found on the "World Renderer" object in `Awake`; all tile, world
    /// and screen conversions go through it.
    /// </summary>
    private HexTileRenderer m_renderer;

    public Texture2D Background;

    public Transform GuildUI;

    public UIDialog WorldObjectUI;
    public UIDialog VictoryDialog;
    public UIDialog DefeatDialog;
    public UIDialog RecruitDialog;
    public UIDialog GeneralDialog;
    public Transform PartyInventoryUI;
    public UIDialog WorldMapDialog;
    public UIDialog WizardSelectDialog;
    public UIDialog ManagePartyDialog;

    public Vector2 PartyProfilePosition;

    /// <summary>
    /// Seconds between movement steps while parties walk; `Update` takes one step each time the
    /// movement timer passes this value.
    /// </summary>
    public float MovementRate = 0.5f;

    /// <summary>
    /// Width of the edge strip, in `GameUI.MousePosition` units, where hovering the mouse scrolls
    /// the map.
    /// </summary>
    public float ScrollBorderSize = 16.0f;

    public Rect TownProfileArea;

    public Rect ControlPanelArea;

    public Rect WorldTileArea;

    public int DebugLoadSave = 0;

    /// <summary>
    /// Index into `Game.World.Towns` of the first entry the town column tries to draw; the scroll
    /// buttons in `OnGUI` move it by one.
    /// </summary>
    private int m_firstTownIndex = 0;

    public int PathType = 0;
    public int PathHeuristicMul = 0;
    public int PathHeuristicDiv = 1;

    /// <summary>
    /// Backing field for `Mode`; assign through the property so its clean-up side effects run.
    /// </summary>
    private UIMode m_uiMode = UIMode.Default;
    /// <summary>
    /// Set by `BeginNextTurn` so that, once movement finishes with no auto-interaction pending,
    /// `Update` saves and advances the turn.
    /// </summary>
    private bool m_autoNextTurn = false;

    /// <summary>
    /// Party the UI acts on; cleared whenever `Mode` becomes `Default`.
    /// </summary>
    private WorldParty m_selectedParty = null;
    /// <summary>
    /// Accumulates frame time during movement modes; each step subtracts `MovementRate` so leftover
    /// time carries over.
    /// </summary>
    private float m_movementTimer = 0.0f;

    private WorldObject m_selectedObject = null;

    /// <summary>
    /// Tile whose entities the multi-select bar shows; (-1, -1) until the first multi-select.
    /// </summary>
    private Point m_multiselectedTile = new Point(-1, -1);
    /// <summary>
    /// Party that was selected when the multi-select bar opened, or null when it opened from
    /// `Default` mode; reset by the `Mode` setter on leaving `MulitSelect`.
    /// </summary>
    private WorldParty m_multiselectedParty = null;
    private List<WorldEntity> m_multiselectedEntities = null;

    /// <summary>
    /// Buttons for the multi-select bar, built lazily in `OnGUI` in the same order as
    /// `m_multiselectedEntities`, with any extra buttons appended after them.
    /// </summary>
    private List<ButtonInfo> m_multiselectedIcons = null;

    /// <summary>
    /// World-space point at the centre of the screen; copied to the renderer each frame with its
    /// fraction dropped.
    /// </summary>
    public Vector2 View = new Vector2(0, 0);

    public float Magnification = 1.0f;
    /// <summary>
    /// World units scrolled per second at magnification 1; `UpdateInput` divides by
    /// `Magnification`.
    /// </summary>
    public int ScrollRate = 128;
    /// <summary>
    /// Fraction of the remaining distance the camera tour covers per second, since it lerps by
    /// `deltaTime * ViewScrollRate` each frame.
    /// </summary>
    public float ViewScrollRate = 0.5f;

    /// <summary>
    /// Queue of camera stops for `ShowViewPoints` mode. `Update` appends a stop back at the current
    /// view and a null end marker, then clears the list when it reaches that marker.
    /// </summary>
    private List<ViewPoint> m_viewPoints = new List<ViewPoint>();
    /// <summary>
    /// Mode to return to when the camera tour ends.
    /// </summary>
    private UIMode m_preViewMode = UIMode.Default;

    /// <summary>
    /// Zoom target and start values; `UpdateInput` blends between them over one second of
    /// `m_zoomTimer`.
    /// </summary>
    private float m_nextMagnification = 0.0f;
    private float m_prevMagnification = 0.0f;
    private float m_zoomTimer = 0.0f;

    private ButtonInfo m_helpButton;
    private ButtonInfo m_questLogButton;
    private ButtonInfo m_menuButton;
    private ButtonInfo m_moveButton;
    private ButtonInfo m_endTurnButton;
    private ButtonInfo m_miniMapButton;
    private List<ButtonInfo> m_townButtons;

    public int DungeonLevelDistance = 6;
    public int DungeonLevelNoise = 4;

    /// <summary>
    /// UI states. Movement modes step parties on a timer, the three interaction modes poll the
    /// selected object each GUI pass, and `MulitSelect` shows the choice bar over a tile.
    /// </summary>
    public enum UIMode
    {
        Default,
        ShowViewPoints,

        EventSelected,
        ResolveEvent,
        PartySelected,
        PartyObjectInteraction,
        ObjectSelected,
        DialogSelected,
        PartyInventory,
        PartyMovement,
        SinglePartyMovement,
        MulitSelect
    }
    
    public HexTileRenderer TileRenderer
    {
        get
        {
            return m_renderer;
        }
    }

    /// <summary>
    /// Changing mode also resets state: entering `Default` drops the selected party and object, and
    /// any mode other than `MulitSelect` drops all multi-select data. Code that needs
    /// `m_multiselectedParty` after a mode change must copy it first.
    /// </summary>
    public UIMode Mode
    {
        get { return m_uiMode; }
        private set
        {
            m_uiMode = value;

            if (m_uiMode == UIMode.PartySelected)
            {
                // Reports the first party selection to the tutorial system.
                TutorialManager.SetState("PartySelected", true);
            }
            if (m_uiMode == UIMode.Default)
            {
                m_selectedParty = null;
                m_selectedObject = null;
            }

            if (m_uiMode != UIMode.MulitSelect)
            {
                m_multiselectedIcons = null;
                m_multiselectedParty = null;
                m_multiselectedEntities = null;
            }
        }
    }

    /// <summary>
    /// Single live instance, set in `Awake`.
    /// </summary>
    public static WorldUI Instance { get; private set; }

    /// <summary>
    /// Returns to `Default`, which through the `Mode` setter also clears the selected party and
    /// object.
    /// </summary>
    public void PartyDestroyed()
    {
        Mode = UIMode.Default;
    }

    public WorldParty SelectedParty
    {
        get { return m_selectedParty; }
    }

    public WorldObject SelectedObject
    {
            get { return m_selectedObject; }
    }

    /// <summary>
    /// Registers the singleton: a second instance destroys its own game object, and the first
    /// becomes `Instance`. It then caches the renderer and builds the fixed control-panel buttons
    /// with their key bindings.
    /// </summary>
    private void Awake()
    {
        if (null != Instance)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }

        HexTileRenderer[] renderers = GameObject.Find("World Renderer").GetComponents<HexTileRenderer>();
        m_renderer = renderers[0];

        m_helpButton = GameUI.CreateButtonInfo("Encyclopedia", IconTypes.Help, KeyCommand.ShowHelp);
        m_questLogButton = GameUI.CreateButtonInfo("Quest Log", IconTypes.Map, KeyCommand.QuestLog);
        m_miniMapButton = GameUI.CreateButtonInfo("View World", IconTypes.World, KeyCommand.ShowWorldMap);
        m_menuButton = GameUI.CreateButtonInfo("Settings", IconTypes.Settings, KeyCommand.Settings);

        m_moveButton = GameUI.CreateButtonInfo("Move Heroes", IconTypes.Move, KeyCommand.MovePlayers);
        m_endTurnButton = GameUI.CreateButtonInfo("End Turn", IconTypes.Hourglass, KeyCommand.EndTurn);
    }

    /// <summary>
    /// Resets zoom to 1 with no blend in progress and centres the view on the first town. If there
    /// is a party, it selects the first one. A world turn of -1 marks a fresh game: the turn
    /// becomes 0 and hero recruitment begins.
    /// </summary>
    private void Start()
    {
        Mode = UIMode.Default;
        m_autoNextTurn = false;

        Magnification = 1.0f;
        m_zoomTimer = 0.0f;
        m_nextMagnification = Magnification;
        m_prevMagnification = Magnification;

        // `First()` throws when the world has no towns, so this screen expects at least one town.
        Point initialViewFocus = Game.World.Towns.First().Position;
        View = m_renderer.TileToWorld(initialViewFocus.X, initialViewFocus.Y);
        m_renderer.View = View;
        m_renderer.Magnification = Magnification;

        WorldParty party = Game.World.Parties.FirstOrDefault();
        if (party != null)
        {
            m_selectedParty = party;
            // The party is stored before `Mode` is set; `PartySelected` does not clear it, so
            // selection survives.
            Mode = UIMode.PartySelected;
        }

        SetTownButtons();

        if (Game.World.Turn == -1)
        {
            Game.World.Turn = 0;
            SetupInitialParty();
        }
    }

    /// <summary>
    /// Builds a general dialog that states the hero level cap read from the `TurnManager` on the
    /// "AdventureManager" object and offers a Buy button next to OK.
    /// </summary>
    private void ShowDemoLimits()
    {
        TurnManager tm = GameObject.Find("AdventureManager").GetComponent<TurnManager>();
        int maxLevel = tm.MaxDemoLevel;

        AdventureDialogUI theDialog = UIManager.ShowDialog(GeneralDialog) as AdventureDialogUI;
        theDialog.Title = "Heroes of a Broken Land Demo";
        theDialog.Text = "Welcome to the Demo version of Heroes of a Broken Land." +
            "\n\n"+
            "This is the complete game, with one major exception: your heroes will be limited to Level "+maxLevel.ToString()+
            "\n\n" +
            "\n"+
            "Purchase the full game by clicking on the Buy icon.\n\n";
        theDialog.Buttons = new ButtonInfo[] { GameUI.CreateButtonInfo("Buy", "Buy the Full Game", IconTypes.Buy), GameUI.OkButton };

        // Only the "Buy" choice acts, by opening an external web page; any other choice just
        // closes the dialog.
        theDialog.OnChoice = (string choice) =>
            {
                if (choice == "Buy")
                {
                    Application.OpenURL("http://www.games-studio.example/heroes-of-a-broken-land?demo=1");
                }
            };

    }

    /// <summary>
    /// Adds starting consumables to the shared inventory, then opens four recruit dialogs that
    /// together fill a six-slot party. The component stays disabled until recruitment completes.
    /// </summary>
    private void SetupInitialParty()
    {
          Game.Inventory.Add(ItemGenerator.GenerateItem("Healing Vial"));
          Game.Inventory.Add(ItemGenerator.GenerateItem("Healing Vial"));
          Game.Inventory.Add(ItemGenerator.GenerateItem("Healing Vial"));
          Game.Inventory.Add(ItemGenerator.GenerateItem("Magic Vial"));
          Game.Inventory.Add(ItemGenerator.GenerateItem("Magic Vial"));
          Game.Inventory.Add(ItemGenerator.GenerateItem("Magic Vial"));
          Game.Inventory.Add(ItemGenerator.GenerateItem("Life Potion"));
          Game.Inventory.Add(ItemGenerator.GenerateItem("Life Potion"));
          Game.Inventory.Add(ItemGenerator.GenerateItem("Life Potion"));


        // Turns off `Update` and `OnGUI` for this component while the recruit dialogs are up; the
        // final recruit callback turns it back on.
        enabled = false;
        Party party = new Party(6);
        Point startPos = Game.World.Towns.First().Position;
        // The party starts on the tile one step along X from the first town.
        startPos.X++;

        // Starting recruits roll at the difficulty's starting quality; the old value is kept in
        // the closure and restored only when the party is assembled.
        HeroQuality oldHeroQuality = Game.Difficulty.HeroQuality;
        Game.Difficulty.HeroQuality = Game.Difficulty.StartingHeroQuality;

        // One reroll counter, eight rolls by default, shared by all four dialogs, so rerolls spent
        // in one dialog are gone for the others.
        CharacterReroll rolls = new CharacterReroll();
        ButtonInfo rerollButton = GameUI.CreateButtonInfo("Reroll", IconTypes.Dice);
        for (int i = 0; i < 4; i++)
        {
            // Slots and preselected choices count down: the dialog made when i = 0 uses slot 3,
            // and the one made when i = 3 uses slot 0. Each lambda captures its own copies of
            // these locals.
            int partyOrder = 3 - i;
            int choiceIndex = 3 - i;
            PlayerRecruitUI recruitDialog = UIManager.ShowDialog(RecruitDialog) as PlayerRecruitUI;
            recruitDialog.BaseCharacter = Character.CreatePlayer(ClassManager.Instance.BlankClass, 1, null, null, null);
            recruitDialog.Cost = new TownResources();
            recruitDialog.CanRefuse = false;
            recruitDialog.SelectedCharacterIndex = choiceIndex;
            recruitDialog.OnDone = () =>
                {
                    recruitDialog.SelectedCharacter.SetStartingEquipment();
                    party.AddToParty(recruitDialog.SelectedCharacter, partyOrder);
                    // Only the slot-3 dialog, the first one created, assembles the party at
                    // `startPos`, restores hero quality and re-enables this component. The party
                    // goes into the world when that dialog finishes.
                    if (partyOrder == 3)
                    {
                        Game.World.AssembleParty(party, startPos);
                        Game.Difficulty.HeroQuality = oldHeroQuality;
                        this.enabled = true;
                    }
                };
            // Draws an extra Reroll button under each recruit dialog. It sits four
            // button-plus-spacing widths left of the dialog's right edge, just below the bottom,
            // and is disabled once the shared count reaches zero.
            recruitDialog.OnGuiCallback = (PlayerRecruitUI dialog) =>
                {
                    float rerollX = dialog.DialogArea.xMax - (GameUI.ButtonSpacing + GameUI.ButtonWidth) * 4.0f;
                    float rerollY = dialog.DialogArea.yMax + GameUI.ButtonSpacing + 2.0f;
                    if (GameUI.Button(rerollX, rerollY, rerollButton, rolls.numRolls>0))
                    {
                        rolls.numRolls--;
                        // A single attribute roll is applied to the base character and to every
                        // class choice, so all options in the dialog share the new attributes.
                        CreatureAttributes attributes = Character.RollAttributes();
                        dialog.BaseCharacter.BaseAttributes = attributes;
                        dialog.BaseCharacter.UpdateStats();
                        foreach (Character c in dialog.CharacterChoices)
                        {
                            c.BaseAttributes = attributes;
                            c.UpdateStats();
                        }
                    }
                    if (rolls.numRolls > 0)
                    {
                        GameUI.Label(rerollX + GameUI.ButtonWidth*0.5f, rerollY + GameUI.ButtonHeight - 1, rolls.numRolls + " re-rolls left", TextAlignment.Center);
                    }
                };
        }

        // Shown after the four recruit dialogs are created.
        ShowDialog("A World To Explore",
            "You arrive at an island adrift in the endless void. One of countless Fragments of the Old World, all that remains of that shattered land. It is your duty "+
            "to heal these Fragments.\n\nExplore the land and recover the Crystal Heart, only then can you heal this Fragment.\n\nYou have gathered 4 Heroes to begin your quest.\n");
    }

    /// <summary>
    /// On entering world mode, the first music clip plays on turn 0 and a random clip on later
    /// turns.
    /// </summary>
    private void GameModeChanged()
    {
        if (Game.CurrentMode == GameMode.World)
        {
            AudioClip musicClip = Music[0];
            if (Game.World.Turn > 0)
            {
                musicClip = RandomEx.FromArray(Music);
            }
            FlowController.Instance.PlayMusic(musicClip);
        }
    }

    public AudioClip[] Music;

    /// <summary>
    /// Builds one button per town, using frame 0 of the town icon's animation from the world
    /// texture atlas. The list must stay parallel to `Game.World.Towns`, because `OnGUI` looks
    /// buttons up by town index.
    /// </summary>
    private void SetTownButtons()
    {
        m_townButtons = new List<ButtonInfo>();
        foreach (Town t in Game.World.Towns)
        {
            AnimatedTextureAtlas atlas = FlowController.Instance.WorldTextures;
            TextureAnimationEntry entry = atlas.Animations[t.Type.IconAnimations[t.Icon]];
            m_townButtons.Add(GameUI.CreateButtonInfo(string.Empty, t.Name, m_renderer.TileSet, entry.Frames[0], KeyCommand.None));
        }
    }

    /// <summary>
    /// After a load, resets the UI, jumps to the first town if it is off screen, and rebuilds the
    /// town buttons so their indices match the loaded town list.
    /// </summary>
    private void GameLoaded()
    {
        Mode = UIMode.Default;

        SetViewFocus(Game.World.Towns.First().Position);
        SetTownButtons();
    }

    /// <summary>
    /// Opens the general dialog with only a title and text.
    /// </summary>
    public void ShowDialog(string title, string text)
    {
        AdventureDialogUI theDialog = UIManager.ShowDialog(GeneralDialog) as AdventureDialogUI;
        theDialog.Title = title;
        theDialog.Text = text;
    }

    /// <summary>
    /// Selects the dungeon and the active party before entering, so that the
    /// `PartyObjectInteraction` polling in `OnGUI` acts on this dungeon.
    /// </summary>
    public void LoadDungeon(List<WorldParty> parties, int activeParty, DungeonWorldObject wo)
    {
        m_selectedObject = wo;
        m_selectedParty = Game.World.Parties[activeParty];
        Mode = UIMode.PartyObjectInteraction;

        wo.EnterDungeon(parties, activeParty);
    }

    public bool WorldGenTest = false;

    /// <summary>
    /// Each frame: test mode keeps restarting world generation; otherwise it reads scroll input,
    /// advances any camera tour, and steps party movement on its timer.
    /// </summary>
    void Update()
    {
        if (WorldGenTest)
        {
            // Test mode starts a fresh normal-size world with a random seed every frame and skips
            // all other processing.
            FlowController.Instance.WorldSettings = new GameWorldSettings()
            {
                Id = MyRandom.Range(0, int.MaxValue),
                WorldSize = GameWorldSize.Normal
            };
            FlowController.Instance.StartGame();
            return;
        }

        UpdateInput();

        if (Mode == UIMode.ShowViewPoints)
        {
            // A non-null last entry means new stops were queued since the tour started, so a
            // return-to-current-view stop and a null end marker are appended. A list of [A, B]
            // becomes [A, B, here, null].
            if (m_viewPoints.Count > 0)
            {
                if (m_viewPoints.Last() != null)
                {
                    m_viewPoints.Add(new ViewPoint { Position = View });
                    m_viewPoints.Add(null);
                }
                ViewPoint current = m_viewPoints[0];

                if (current.Message != null)
                {
                    MessageLog.AddMessage(current.Message);
                    current.Message = null;
                }

                // Exponential approach: each frame covers a fraction of the remaining gap, so the
                // camera slows as it nears the stop.
                View = Vector2.Lerp(View, current.Position, Time.deltaTime * ViewScrollRate);
                m_renderer.View = View;

                float dist = (current.Position - View).sqrMagnitude;
                // Squared distance under 0.1 (about 0.32 units) counts as arrived; the view snaps
                // to the stop and the next entry becomes current.
                if (dist < 0.1f)
                {
                    View = current.Position;
                    m_viewPoints.RemoveAt(0);
                }

                // Safe to index here because the null marker is removed only by this `Clear`.
                // Reaching it ends the tour, and the next frame restores the earlier mode.
                if (m_viewPoints[0] == null)
                {
                    m_viewPoints.Clear();
                }
            }
            else
            {
                Mode = m_preViewMode;
                // Guards against returning into the tour itself, which would otherwise loop
                // forever with an empty queue.
                if (Mode == UIMode.ShowViewPoints)
                {
                    Mode = UIMode.Default;
                }
            }
        }

        if ( Mode == UIMode.PartyMovement ||
            Mode == UIMode.SinglePartyMovement)
        {
            m_movementTimer += Time.deltaTime;
            // A timer preset to `0.8 * MovementRate` fires its first step after `0.2 *
            // MovementRate`; with 0.5 seconds, that is after 0.1 seconds, then every 0.5 seconds.
            if (m_movementTimer > MovementRate)
            {
                m_movementTimer -= MovementRate;
                bool tick = false;
                if (Mode == UIMode.SinglePartyMovement)
                {
                    if (m_selectedParty != null)
                    {
                        tick = Game.World.MoveParty(m_selectedParty);
                    }
                }
                else
                {
                    // In `PartyMovement` every party steps. `tick` is true while any movement
                    // happened this step, so false means all walking has ended.
                    tick = Game.World.MoveParties();
                }
                // The camera follows the selected party after every step.
                if (SelectedParty != null)
                SetView(SelectedParty.Position);

                if (!tick)
                {
                    if (m_selectedParty != null)
                    {
                        // Leaves a camera tour started during movement running instead of
                        // overriding it.
                        if (Mode != UIMode.ShowViewPoints) Mode = UIMode.PartySelected;
                    }
                    else
                    {
                        Mode = UIMode.Default;
                    }

                    // After movement stops, the first party with no remaining path that stands on
                    // an object wanting automatic interaction starts that interaction and cancels
                    // any pending turn end.
                    foreach (WorldParty p in Game.World.Parties)
                    {
                        if (p.Path == null)
                        {
                            WorldObject wo = Game.World.FindObject(p.Position);
                            if (wo != null && wo.AutoInteraction(p) && wo.WantInteraction(p))
                            {
                                SetViewFocus(p.Position);
                                m_selectedParty = p;
                                m_selectedObject = wo;                                
                                Mode = UIMode.PartyObjectInteraction;
                                wo.BeginInteraction(SelectedParty);
                                m_autoNextTurn = false;
                                return;
                            }
                        }
                    }

                    // End-of-turn sequence: write stats, autosave to the current slot, advance the
                    // world turn, then run a camera tour over any stops queued during the turn
                    // change.
                    if (m_autoNextTurn)
                    {
                        Game.Stats.Write();
                        SaveLoadXml.AutoSaveGame(FlowController.Instance.SaveSlot);
                        Game.World.NextTurn();
                        m_autoNextTurn = false;
                        if (Mode != UIMode.ShowViewPoints)
                        {
                            m_preViewMode = Mode;
                        }
                        Mode = UIMode.ShowViewPoints;
                    }
                }
            }
        }
    }

    public void AddViewPoint(Point focus)
    {
        AddViewPoint(focus, null);
    }

    /// <summary>
    /// Converts the tile to world space and queues it as a tour stop with an optional log message.
    /// It saves the current mode only when no tour is already running, so the mode to return to is
    /// not overwritten.
    /// </summary>
    public void AddViewPoint(Point focus, string msg)
    {
        Vector2 viewFocus = m_renderer.TileToWorld(focus);

        m_viewPoints.Add(new ViewPoint { Position = viewFocus, Message = msg });
        if (Mode != UIMode.ShowViewPoints)
        {
            m_preViewMode = Mode;
        }
        Mode = UIMode.ShowViewPoints;
    }

    public Vector2 WorldToTile(Vector2 pos)
    {
        return m_renderer.WorldToTile(pos);
    }

    public Vector2 TileToScreen(Point tile)
    {
        return m_renderer.TileToScreen(tile);
    }

    public bool IsTileInView(Point focus)
    {
        return IsInView(m_renderer.TileToWorld(focus));
    }

    /// <summary>
    /// The visible world rect is the screen size divided by magnification, centred on `View`; a
    /// 640x480 screen at magnification 2 shows a 320x240 area.
    /// </summary>
    public bool IsInView(Vector2 point)
    {
        Rect view = new Rect(View.x - Screen.width*0.5f/Magnification, View.y - Screen.height*0.5f/Magnification, Screen.width/Magnification, Screen.height/Magnification);
        return view.Contains(point);
    }

    /// <summary>
    /// Centres the view on a tile unconditionally.
    /// </summary>
    public void SetView(Point focus)
    {
        Vector2 pt = m_renderer.TileToWorld(focus);
        View = pt;
        m_renderer.View = View;
    }

    /// <summary>
    /// Recentres only when the tile is off screen, which avoids jumps for targets already visible.
    /// </summary>
    private void SetViewFocus(Point focus)
    {
        Vector2 pt = m_renderer.TileToWorld(focus);

        if (!IsInView(pt))
        {
            View = pt;
            m_renderer.View = View;
        }
    }

    /// <summary>
    /// Reads scroll input in `Default` and `PartySelected` modes, then always advances the zoom
    /// blend and pushes view and zoom to the renderer.
    /// </summary>
    private void UpdateInput()
    {
        if (Mode == UIMode.Default || Mode == UIMode.PartySelected)
        {
            bool scrollLeft = GameUI.KeyPressedUpdate(KeyCommand.ScrollMapLeft);
            bool scrollRight = GameUI.KeyPressedUpdate(KeyCommand.ScrollMapRight);
            bool scrollDown = GameUI.KeyPressedUpdate(KeyCommand.ScrollMapDown);
            bool scrollUp = GameUI.KeyPressedUpdate(KeyCommand.ScrollMapUp);

            // Edge scrolling only applies while the real mouse is inside the window. The edges are
            // tested in `GameUI.MousePosition` coordinates against fixed extents of 320 and 240.
            Rect screenRect = new Rect(0, 0, Screen.width, Screen.height);
            if (screenRect.Contains(Input.mousePosition))
            {
                if (GameUI.MousePosition.x < ScrollBorderSize)
                {
                    if (Input.mousePosition.x >= 0)
                    {
                        scrollLeft = true;
                    }
                }
                if (GameUI.MousePosition.x > 320.0f - ScrollBorderSize)
                {
                    if (Input.mousePosition.x < Screen.width)
                    {
                        scrollRight = true;
                    }
                }
                if (GameUI.MousePosition.y < ScrollBorderSize)
                {
                    if (Input.mousePosition.y >= 0)
                    {
                        scrollUp = true;
                    }
                }
                if (GameUI.MousePosition.y > 240.0f - ScrollBorderSize)
                {
                    if (Input.mousePosition.y < Screen.height)
                    {
                        scrollDown = true;
                    }
                }
            }
            // Scroll speed is in screen terms: at magnification 2 and rate 128 the view moves 64
            // world units per second.
            float scrollDist = ScrollRate / Magnification;
            if (scrollUp)
            {
                View.y -= Time.deltaTime * scrollDist;
            }
            if (scrollDown)
            {
                View.y += Time.deltaTime * scrollDist;
            }
            if (scrollRight)
            {
                View.x += Time.deltaTime * scrollDist;
            }
            if (scrollLeft)
            {
                View.x -= Time.deltaTime * scrollDist;
            }
        }
        m_zoomTimer += Time.deltaTime;
        // `Mathf.Lerp` clamps its factor to 1, so after one second the blend holds at the target.
        // The block below then makes that target the new start.
        Magnification = Mathf.Lerp(m_prevMagnification, m_nextMagnification, m_zoomTimer);
        if (m_zoomTimer >= 1.0f)
        {
            Magnification = m_nextMagnification;
            m_prevMagnification = Magnification;
        }

        // The renderer gets whole-number view coordinates, while `View` keeps its fractional part
        // for smooth scrolling.
        m_renderer.View.x = (int)(View.x);
        m_renderer.View.y = (int)(View.y);
        m_renderer.Magnification = Magnification;
    }

    /// <summary>
    /// Starts stepping every party without ending the turn afterwards; the timer preset gives a
    /// short first delay.
    /// </summary>
    private void AutoMove()
    {
        Mode = UIMode.PartyMovement;
        m_movementTimer = MovementRate * 0.8f;
        m_autoNextTurn = false;
    }

    /// <summary>
    /// Like `AutoMove`, but flags `Update` to end the turn once all movement stops.
    /// </summary>
    private void BeginNextTurn()
    {
        Mode = UIMode.PartyMovement;
        m_movementTimer = MovementRate * 0.8f;
        m_autoNextTurn = true;
    }

    /// <summary>
    /// Lists the parties and then the objects on a tile, in that order; a hidden tile yields an
    /// empty list.
    /// </summary>
    private List<WorldEntity> SelectAllEntities(Point pos)
    {
        List<WorldEntity> result = new List<WorldEntity>();

        if (!Game.World.IsTileVisible(pos))
        {
            return result;
        }

        List<WorldParty> parties = Game.World.Parties.FindAll((WorldParty wp) => { return wp.Position == pos; });
        List<WorldObject> objects = Game.World.Objects.FindAll((WorldObject wo) => { return wo.Position == pos; });
        
        foreach (var p in parties)
        {
            result.Add(p);
        }
        foreach (var o in objects)
        {
            result.Add(o);
        }
        return result;
    }

    /// <summary>
    /// Click handling for `Default` mode. More than one party or town on the tile opens the
    /// multi-select bar, a single party selects it, and a town-only tile starts that object's
    /// interaction. Returns true only when the clicked party was already selected.
    /// </summary>
    private bool SelectEntities(Point pos)
    {
        if (!Game.World.IsTileVisible(pos))
        {
            return false;
        }

        List<WorldEntity> entities = SelectAllEntities(pos);

        if (entities.Count == 0)
        {
            Mode = UIMode.Default;
            return false;
        }

        int numParties = 0;
        int numTowns = 0;
        int numObjects = 0;
        foreach (var e in entities)
        {
            if (e is WorldParty)
            {
                ++numParties;
            }
            else if (e is Town)
            {
                ++numTowns;
            }
            else if (e is WorldObject)
            {
                ++numObjects;
            }
        }

        if (numParties + numTowns > 1)
        {
            Mode = UIMode.MulitSelect;
            m_multiselectedTile = pos;
            // `TownProxy` entries are left out of the bar. `m_multiselectedParty` stays null here
            // because the setter cleared it.
            m_multiselectedEntities = entities.Where((e) => { return (e is WorldParty || e is Town || e is WorldObject) && !(e is TownProxy); }).ToList();

            return false;
        }
        else if(numParties>0)
        {
            Mode = UIMode.PartySelected;
            
            WorldParty partyToSelect = entities.First((e) => { return e is WorldParty; }) as WorldParty;
            // Compared before the assignment so the caller can tell a repeat click from a new
            // selection.
            bool retVal = (partyToSelect == m_selectedParty); //alreadySelected
            m_selectedParty = partyToSelect;

            return retVal;
        }
        else if (numTowns > 0)
        {
            // Takes the first `WorldObject` on the tile, which is not necessarily the town when
            // other objects share it.
            WorldObject o = entities.First((e) => { return e is WorldObject; }) as WorldObject;
            if (o.WantInteraction(null))
            {
                Mode = UIMode.ObjectSelected;
                m_selectedObject = o;
                o.BeginInteraction(null);
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Immediate-mode GUI pass: handles save and load keys, draws the day counter, control buttons,
    /// town column and party portraits, then runs the per-mode click logic and the hover tooltip.
    /// Button handlers `return` at once so no later widget reacts to the same click.
    /// </summary>
    private void OnGUI()
    {
        RenderSettings.fog = false;
        GameUI.Setup();
        GUI.depth = GUIDepth;
        // Save and load hotkeys are ignored while the party-arrangement dialog is on top.
        if (!(UIManager.CurrentDialog is ArrangePartyUI))
        {
            if (GameUI.KeyPressed(KeyCommand.Save))
            {
                SaveLoadXml.SaveGame(FlowController.Instance.SaveSlot);
                MessageLog.AddMessage("Game Saved");
            }
            else if (GameUI.KeyPressed(KeyCommand.Load))
            {
                SaveLoadXml.LoadGame(FlowController.Instance.SaveSlot);
                MessageLog.AddMessage("Game Loaded");
            }
        }

        // Turn is zero-based, so turn 0 shows as "Day 1".
        GameUI.Label(160.0f, 1, "Day " + (Game.World.Turn + 1), TextAlignment.Center);
        GameUI.ShowWorldResources();


        Point mouseOverPos = m_renderer.ScreenToTilePoint(GameUI.MousePosition);
        

        // The turn cannot end while any world event is in progress, and the Move button is live
        // only if some party can still move.
        var curEvent = Game.World.Events.Find((WorldNotification e) => { return e.State == WorldNotificationState.InProgress; });
        bool canEndTurn = curEvent == null;
        var partyToMove = Game.World.Parties.Find((WorldParty wp) => { return Game.World.CanMoveThisTurn(wp); });
        bool canMove = partyToMove != null;
        if (Mode == UIMode.PartyMovement || Mode == UIMode.ShowViewPoints)
        {
            canEndTurn = false;
            canMove = false;
        }

        GameUI.ButtonOptions endTurnMode = GameUI.ButtonOptions.Disabled;
        // End Turn pulses once no party can move, as the nudge to finish the turn; it is disabled
        // during movement and camera tours.
        if (canEndTurn)
        {
            if (!canMove)
            {
                endTurnMode = GameUI.ButtonOptions.Pulse;
            }
            else
            {
                endTurnMode = GameUI.ButtonOptions.Normal;
            }
        }
        float curX = ControlPanelArea.x;
        float curY = ControlPanelArea.yMax - GameUI.ButtonHeight;

        if(GameUI.Button(curX, curY, m_endTurnButton, endTurnMode))
        {
            BeginNextTurn();
            return;
        }
        curY -= GameUI.ButtonHeight;

        if (GameUI.Button(curX, curY, m_moveButton, canMove?GameUI.ButtonOptions.Normal:GameUI.ButtonOptions.Disabled))
        {
            AutoMove();
            return;
        }
        curY -= GameUI.ButtonHeight + GameUI.ButtonSpacing;


        // Each menu button disables this component while its dialog is open; the dialog's `OnDone`
        // enables it again.
        if (GameUI.Button(curX, curY, m_questLogButton))
        {
            enabled = false;
            UIDialog dialog = UIManager.ShowDialog(UIManager.Instance.QuestMenu);
            dialog.OnDone = () => { enabled = true; };
            return;
        }
        curY -= GameUI.ButtonHeight;

        if (GameUI.Button(curX, curY, m_miniMapButton))
        {
            enabled = false;
            UIDialog dialog = UIManager.ShowDialog(WorldMapDialog);            
            dialog.OnDone = () => { enabled = true; };
            return;
        }
        curY -= GameUI.ButtonHeight+GameUI.ButtonSpacing;

        if (GameUI.Button(curX, curY, m_helpButton))
        {
            enabled = false;
            UIDialog dialog = UIManager.ShowDialog(UIManager.Instance.HelpMenu);
            dialog.OnDone = () => { enabled = true; };
            return;
        }
        curY -= GameUI.ButtonHeight + GameUI.ButtonSpacing;

        if (GameUI.Button(curX, curY, m_menuButton))
        {
            enabled = false;
            GameMenuUI dialog = UIManager.ShowDialog(UIManager.Instance.GameMenu) as GameMenuUI;
            dialog.SaveLoadEnabled = true;
            // After a load from the settings menu the mode resets to `Default`, which also drops
            // any stale selection.
            dialog.OnLoad = ()=>{Mode = UIMode.Default;};
            dialog.OnDone = () => { enabled = true; };
            return;
        }
        curY -= GameUI.ButtonHeight + GameUI.ButtonSpacing;

        if (Mode == UIMode.PartySelected)
        {
            if (Game.World.Parties.Count>1)
            {
                if (GameUI.KeyPressed(KeyCommand.SelectNextParty))
                {
                    // Cycles to the next party with wraparound; from the last of three parties, (2
                    // + 1) % 3 gives 0. A selection not in the list gives index -1, which wraps to
                    // 0.
                    int selectNextParty = (Game.World.Parties.IndexOf(m_selectedParty) + 1) % Game.World.Parties.Count;
                    m_selectedParty = Game.World.Parties[selectNextParty];
                    Mode = UIMode.PartySelected;
                }
            }

            // Starts walking the selected party along its existing path.
            if (GameUI.KeyPressed(KeyCommand.MoveParty) && m_selectedParty.Path != null)
            {
                Mode = UIMode.SinglePartyMovement;
                m_movementTimer = MovementRate * 0.8f;
                return;
            }
        }

        float townIconX = TownProfileArea.x;
        float townIconY = TownProfileArea.y;
        if (m_firstTownIndex > 0)
        {
            if (GameUI.Button(townIconX, townIconY, GameUI.ScrollUpButton))
            {
                m_firstTownIndex--;
            }
        }
        townIconY += GameUI.ButtonHeight * 0.5f + GameUI.ButtonSpacing;

        int numTowns = Game.World.Towns.Count();

        // Unowned towns take no space. `m_townButtons[i]` is used, which relies on the list being
        // rebuilt whenever the town list changes.
        for (int i = m_firstTownIndex; i < numTowns; ++i)
        {
            Town curTown = Game.World.Towns[i];
            if (curTown.Owned)
            {
                Rect townButton = new Rect(townIconX, townIconY, GameUI.ButtonWidth, GameUI.ButtonHeight);

                // Right-click only centres the view; left-click also opens the town when it wants
                // interaction.
                if (townButton.Contains(GameUI.MousePosition) && GameUI.GetMouseButtonUp(1))
                {
                    SetView(curTown.Position);
                    return;
                }
                if (GameUI.Button(townButton, m_townButtons[i]))
                {
                    SetView(curTown.Position);
                    if (curTown.WantInteraction(null))
                    {
                        Mode = UIMode.ObjectSelected;

                        m_selectedObject = curTown;
                        curTown.BeginInteraction(null);
                        return;
                    }
                }
                townIconY += GameUI.ButtonHeight + GameUI.ButtonSpacing;

                // When the next button would spill past the area, a scroll-down arrow takes its
                // place if later indices exist. Those towns may still be unowned.
                if (townIconY + GameUI.ButtonHeight > TownProfileArea.yMax)
                {
                    if (i < numTowns - 1)
                    {
                        if (GameUI.Button(townIconX, townIconY, GameUI.ScrollDownButton))
                        {
                            m_firstTownIndex++;
                        }
                    }
                    break;
                }
            }
        }

        float curPartyX = PartyProfilePosition.x;
        float curPartyY = PartyProfilePosition.y;
        foreach (WorldParty wp in Game.World.Parties)
        {
            Rect profileRect = new Rect(curPartyX, curPartyY, GameUI.ProfileWidth, GameUI.ProfileHeight);
            // Right-click on a portrait centres the view on that party without selecting it.
            if (profileRect.Contains(GameUI.MousePosition) && GameUI.GetMouseButtonUp(1))
            {
                View = m_renderer.TileToWorld(wp.Position);
                return;
            }
            
            bool ignoreClick = false;
			if (Event.current.isKey && Char.IsDigit(Event.current.character))
			{
				// Character '1' is code 49, so key 1 maps to party index 0 and key 9 to index 8.
				// The matching key counts as a click on that portrait and is consumed.
				int partyIndex = Event.current.character - 49;

                if (partyIndex == Game.World.Parties.IndexOf(wp))
				{
					ignoreClick = true;
					Event.current.Use();
				}
			}

            GameUI.ProfileButtonMode mode = GameUI.ProfileButtonMode.Normal;
            // Unselected parties draw darkened.
            if (wp != SelectedParty)
            {
                mode = GameUI.ProfileButtonMode.NormalDark;
            }
            if (GameUI.DrawProfile(wp.Party.Leader as Character, curPartyX, curPartyY, mode|GameUI.ProfileButtonMode.NoText, true, wp.BackgroundImage) || ignoreClick)
            {
                SetView(wp.Position);

                // Clicking the already selected party opens its inventory HUD, with the first
                // active member marked active. The HUD's `OnDone` restores this component and
                // destroys the HUD.
                if (wp == SelectedParty)
                {
                    Mode = UIMode.PartyInventory;
                    enabled = false;

                    Transform inv = Instantiate(PartyInventoryUI) as Transform;
                    inv.GetComponent<PlayerHud>().Party = SelectedParty.Party;
                    inv.GetComponent<PlayerHud>().Mode = PlayerHudMode.SelectPlayer; 
                    
                    SelectedParty.Party.ActiveMembers.First().Active = true;

                    inv.GetComponent<PlayerHud>().OnDone = () =>
                    {
                        enabled = true;
                        Mode = UIMode.PartySelected;
                        Destroy(inv.gameObject);
                    };
                }
                else
                {
                    Mode = UIMode.PartySelected;
                    m_selectedParty = wp;
                }

                return;
            }
            // Remaining movement points sit in the portrait's bottom-right corner.
            GameUI.Label(curPartyX+GameUI.ProfileWidth-1, curPartyY+GameUI.ProfileHeight-12, wp.MovementPoints.ToString(), TextAlignment.Right);
            curPartyX += GameUI.ProfileWidth + GameUI.ButtonSpacing;
        }

        if (Mode == UIMode.Default)
        {
            // In `Default` mode a left-click on a visible tile selects what is there, and a
            // right-click centres the view on that tile.
            if (WorldTileArea.Contains(GameUI.MousePosition) && Game.World.IsTileVisible(mouseOverPos) && GameUI.GetMouseButtonUp(0))
            {
                SelectEntities(mouseOverPos);
            }
            else if (WorldTileArea.Contains(GameUI.MousePosition) && Game.World.IsTileVisible(mouseOverPos) && GameUI.GetMouseButtonUp(1))
            {
                View = m_renderer.TileCenterToWorld(mouseOverPos);
            }
        }
        else if (Mode == UIMode.MulitSelect)
        {
            // Bar buttons are built once per multi-select session; the `Mode` setter nulls the
            // list, forcing a rebuild next time.
            if (m_multiselectedIcons == null)
            {
                int numParties = 0;
                m_multiselectedIcons = new List<ButtonInfo>();
                foreach (WorldEntity e in m_multiselectedEntities)
                {
                    ButtonInfo button = null;
                    if (e is WorldParty)
                    {
                        WorldParty wp = e as WorldParty;
                        // The previously selected party, when it stands on another tile, gets a
                        // "Move Here" button instead of its portrait icon; this button does not
                        // count toward `numParties`.
                        if (m_multiselectedParty == wp && m_multiselectedParty.Position != m_multiselectedTile)
                        {
                            button = GameUI.CreateButtonInfo(string.Empty, "Move Here", GameUI.IconTypes.Move);
                        }
                        else
                        {
                            AnimatedTextureAtlas atlas = (AnimatedTextureAtlas)m_renderer.TileSet;
                            TextureAtlasEntry entry = wp.Icon;
                            // A party on a water tile shows its boat icon.
                            if((TerrainType)Game.World.Terrain[wp.Position] == TerrainType.Water)
                            {
                                entry = wp.BoatIcon;
                            }
                            int iconIndex = Array.IndexOf(atlas.Entries, entry);
                            string name = "Select Party";
                            if (m_multiselectedParty == wp)
                            {
                                name = "View Party";
                            }
                            button = GameUI.CreateButtonInfo(string.Empty, name, atlas, iconIndex, KeyCommand.None);
                            ++numParties;
                        }
                    }
                    else
                    {
                        WorldObject wo = e as WorldObject;
                        AnimatedTextureAtlas atlas = (AnimatedTextureAtlas)m_renderer.TileSet;
                        int animNum = wo.Type.IconAnimations[wo.Icon];
                        TextureAnimationEntry entry = atlas.Animations[animNum];
                        button = GameUI.CreateButtonInfo(string.Empty, wo.Name, atlas, entry.Frames[0], KeyCommand.None);
                    }
                    m_multiselectedIcons.Add(button);
                }

                // With two or more selectable parties, a Manage Parties button is appended after
                // the entity buttons.
                if (numParties > 1)
                {
                    ButtonInfo manageButton = GameUI.CreateButtonInfo("Manage Parties", "Manage Parties", GameUI.Icons, GameUI.FindIconIndex(GameUI.IconTypes.Swap));
                    m_multiselectedIcons.Add(manageButton);
                }
            }
            // The bar is centred above the tile on screen.
            Vector2 center = m_renderer.TileCenterToScreen(m_multiselectedTile);

            bool hasSelectedParty = m_multiselectedParty != null;
            // The selected party sits at the middle index of the entity list. With an even entity
            // count, shifting right by half a button keeps its button nearer the tile centre.
            if (hasSelectedParty && m_multiselectedEntities.Count % 2 == 0)
            {
                center.x += GameUI.ButtonWidth * 0.5f;
            }
            
            // Width covers each button plus the gaps between them; three buttons give 3w + 2s. The
            // backing box adds one spacing of padding on each side.
            float barWidth = m_multiselectedIcons.Count * GameUI.ButtonWidth + (m_multiselectedIcons.Count - 1) * GameUI.ButtonSpacing;
            float barHeight = GameUI.ButtonHeight;
            Rect menu = new Rect(center.x - 0.5f*(barWidth + GameUI.ButtonSpacing*2), center.y - GameUI.ButtonHeight - GameUI.ButtonSpacing, barWidth + GameUI.ButtonSpacing*2, barHeight + GameUI.ButtonSpacing*2);

            // A left-click outside the bar closes it and restores the party selection. The party
            // is copied first because changing `Mode` clears `m_multiselectedParty`.
            if (!menu.Contains(GameUI.MousePosition) && GameUI.GetMouseButtonUp(0))
            {
                if (m_multiselectedParty != null)
                {
                    WorldParty theparty = m_multiselectedParty;
                    Mode = UIMode.PartySelected;
                    m_selectedParty = theparty;
                }
                else
                {
                    Mode = UIMode.Default;
                }
                return;
            }

            GUI.color = ToolTipUI.Instance.BoxColor;
            GUI.Box(menu, string.Empty);
            GUI.color = Color.white;
            
            float x = center.x - 0.5f * barWidth;
            float y = center.y - GameUI.ButtonHeight;

            // Party used for object interactions: the party selected before the bar opened, or
            // else the first party listed before the object.
            WorldParty selectParty = m_multiselectedParty;
            
            int idx = 0;
            foreach (WorldEntity e in m_multiselectedEntities)
            {
                // Buttons and entities share an index because both lists were filled in the same
                // order.
                ButtonInfo button = m_multiselectedIcons[idx];
                ++idx;
                if (e is WorldParty)
                {
                    WorldParty wp = e as WorldParty;
                    if(selectParty == null) selectParty = wp;
                    if (m_multiselectedParty == wp && m_multiselectedParty.Position != m_multiselectedTile)
                    {
                        if (GameUI.Button(x, y, button))
                        {
                            Mode = UIMode.PartySelected;
                            m_selectedParty = wp;
                            // The first call usually routes the party to the tile. When that
                            // leaves a path ending on the tile, the second call finds it and
                            // starts single-party movement.
                            MoveSelectedParty(wp, m_multiselectedTile);
                            MoveSelectedParty(wp, m_multiselectedTile);
                            return;
                        }
                    }
                    else
                    {
                        if (GameUI.Button(x, y, button))
                        {
                            // Clicking the party that was already selected opens its inventory
                            // HUD; clicking any other party just selects it.
                            bool alreadySelected = (wp == m_multiselectedParty);
                            Mode = UIMode.PartySelected;
                            m_selectedParty = wp;
                            if (alreadySelected)
                            {
                                enabled = false;
                                Mode = UIMode.PartyInventory;

                                Transform inv = Instantiate(PartyInventoryUI) as Transform;
                                inv.GetComponent<PlayerHud>().Party = SelectedParty.Party;
                                inv.GetComponent<PlayerHud>().OnDone = () =>
                                    {
                                        enabled = true;
                                        Mode = UIMode.PartySelected;
                                        Destroy(inv.gameObject);
                                    };
                            }
                            return;
                        }
                    }
                }
                else
                {
                    WorldObject wo = e as WorldObject;

                    if (GameUI.Button(x, y, button))
                    {
                        // An owned town opens without a party. Any other object needs
                        // `selectParty` and must accept interaction with it.
                        if (wo is Town && (wo as Town).Owned)
                        {
                            Mode = UIMode.ObjectSelected;

                            m_selectedObject = wo;
                            wo.BeginInteraction(null);
                            return;
                        }
                        else if (selectParty != null)
                        {
                            if (wo.WantInteraction(selectParty))
                            {
                                // The party is copied before `Mode` changes, because leaving
                                // `MulitSelect` clears `m_multiselectedParty`.
                                WorldParty party = selectParty;
                                Mode = UIMode.PartySelected;
                                m_selectedParty = party;

                                m_selectedObject = wo;
                                Mode = UIMode.PartyObjectInteraction;
                                m_selectedParty = party;
                                wo.BeginInteraction(party);
                                // Some objects show the party HUD in a disabled, view-only state
                                // during the interaction. It is destroyed through the object's
                                // `OnEndInteraction` hook, which then unhooks itself.
                                if (wo.ShowPartyUI())
                                {
                                    Transform inv = Instantiate(PartyInventoryUI) as Transform;
                                    inv.GetComponent<PlayerHud>().Party = party.Party;
                                    inv.GetComponent<PlayerHud>().Mode = PlayerHudMode.Disable; 

                                    wo.OnEndInteraction = () =>
                                    {
                                        DestroyObject(inv.gameObject);
                                        wo.OnEndInteraction = null;
                                    };
                                }
                                return;
                            }
                        }
                    }
                }
                x += GameUI.ButtonWidth + GameUI.ButtonSpacing;
            }

            // Draws the appended extra buttons, whose indices run past the entity count.
            for (int i = m_multiselectedEntities.Count; i < m_multiselectedIcons.Count; ++i)
            {
                ButtonInfo button = m_multiselectedIcons[i];
                if (button.Name == "Manage Parties")
                {
                    if (GameUI.Button(x, y, button))
                    {
                        ManageParties();
                        return;
                    }
                }
                x += GameUI.ButtonWidth + GameUI.ButtonSpacing;
            }
        }
        else if (Mode == UIMode.PartySelected)
        {
            // A selection that has vanished or emptied falls back to `Default`.
            if (m_selectedParty == null || m_selectedParty.Party == null || m_selectedParty.Party.IsEmpty)
            {
                Mode = UIMode.Default;
                return;
            }
            if (WorldTileArea.Contains(GameUI.MousePosition) && GameUI.GetMouseButtonUp(0))
            {
                List<WorldEntity> entities = SelectAllEntities(mouseOverPos);

                int numParties = 0;
                int numTownEntities = 0;
                int numObjects = 0;
                foreach (var e in entities)
                {
                    if (e is WorldParty)
                    {
                        ++numParties;
                    }
                    else if (e is Town)
                    {
                        ++numTownEntities;
                    }
                    else if (e is WorldObject)
                    {
                        ++numObjects;
                    }
                }

                // The condition reads as: (same tile and other parties) or (another tile with any
                // party) or (any town). Clicking the party's own tile with one other party opens
                // the bar; clicking an empty tile elsewhere falls through to routing.
                bool sameTile = mouseOverPos == m_selectedParty.Position;

                if (sameTile && numParties > 1 || ((!sameTile && numParties > 0) || numTownEntities > 0))
                {
                    m_multiselectedTile = mouseOverPos;
                    // Objects appear in the bar only on the party's own tile. The selected party
                    // is then moved to the middle: [A, B, C] with A selected becomes [B, C], then
                    // [B, A, C].
                    m_multiselectedEntities = entities.Where((e) => { return (e is WorldParty || (sameTile && e is WorldObject) || e is Town) && !(e is TownProxy); }).ToList();
                    m_multiselectedParty = SelectedParty;
                    m_multiselectedEntities.Remove(m_multiselectedParty);
                    int half = m_multiselectedEntities.Count / 2;
                    m_multiselectedEntities.Insert(half, m_multiselectedParty);
                    Mode = UIMode.MulitSelect;
                    return;
                }
                else if (numObjects > 0 && sameTile)
                {
                    WorldObject wo = entities.First((e) => { return e is WorldObject; }) as WorldObject;
                    if (wo.WantInteraction(SelectedParty))
                    {
                        m_selectedObject = wo;
                        Mode = UIMode.PartyObjectInteraction;

                        wo.BeginInteraction(SelectedParty);
                        if (wo.ShowPartyUI())
                        {
                            Transform inv = Instantiate(PartyInventoryUI) as Transform;
                            inv.GetComponent<PlayerHud>().Party = SelectedParty.Party;
                            inv.GetComponent<PlayerHud>().Mode = PlayerHudMode.Disable; 

                            wo.OnEndInteraction = () =>
                            {
                                DestroyObject(inv.gameObject);
                                wo.OnEndInteraction = null;
                            };
                        }
                        return;
                    }
                    MoveSelectedParty(m_selectedParty, mouseOverPos);
                }
                else
                {
                    MoveSelectedParty(m_selectedParty, mouseOverPos);
                }
            }
        }
        else if (Mode == UIMode.DialogSelected)
        {
            // The interaction modes poll `Interact()` every GUI pass until it reports completion.
            // The UI then ends the interaction and reselects the party only if it still has living
            // members.
            if (m_selectedObject.Interact())
            {
                m_selectedObject.EndInteraction();
                m_selectedObject = null;
                if (m_selectedParty != null && m_selectedParty.Party.NumLivingMembers > 0)
                {
                    Mode = UIMode.PartySelected;
                }
                else
                {
                    Mode = UIMode.Default;
                }
            }
        }
        else if (Mode == UIMode.ObjectSelected)
        {
            if (m_selectedObject.Interact())
            {
                m_selectedObject.EndInteraction();
                m_selectedObject = null;
                if (m_selectedParty != null && m_selectedParty.Party.NumLivingMembers > 0)
                {
                    Mode = UIMode.PartySelected;
                }
                else
                {
                    Mode = UIMode.Default;
                }
            }
        }
        else if (Mode == UIMode.PartyObjectInteraction)
        {
            if (m_selectedObject.Interact())
            {
                m_selectedObject.EndInteraction();
                m_selectedObject = null;
                if (m_selectedParty != null && m_selectedParty.Party.NumLivingMembers > 0)
                {
                    Mode = UIMode.PartySelected;
                }
                else
                {
                    Mode = UIMode.Default;
                }
            }
        }
        
        // Hover tooltip for the first non-party entity on the tile. Risk ratings appear only when
        // a party is selected to compare against.
        if (Mode == UIMode.Default || Mode == UIMode.PartySelected)
        {
            if (WorldTileArea.Contains(GameUI.MousePosition))
            {
                List<WorldEntity> entities = SelectAllEntities(mouseOverPos);
                entities.RemoveAll((WorldEntity e) => { return e is WorldParty; });
                if (entities.Count > 0)
                {
                    WorldEntity e = entities[0];
                    string toolTip = string.Empty;
                    if (e is Town)
                    {
                        Town t = e as Town;
                        toolTip = t.Name;
                        if (t is CapturableTown)
                        {
                            CapturableTown cap = t as CapturableTown;
                            TownAllianceLevel level = CapturableTown.GetAllianceLevel(cap.Alliance);
                            toolTip += "\n Town is " + level;
                        }

                    }
                    else if(e is WorldObject && !(e is TownProxy))
                    {
                        WorldObject wo = e as WorldObject;
                        toolTip = wo.Name;
                        if (wo is DungeonWorldObject)
                        {
                            DungeonWorldObject d = wo as DungeonWorldObject;
                            toolTip += d.ToolTipInfo();
                            if (!d.Cleared && Mode == UIMode.PartySelected)
                            {
                                toolTip += "\n Risk: " + d.GetDangerLevel(m_selectedParty.Party);
                            }
                        }
                        else if (wo is MonsterWorldObject)
                        {
                            MonsterWorldObject m = wo as MonsterWorldObject;
                            // Monster level is zero-based and shown one higher.
                            toolTip += "\n Lv " + (m.Level + 1);
                            if (Mode == UIMode.PartySelected)
                            {
                                toolTip += "\n Risk: " + m.GetDangerLevel(m_selectedParty.Party);
                            }
                        }
                    }
                    Vector2 center = m_renderer.TileCenterToScreen(mouseOverPos);
                    // The tooltip hot area is a 32x32 box centred on the tile.
                    ToolTipUI.SetToolTip(new Rect(center.x - 16.0f, center.y - 16.0f, 32.0f, 32.0f), toolTip);
                }
            }
        }
    }

    /// <summary>
    /// Second click on the end of the current path starts walking, a click on the path's first tile
    /// clears the path, and any other tile requests a new route.
    /// </summary>
    private void MoveSelectedParty(WorldParty party, Point mouseTile)
    {
        if (party.Path != null && mouseTile == party.Path.Path.Last())
        {
            Mode = UIMode.SinglePartyMovement;
            m_movementTimer = MovementRate * 0.8f;
        }
        else if (party.Path != null && mouseTile == SelectedParty.Path.Path.First())
        {
            party.Path = null;
        }
        else
        {
            Game.World.RoutePartyTo(party, mouseTile);
            Debug.Log(string.Format("Move To " + mouseTile));
        }
    }

    /// <summary>
    /// Paints a terrain minimap two pixels wide per tile, indexing the colour table by terrain
    /// value. Rows are flipped because texture row 0 is the bottom. With `maskReveal`, tiles not
    /// yet visible are painted black.
    /// </summary>
    public static Texture2D CreateMap(World world, bool maskReveal)
    {
        Color[] terrainColors = { new Color32(  0,  38, 255, 255), 
            new Color32( 65, 178,   0, 255),
            new Color32(255, 214,  12, 255),
            new Color32(153, 153,   0, 255),
            new Color32( 96,  96,  96, 255),
            new Color32( 21,  59,   0, 255),
            new Color32(  0, 137,  64, 255),
            new Color32(0,  0,  0, 255)};
        Color maskColor = new Color32(0, 0, 0, 255);

        Texture2D image = new Texture2D(world.Width * 2, world.Height, TextureFormat.RGB24, false);

        for (int j = 0; j < world.Height; ++j)
        {
            for (int i = 0; i < world.Width; ++i)
            {
                Color c = terrainColors[(int)world.Terrain[i, j]];
                if (maskReveal && !world.IsTileVisible(new Point(i, j)))
                {
                    c = maskColor;
                }
                image.SetPixel(i * 2, world.Height - 1 - j, c);
                image.SetPixel(i * 2 + 1, world.Height - 1 - j, c);
            }
        }
        image.Apply();
        return image;
    }

    /// <summary>
    /// Builds a transparent overlay the same size as the terrain map and marks each visible object
    /// on the right pixel of its tile pair, colouring it by kind and state.
    /// </summary>
    public static Texture2D CreateObjectMap(World world)
    {
        Color ownedColor = new Color32(255, 255, 255, 255);
        Color unownedColor = new Color32(127, 127, 127, 255);
        Color uncleared = new Color32(255, 0, 0, 255);
        Color cleared = new Color32(91, 0, 0, 255);
        Color otherColor = unownedColor;
        Color treasureColor = new Color32(255, 255, 127, 255);
        Color crystalColor = new Color32(127, 255, 255, 255);

        Color transparent = new Color32(0, 0, 0, 0);

        Texture2D image = new Texture2D(world.Width * 2, world.Height, TextureFormat.RGBA32, false);
        for (int j = 0; j < world.Height; ++j)
        {
            for (int i = 0; i < world.Width; ++i)
            {
                Color c = transparent;
                image.SetPixel(i * 2, world.Height - 1 - j, c);
                image.SetPixel(i * 2 + 1, world.Height - 1 - j, c);
            }
        }

        foreach (WorldObject wo in world.Objects)
        {
            if (!world.IsTileVisible(wo.Position))
            {
                continue;
            }
            else if (wo is Town)
            {
                Town t = wo as Town;
                image.SetPixel(wo.Position.X * 2 + 1, world.Height - 1 - wo.Position.Y, t.Owned ? ownedColor : unownedColor);
            }
            else if (wo is DungeonWorldObject)
            {
                image.SetPixel(wo.Position.X * 2 + 1, world.Height - 1 - wo.Position.Y, (wo as DungeonWorldObject).Cleared ? cleared : uncleared);
            }
            else if (wo is MonsterWorldObject)
            {
                // Monsters are left off this layer; `CreatePlayerMap` draws them.
                continue;
            }
            else if (wo is TreasureWorldObject)
            {
                // Treasure whose type is named "Crystal" gets its own colour.
                image.SetPixel(wo.Position.X * 2 + 1, world.Height - 1 - wo.Position.Y, wo.Type.Name == "Crystal" ? crystalColor : treasureColor);
            }
            else
            {
                image.SetPixel(wo.Position.X * 2 + 1, world.Height - 1 - wo.Position.Y, otherColor);
            }
        }

        image.Apply();
        return image;
    }
    /// <summary>
    /// Overlay that puts each party on the left pixel of its tile, coloured by its list index from
    /// a six-colour table, and visible monsters on the right pixel.
    /// </summary>
    public static Texture2D CreatePlayerMap(World world)
    {
        Color[] colors = { new Color32(0,0,255,255),new Color32(255,255,0,255),new Color32(255,0,0,255),
            new Color32(0,255,0,255),new Color32(191,0,255,255),new Color32(255,127,255,255)};
        Color transparent = new Color32(0, 0, 0, 0);

        Texture2D image = new Texture2D(world.Width * 2, world.Height, TextureFormat.RGBA32, false);
        for (int j = 0; j < world.Height; ++j)
        {
            for (int i = 0; i < world.Width; ++i)
            {
                Color c = transparent;
                image.SetPixel(i * 2, world.Height - 1 - j, c);
                image.SetPixel(i * 2 + 1, world.Height - 1 - j, c);
            }
        }

        foreach (WorldParty wp in world.Parties)
        {
            int idx = world.Parties.IndexOf(wp);
            image.SetPixel(wp.Position.X * 2, world.Height - 1 - wp.Position.Y, colors[idx]);
        }
        Color monsterColor = new Color32(255, 0, 255, 255);
        foreach (WorldObject wo in world.Objects)
        {
            if (!world.IsTileVisible(wo.Position))
            {
                continue;
            }
            else if (wo is MonsterWorldObject)
            {
                image.SetPixel(wo.Position.X * 2 + 1, world.Height - 1 - wo.Position.Y, monsterColor);
            }

        }

        image.Apply();
        return image;
    }

    /// <summary>
    /// Opens the party-management dialog for a single party.
    /// </summary>
    public void ManageParty(WorldParty wp)
    {
        List<WorldParty> parties = new List<WorldParty>();
        parties.Add(wp);
        ManageParties(parties);
    }

    /// <summary>
    /// Collects the multi-select parties that stand on the chosen tile. A previously selected party
    /// standing elsewhere is left out.
    /// </summary>
    public void ManageParties()
    {
        List<WorldParty> parties = m_multiselectedEntities.Where((e) => { return e is WorldParty && e.Position == m_multiselectedTile; }).Cast<WorldParty>().ToList();
        ManageParties(parties);
    }

    /// <summary>
    /// Disables this component and hands the list, plus an appended null entry, to the management
    /// dialog; the caller's list is changed too. On close it clears the UI if the multi-selected
    /// party no longer exists, and otherwise rebuilds the bar by reselecting the tile.
    /// </summary>
    public void ManageParties(List<WorldParty> parties)
    {
        enabled = false;
        ManagePartyUI theUI = UIManager.ShowDialog(ManagePartyDialog) as ManagePartyUI;
        parties.Add(null);
        theUI.Parties = parties;
        theUI.OnDone = () =>
        {
            if (!Game.World.Parties.Contains(m_multiselectedParty))
            {
                Mode = UIMode.Default;
            }
            else
            {
                m_multiselectedIcons = null;
                SelectEntities(m_multiselectedTile);
            }
            enabled = true;
        };
    }

    /// <summary>
    /// Mutable holder so every recruit dialog's callback shares and counts down the same reroll
    /// budget.
    /// </summary>
    class CharacterReroll
    {
        public int numRolls = 8;
    }
}
