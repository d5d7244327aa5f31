/*
 * Draws an automap of one tower floor in an immediate-mode GUI window and can turn a clicked
 * destination into a queue of player actions. Start locates the mission, dungeon and grid
 * components, selects the player's floor through SetMap and resolves atlas icon indices. Each
 * OnGUI then draws the walls and doors of visible cells, special cells, switches, players and
 * monsters, and then the buttons for leaving, changing tower or floor and auto-moving. In MoveTo
 * mode it builds an ExploredMap from visible cells and asks it for a path to the cell under the
 * mouse. On release it converts that path into turns and steps through CreateActionsFromPath and
 * disables itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MapUI : MonoBehaviour
{
    public Texture       Background;
    public float         BackgroundWidth;
    public float         BackgroundHeight;

    public Color         SwitchOn = Color.green;
    public Color       SwitchOff = Color.red;

    public bool          ShowAll;
    public bool          ShowMonsters;

    /// <summary>
    /// Multiplies time inside Mathf.Sin for the flashing player and monster markers; alpha is the
    /// absolute sine, so it pulses between 0 and 1.
    /// </summary>
    public float         FlashRate;

        public TextureAtlas  MapIcons;
    /// <summary>
    /// Screen area the grid is drawn in; each cell advances MapIconSpacing pixels, and DrawIcon
    /// centres smaller dungeons inside a 16-cell span.
    /// </summary>
    public Rect           MapRect;
    public float        MapIconSpacing;

    public GridTransform  PlayerTransform;

    private Dungeon        m_dungeon;
    private BlockGridManager       m_grid;


    private MissionManager       m_missions;

    /// <summary>
    /// Default shows the map; MoveTo previews a path toward the mouse and swaps the Auto Move
    /// button for Cancel.
    /// </summary>
    MapMode m_mode = MapMode.Default;
    private enum MapMode
    {
        Default,
        MoveTo
    }

    private int            m_pointIcon;
    /// <summary>
    /// Copy of s_iconMapping, indexed by the 12-bit wall and door code built in OnGUI.
    /// </summary>
    private int[]          m_iconMapping;
    private int[]          m_playerIcons;
    private int            m_floorDownArrow;
    private int            m_floorUpArrow;
    private int            m_teleporter;
    private int            m_object;
    private int            m_dot;
    private int[]          m_switches;
    private int[]          m_secretDoors;

    /// <summary>
    /// Shared by every instance and filled only by the first Awake; entry i is the atlas index for
    /// the icon named with i padded to four digits, e.g. 41 becomes mapicon_0041. 4096 slots cover
    /// every code up to 15 + 15*16 + 15*256 = 4095.
    /// </summary>
    public static int[] s_iconMapping = null;

    private void Awake()
    {
        if (s_iconMapping == null)
        {
            s_iconMapping = new int[4096];
            for (int i = 0; i < s_iconMapping.Length; i++)
            {
                s_iconMapping[i] = MapIcons.FindIndex(string.Format("mapicon_{0:0000}", i));
            }
        }
    }

    private ButtonInfo m_moveButton;
    private ButtonInfo m_completedButton;
    private ButtonInfo m_prevFloor;
    private ButtonInfo m_nextFloor;
    private ButtonInfo m_prevTower;
    private ButtonInfo m_nextTower;

    /// <summary>
    /// Set on each enable so OnGUI can ignore background clicks in the first quarter second.
    /// </summary>
    private float          m_openTime;



    private DungeonGenerator.Map m_currentMap;
    /// <summary>
    /// The floor being viewed, which the tower and floor buttons change, as opposed to the floor
    /// the player stands on; IsPlayerMap compares the two pairs.
    /// </summary>
    private int m_currentTower;
    private int m_currentFloor;

    private int m_playerTower;
    private int m_playerFloor;

    private string m_dungeonName;

    /// <summary>
    /// Built when Auto Move is pressed and queried every frame until the next press.
    /// </summary>
    private ExploredMap m_exploredMap;
    private WorldPath m_currentPath;

    /// <summary>
    /// On the first enable this runs before Start, while m_dungeon is still unset, so the guard
    /// leaves floor selection to Start; later enables snap the view back to the player's current
    /// floor.
    /// </summary>
    void OnEnable()
    {
        m_openTime = Time.time;
        if (m_dungeon && PlayerTransform)
        {
            m_playerTower = m_dungeon.GetTowerIndex( PlayerTransform.Position);
            m_playerFloor = m_dungeon.GetFloorIndex( PlayerTransform.Position);
            SetMap( m_playerTower, m_playerFloor);
        }
    }

    private bool IsPlayerMap { get { return m_currentFloor == m_playerFloor && m_currentTower == m_playerTower; } }

    /// <summary>
    /// Tower and floor are stored before the lookup, which turns the pair into an index into
    /// Floors.
    /// </summary>
    private void SetMap( int tower, int floor)
    {
        m_dungeonName = GetDungeonName();
        m_currentTower = tower;
        m_currentFloor = floor;
        m_currentMap = m_dungeon.Floors[ m_dungeon.GetTowerFloorIndex( m_currentTower, m_currentFloor)];
    }

    void Start()
    {
        m_missions = GameObject.Find("AdventureManager").GetComponent<MissionManager>();
        m_dungeon = GameObject.Find("Dungeon").GetComponent<Dungeon>();
        m_grid = GameObject.Find("Dungeon").GetComponent<BlockGridManager>();

        m_playerTower = m_dungeon.GetTowerIndex( PlayerTransform.Position);
        m_playerFloor = m_dungeon.GetFloorIndex( PlayerTransform.Position);
        SetMap( m_playerTower, m_playerFloor);

        m_iconMapping        = s_iconMapping;
        m_pointIcon          = MapIcons.FindIndex("player");
        m_playerIcons = new int[] {
            MapIcons.FindIndex("player_north"),
            MapIcons.FindIndex("player_east"),
            MapIcons.FindIndex("player_south"),
            MapIcons.FindIndex("player_west")
        };
        m_floorDownArrow     = MapIcons.FindIndex("exit");
        m_floorUpArrow       = MapIcons.FindIndex("entrance");
        m_teleporter         = MapIcons.FindIndex("teleporter");
        m_object             = MapIcons.FindIndex("object");
        m_dot                = MapIcons.FindIndex("dot");
        m_switches           = new int[] {
            MapIcons.FindIndex("switch_n"),
            MapIcons.FindIndex("switch_e"),
            MapIcons.FindIndex("switch_s"),
            MapIcons.FindIndex("switch_w")
        };
        m_secretDoors = new int[] {
            MapIcons.FindIndex("sdoor_1"),
            MapIcons.FindIndex("sdoor_2"),
            MapIcons.FindIndex("sdoor_4"),
            MapIcons.FindIndex("sdoor_8")
        };
        m_completedButton = GameUI.CreateButtonInfo("Exit Dungeon", IconTypes.World);
        m_moveButton = GameUI.CreateButtonInfo("Auto Move", IconTypes.Move);
        m_prevFloor = GameUI.CreateButtonInfo("Floor Down", IconTypes.ScrollDown);
        m_nextFloor = GameUI.CreateButtonInfo("Floor Up", IconTypes.ScrollUp);

        m_prevTower = GameUI.CreateButtonInfo("Previous Party", IconTypes.ScrollLeft);
        m_nextTower = GameUI.CreateButtonInfo("Next Party", IconTypes.ScrollRight);
    }

    /// <summary>
    /// A cell is jammed when any enabled jammer on the same tower floor lies strictly within Range
    /// on both axes, a square area: with Range 3, offsets up to 2 in X and in Y count.
    /// </summary>
    private bool IsJammed(Point gp)
    {
        foreach (var jammer in Dungeon.Instance.Jammers)
        {
            if (!jammer.enabled)
                continue;
            var jpt = jammer.GetComponent<GridTransform>().Position;
            if (Dungeon.Instance.GetTowerFloorIndex(gp) == Dungeon.Instance.GetTowerFloorIndex(jpt) &&
                Mathf.Abs( jpt.X - gp.X) < jammer.Range &&
                Mathf.Abs( jpt.Y - gp.Y) < jammer.Range)
            {
                //jammed!
                return true;
            }
        }
        return false;
    }

    private void DrawIcon( int index, Point p)
    {
        // -1 means no icon (the special-cell pass starts from it), so nothing is drawn.
        if (index == -1)
        {
            return;
        }
        // Centres the grid in a 16-cell frame: Width 10 and spacing 8 give (16-10)*8/2 = 24
        // pixels. The drawn size is the atlas entry's own size, not the spacing.
        var offsetY = (16 - m_dungeon.Height) * MapIconSpacing / 2f;
        var offsetX = (16 - m_dungeon.Width) * MapIconSpacing / 2f;
        var icon = MapIcons.Entries[index];
        var rect = new Rect(offsetX + MapRect.x + p.X * MapIconSpacing,
                            offsetY + MapRect.y + p.Y * MapIconSpacing,
                            icon.Rect.width,
                            icon.Rect.height);
                
        GUI.DrawTextureWithTexCoords(rect, MapIcons.Texture, icon.UvRect);
    }

    /// <summary>
    /// Scans every world object and keeps the name of the last DungeonWorldObject at this dungeon's
    /// world position; with none it stays empty and OnGUI skips the title lines.
    /// </summary>
    private string GetDungeonName()
    {
        string name = string.Empty;
        for (int i = 0; i < Game.World.Objects.Count; i++)
        {
            var wo = Game.World.Objects[i];
            if (wo.Position == Dungeon.Instance.WorldPosition)
            {
                if (wo is DungeonWorldObject)
                {
                    var dwo = wo as DungeonWorldObject;
                    name = dwo.Name;
                }
            }
        }
        return name;
    }

    private void OnGUI()
    {
        GameUI.Setup();
        Rect backgroundRect = GameUI.CenterRect(BackgroundWidth, BackgroundHeight);
        GUI.DrawTexture(backgroundRect, Background);

        int mapWidth = m_dungeon.Width;
        int mapHeight = m_dungeon.Height;
        // tower is passed through WrapTower together with the current floor, while floor is the
        // selected value unchanged.
        int tower = m_dungeon.WrapTower(m_currentTower, m_currentFloor);
        int floor = m_currentFloor;
        
        var map = m_currentMap;

        // Titles appear only for a named dungeon; tower and floor counts are added only when there
        // is more than one of each, joined by a comma when both apply, e.g. Tower 2/3, Floor 1/4.
        if (m_dungeonName != string.Empty)
        {
            string extra = string.Empty;
            if (m_dungeon.NumTowers > 1)
            {
                extra += "Tower " + (1+tower) + "/" + m_dungeon.NumTowers;
            }
            if (m_dungeon.NumFloors > 1)
            {
                if (extra != string.Empty)
                {
                    extra += ", ";
                }
                extra += "Floor " + (1+floor) + "/" + m_dungeon.NumFloors;
            }

            GameUI.Label( 160f, 8f, m_dungeonName, TextAlignment.Center);
            GameUI.Label(160f, 18f, extra, TextAlignment.Center);
        }

        PartyComponent party = PlayerTransform.GetComponent<PartyComponent>();

        // Each overlay flag holds the first living member whose skill lookup matches; it is null
        // when none does, which turns off the secret-door overlay and, unless ShowMonsters is set,
        // the monster overlay.
        Creature detectMonsters = party.Party.LivingMembers.FirstOrDefault
        (
            c => c.Skills.Find(s => s.Name == "Detect Monsters")
        );
        Creature detectSecretDoors = party.Party.LivingMembers.FirstOrDefault
        (
            c => c.Skills.Find(s => s.Name == "Detect Secrets")
        );

        // Grid space places towers side by side and floors stacked, each separated by one blank
        // column or row, so three towers of width 10 span 3*10+2 = 32 cells.
        int totalMapWidth = m_dungeon.NumTowers * mapWidth + (m_dungeon.NumTowers - 1);
        int totalMapHeight = m_dungeon.NumFloors * mapHeight + (m_dungeon.NumFloors - 1);
        foreach ( Point p in map.CellLocations)
        {
            // Map cell to grid space: X is shifted by whole towers, and Y is flipped inside the
            // floor and shifted by whole floors. Width and height 10, tower 1, floor 2 and p =
            // (3,0) give (11+3, 22+10-0-1) = (14,31).
            var gp = new Point(tower * (mapWidth+1) + p.X, floor * (mapHeight+1) + mapHeight - p.Y - 1);
            if (gp.X < 0 || gp.Y < 0)
            {
                continue;
            }
            if (gp.X >= totalMapWidth || gp.Y >= totalMapHeight)
            {
                continue;
            }
            // Without ShowAll, only cells that m_grid reports as visited and that no jammer covers
            // are drawn.
            if (!ShowAll)
            {
                if (!m_grid.HasVisited(gp)) continue;
                if (IsJammed(gp)) continue;
            }

            DungeonGenerator.Cell cell = map[p];

            // Draw openings
            int wallMask = 15; // magic

            // Doors
            int doorMask = 0;
            int openDoorMask = 0;
            // Every dungeon door is tested against this cell. This first pass skips closed secret
            // doors, then sets bits in openDoorMask for open doors and in doorMask for closed
            // ones.
            if (cell.Doors != 0)
            {
                // Add doors first
                foreach (var doorTrans in m_dungeon.Doors)
                {
                    var door = doorTrans.GetComponent<MovingDoor>();
                    if (door.IsSecret && !door.IsOpen)
                    {
                        continue;
                    }
                    var myDoorPosition = doorTrans.Position;
                    GridDirection oppositeDoorDir;
                    // A door's second grid cell is its position plus one step: the direction is
                    // its facing +1 modulo 4 for East and any unlisted value, and +3 modulo 4 for
                    // North and South.
                    switch (doorTrans.Direction)
                    {
                        case GridDirection.East:
                        default:
                            oppositeDoorDir = (GridDirection)(((int)doorTrans.Direction + 1) % 4);
                            break;
                        case GridDirection.North:
                        case GridDirection.South:
                            oppositeDoorDir = (GridDirection)(((int)doorTrans.Direction + 3) % 4);
                            break;
                    }
                    var oppositeDoorPosition = myDoorPosition + GridTransform.DirectionToPoint(oppositeDoorDir);

                    for (int i = 0; i < 4; ++i)
                    {
                        // For each door bit set in the cell, East and West are exchanged before
                        // stepping away from gp in the opposite direction. The door matches when
                        // its two cells equal gp and that neighbour, in either order.
                        if ((cell.Doors & (1 << i)) != 0)
                        {
                            var currentCell = gp;

                            var dir = (DungeonGenerator.Direction)i;
                            switch (dir)
                            {
                                case DungeonGenerator.Direction.East:
                                case DungeonGenerator.Direction.West:
                                    dir = DungeonGenerator.Map.GetOppositeDirection(dir);
                                    break;
                            }
                            var testCell = map.MoveTo(gp, DungeonGenerator.Map.GetOppositeDirection(dir));
                            if ((myDoorPosition == currentCell && oppositeDoorPosition == testCell) || (oppositeDoorPosition == currentCell && myDoorPosition == testCell))
                            {
                                if (door.IsOpen)
                                {
                                    openDoorMask |= 1 << i;
                                }
                                else
                                {
                                    doorMask |= 1 << i;
                                }
                            }
                        }
                    }
                }
            }

            // Builds a 12-bit code: uncovered walls in bits 0-3, closed doors in 4-7 and open
            // doors in 8-11. Walls 1011 with closed door 0010 give 1001 = 9, plus 2<<4 = 32, so
            // 41. wallMask is 15, so ANDing with it keeps all four bits.
            int index = (cell.Walls & ~(doorMask | openDoorMask) & 15 & wallMask)
                      + ((doorMask          & wallMask) << 4)
                      + ((openDoorMask      & wallMask) << 8);
            DrawIcon( m_iconMapping[index], p);

            // Detect Secrets
            if (detectSecretDoors != null)
            {
                // Closed secret doors are matched the same way. They are drawn only when some
                // living member has the detection skill, as an extra icon chosen by the door's bit
                // index i.
                if (cell.Doors != 0)
                {
                    foreach (var doorTrans in m_dungeon.Doors)
                    {
                        var door = doorTrans.GetComponent<MovingDoor>();
                        if (door.IsSecret && !door.IsOpen)
                        {
                            var myDoorPosition = doorTrans.Position;
                            GridDirection oppositeDoorDir;
                            switch (doorTrans.Direction)
                            {
                                case GridDirection.East:
                                default:
                                    oppositeDoorDir = (GridDirection)(((int)doorTrans.Direction + 1) % 4);
                                    break;
                                case GridDirection.North:
                                case GridDirection.South:
                                    oppositeDoorDir = (GridDirection)(((int)doorTrans.Direction + 3) % 4);
                                    break;
                            }
                            var oppositeDoorPosition = myDoorPosition + GridTransform.DirectionToPoint(oppositeDoorDir);

                            for (int i = 0; i < 4; ++i)
                            {
                                if ((cell.Doors & (1 << i)) != 0)
                                {
                                    var currentCell = gp;

                                    var dir = (DungeonGenerator.Direction)i;
                                    switch (dir)
                                    {
                                        case DungeonGenerator.Direction.East:
                                        case DungeonGenerator.Direction.West:
                                            dir = DungeonGenerator.Map.GetOppositeDirection(dir);
                                            break;
                                    }
                                    var testCell = map.MoveTo(gp, DungeonGenerator.Map.GetOppositeDirection(dir));
                                    if ((myDoorPosition == currentCell && oppositeDoorPosition == testCell) || (oppositeDoorPosition == currentCell && myDoorPosition == testCell))
                                    {
                                        DrawIcon(m_secretDoors[i], p);
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        // Draw special cells (on top)
        foreach (var cell in map.SpecialCells)
        {
            var mp = cell.Location;
            var gp = new Point(tower * (mapWidth + 1) + mp.X, floor * (mapHeight + 1) + mapHeight - mp.Y - 1);

            // Jammed special cells stay hidden even with ShowAll, and the visited check below also
            // ignores ShowAll.
            if (IsJammed(gp))
            {
                continue;
            }

            int icon = -1;
            // Entrance and Exit swap their arrow icons depending on floorsGoDown.
            if (cell.Type == DungeonGenerator.SpecialCellType.Entrance)
            {
                if ( Dungeon.Instance.Style.Settings.floorsGoDown)
                {
                    icon = m_floorUpArrow;
                }
                else
                {
                    icon = m_floorDownArrow;
                }
            }
            else if (cell.Type == DungeonGenerator.SpecialCellType.Exit)
            {
                if ( Dungeon.Instance.Style.Settings.floorsGoDown)
                {
                    icon = m_floorDownArrow;
                }
                else
                {
                    icon = m_floorUpArrow;
                }
            }
            else if (cell.Type == DungeonGenerator.SpecialCellType.Teleporter)
            {
                icon = m_teleporter;
            }
            else if (cell.Type == DungeonGenerator.SpecialCellType.Misc)
            {
                // A Misc cell gets the object icon only while at least one item sits on its grid
                // cell; otherwise icon stays -1 and nothing is drawn.
                if (m_grid.FindObjects( gp, GameManager.Layers.AnyItemMask).Count > 0)
                {
                    icon = m_object;
                }
            }

            if (icon != -1)
            {
                if (m_grid.HasVisited(new Point(tower * (mapWidth + 1) + cell.Location.X, floor * (mapHeight + 1) + mapHeight - cell.Location.Y - 1)))
                {
                    DrawIcon(icon, cell.Location);
                }
            }
        }

        // Draw switches
        var floorNode = m_dungeon.GetDynamicObjects( m_dungeon.GetTowerFloorIndex( m_currentTower, m_currentFloor));
        // Switches are children of this floor's dynamic-object node and are positioned in world
        // space rather than in map cells.
        var switches = floorNode.GetComponentsInChildren<Switch>();
        // Per-direction nudge, indexed by the switch's direction value, that is added to world X
        // and Z before truncating to a grid point. Values 2 and 3 shift by 0.6, so x = 4.5 with
        // value 3 gives (int)5.1 = 5.
        Vector2[] switchUVOffsets = {
            new Vector2(0f, 0f),
            new Vector2(0f, 0f), 
            new Vector2(0f, 0.6f),
            new Vector2(0.6f, 0f)
        };
        foreach (var swtch in switches)
        {
            var wp = swtch.transform.position;
            Vector2 uvOffset = switchUVOffsets[(int)swtch.Dir];
            var wgp = new Point((int)(wp.x + uvOffset.x), (int)(wp.z + uvOffset.y));


                if (m_grid.HasVisited(wgp) && !IsJammed(wgp))
                {
                    // Converted to floor-local coordinates, then Y is flipped to the drawing row.
                    // The colour set here tints the icon by switch state.
                    var gp = m_dungeon.WorldToFloor( wgp);
                    var mgp = new Point( gp.X, mapHeight - gp.Y - 1);
                    GUI.color = swtch.State ? SwitchOn : SwitchOff;
                    DrawIcon( m_switches[(int)swtch.Dir], mgp);

                }
            
        }

        int floorIndex = m_dungeon.GetTowerFloorIndex( m_currentTower, m_currentFloor);
        foreach (Transform player in m_dungeon.Players)
        {
            // Players on another tower or floor index are skipped.
            int myFloorIndex = m_dungeon.GetTowerFloorIndex( player.position);
            if (floorIndex != myFloorIndex)
            {
                continue;
            }
            var playerGT = player.GetComponent<GridTransform>();

            var pp = playerGT.Position;
            var pdir = playerGT.Direction;
            // Maps a direction value to an icon slot: 0 and 2 keep their slot, while 1 and 3 swap.
            int[] dirmap = new int[] { 0, 3, 2, 1};
            int pindex = dirmap[(int)pdir];
            int icon = m_playerIcons[pindex];
            // The local party pulses green; other parties get a steady dim green.
            GUI.color = new Color(0f, 1f, 0f, Mathf.Abs(Mathf.Sin(Time.time * FlashRate)));
            if (playerGT != PlayerTransform)
            {
                GUI.color = new Color(0.25f, 0.75f, 0.25f, 0.75f);
            }
            // Grid position back to the drawing cell: X modulo width+1 drops the tower offset, and
            // the Y expression inverts the one used for gp. Height 10, floor 2 and grid Y 25 give
            // 22+10-25-1 = 6, and row 6 maps forward to 31-6 = 25.
            DrawIcon(icon, new Point(pp.X % (mapWidth+1), floor * (mapHeight+1) + mapHeight - pp.Y - 1));
            GUI.color = Color.white;
        }

        if (ShowMonsters || detectMonsters != null)
        {
            var monsterParent = m_dungeon.GetMonsters( m_dungeon.GetTowerFloorIndex( m_currentTower, m_currentFloor));
            foreach (Transform m in monsterParent)
            {
                var mp = m.GetComponent<GridTransform>().Position;
                // Adding X+Y to the phase staggers the flashing so monsters do not all pulse
                // together.
                GUI.color = new Color(1f, 0f, 0f, Mathf.Abs(Mathf.Sin(Time.time * FlashRate + mp.X + mp.Y)));
                DrawIcon( m_pointIcon, new Point(mp.X % (mapWidth+1), floor * (mapHeight+1) + mapHeight - mp.Y - 1));
            }
            GUI.color = Color.white;
        }
        GUI.color = Color.white;


        GameUI.Label( new Rect(MapRect.x - 20f, MapRect.y - 20f, backgroundRect.width, 60f), m_missions.GetMissionText());



        // Each button branch returns at once after acting, which skips the remaining controls this
        // frame; the next OnGUI draws the new state.
        if (m_missions.m_missionComplete)
        {
            if (GameUI.Button(MapRect.xMax - GameUI.ButtonWidth - GameUI.ButtonSpacing, MapRect.yMax - GameUI.ButtonHeight - GameUI.ButtonSpacing, m_completedButton, GameUI.ButtonOptions.Pulse))
            {
                m_missions.ExitDungeon();
                return;
            }
        }

        if (m_dungeon.NumTowers > 1)
        {
            // Tower buttons wrap around: from tower 0, Previous goes to NumTowers-1.
            if (GameUI.Button(MapRect.xMin - GameUI.ButtonWidth - GameUI.ButtonSpacing, MapRect.center.y - GameUI.ButtonHeight, m_prevTower, m_dungeon.NumTowers > 1))
            {
                SetMap((m_currentTower - 1 + m_dungeon.NumTowers) % m_dungeon.NumTowers, m_currentFloor);
                return;
            }
            if (GameUI.Button(MapRect.xMax - GameUI.ButtonWidth - GameUI.ButtonSpacing, MapRect.center.y - GameUI.ButtonHeight, m_nextTower, m_dungeon.NumTowers > 1 ))
            {
                SetMap((m_currentTower + 1) % m_dungeon.NumTowers, m_currentFloor);
                return;
            }
        }

        if (m_dungeon.NumFloors > 1)
        {
            // The condition argument is true only while the target floor exists (Up below the top
            // floor, Down above 0).
            if (GameUI.Button(MapRect.xMax - GameUI.ButtonWidth - GameUI.ButtonSpacing, MapRect.center.y - GameUI.ButtonHeight * 2f - GameUI.ButtonSpacing, m_nextFloor, m_dungeon.NumFloors > 1 && m_currentFloor < m_dungeon.NumFloors - 1))
            {
                SetMap(m_currentTower, (m_currentFloor + 1) % m_dungeon.NumFloors);
                return;
            }
            if (GameUI.Button(MapRect.xMax - GameUI.ButtonWidth - GameUI.ButtonSpacing, MapRect.center.y + GameUI.ButtonSpacing, m_prevFloor, m_dungeon.NumFloors > 1 && m_currentFloor > 0))
            {
                SetMap(m_currentTower, (m_currentFloor - 1 + m_dungeon.NumFloors) % m_dungeon.NumFloors);
                return;
            }
        }

        // In MoveTo mode this slot shows Cancel, which clears the preview path and returns to
        // Default.
        if (m_mode == MapMode.MoveTo)
        {
            if (GameUI.Button(MapRect.x - GameUI.ButtonWidth - GameUI.ButtonSpacing, MapRect.yMax - GameUI.ButtonHeight - GameUI.ButtonSpacing, GameUI.CancelButton))
            {
                m_mode = MapMode.Default;
                m_currentPath = null;
            }

        }
        else if (GameUI.Button(MapRect.x - GameUI.ButtonWidth - GameUI.ButtonSpacing, MapRect.yMax - GameUI.ButtonHeight - GameUI.ButtonSpacing, m_moveButton, IsPlayerMap))
        {
            // The button takes IsPlayerMap as its condition. Pressing it snapshots the visible
            // cells of this floor, in map coordinates, as the area paths may use, and the MoveTo
            // block below runs in this same frame.
            m_mode = MapMode.MoveTo;

            List<Point> explored = new List<Point>();

            foreach (Point p in map.CellLocations)
            {
                var gp = new Point(tower * (mapWidth + 1) + p.X, floor * (mapHeight + 1) + mapHeight - p.Y - 1);
                if (!m_grid.HasVisited(gp))
                    continue;
                if (IsJammed(gp))
                    continue;
                explored.Add(p);

            }
            m_exploredMap = new ExploredMap( floor, tower, explored);

        }
        if (m_mode == MapMode.MoveTo)
        {
            // Mouse to cell: remove MapRect's origin and DrawIcon's centring offset, divide by the
            // spacing and truncate. Spacing 8, offset 24, MapRect.x 100 and mouse x 150 give
            // (150-100-24)/8 = 3.25, so column 3.
            var mp = GameUI.MousePosition;
            float x = mp.x - MapRect.x - (16 - m_dungeon.Width) * MapIconSpacing / 2f;
            float y = mp.y - (16 - m_dungeon.Height) * MapIconSpacing / 2f - MapRect.y;
            int dx = (int)(x / MapIconSpacing);
            int dy = (int)(y / MapIconSpacing);

            // The player's cell in the same drawing coordinates as the mouse cell; a path is
            // requested every frame, so the preview follows the mouse.
            var start = new Point(PlayerTransform.Position.X % (mapWidth+1), floor * (mapHeight+1) + mapHeight - PlayerTransform.Position.Y - 1);
            m_currentPath = m_exploredMap.FindPath(start, new Point(dx, dy));

            if (m_currentPath != null)
            {
                GUI.color = new Color(1f, 1f, 0f, 0.5f);
                foreach ( Point p in m_currentPath.Path)
                {
                    DrawIcon(m_dot, p);
                }
                GUI.color = Color.white;
            }

            // Y is rewritten in place as mapHeight - y for start and every path point (height 10:
            // 3 becomes 7); CreateActionsFromPath applies the same formula again to recover the
            // values FindPath used.
            if (m_currentPath != null)
            {
                start = new Point(start.X, mapHeight - start.Y);
                for (int i = 0; i < m_currentPath.Path.Count; i++)
                {
                    m_currentPath.Path[i] = new Point(m_currentPath.Path[i].X, mapHeight - m_currentPath.Path[i].Y);
                }
            }
            if (GameUI.GetMouseButtonUp(0) && m_currentPath != null)
            {
                // A single-point path means the target is the start cell, so the map closes with
                // no actions queued. Otherwise the actions go to this object's PlayerController
                // and the turn manager is told that the user acted.
                if (m_currentPath.Path.Count > 1)
                {
                    var actions = CreateActionsFromPath(start, PlayerTransform.Direction, m_currentPath, m_exploredMap);
                    this.GetComponent<PlayerController>().SetActions(actions);
                    TurnManager.Instance.UserActed();
                }
                m_mode = MapMode.Default;
                enabled = false;
                m_currentPath = null;
            }

        }
        else if (Time.time - m_openTime > 0.25f && backgroundRect.Contains(GameUI.MousePosition) && GameUI.GetMouseButtonUp(0))
        {
            // Outside MoveTo, a click inside the background closes the map, but clicks within 0.25
            // seconds of enabling are ignored.
            enabled = false;
        }

        if (GameUI.KeyPressed(KeyCommand.Cancel))
        {
            m_mode = MapMode.Default;
            enabled = false;
            m_currentPath = null;
        }
    }

    /// <summary>
    /// Walks the path from its second point. For each step it queues the turns needed to face that
    /// point, then one default-constructed UserAction. A change to +1 modulo 4 adds rotation +1, a
    /// change to +3 adds rotation -1, and any other change adds two +1 turns. curDir and curPos
    /// then advance, so the next turn is relative to the new facing.
    /// </summary>
    private List<UserAction> CreateActionsFromPath(Point curPos, GridDirection curDir, WorldPath path, ExploredMap exploredMap)
    {
        var ls = new List<UserAction>();

        int height = m_dungeon.Height;
        for (int i = 1; i < path.Path.Count; i++)
        {
            var nextPos = path.Path[i];
            // height - Y undoes the conversion applied before the call (height 10: 7 back to 3),
            // giving the coordinates the path was found in.
            var reverseCurPos = new Point(curPos.X, height - curPos.Y);
            Point otherEnd;
            if (exploredMap.TeleporterPoints.TryGetValue(reverseCurPos, out otherEnd))
            {
                // On a teleporter after at least one step, if both the previous and next points
                // are its direct neighbours, an Idle action is queued before the move.
                if (i > 1)
                {
                    Debug.LogWarning("Moving from teleporter " + curPos + " - " + reverseCurPos);
                    var neighbours = exploredMap.DirectNeighbours(reverseCurPos);
                    var lastPos = path.Path[i-2];
                    var reverseLastPos = new Point(lastPos.X, height - lastPos.Y);
                    var reverseNextPos = new Point(nextPos.X, height - nextPos.Y);
                    if (neighbours.Contains(reverseLastPos) && neighbours.Contains(reverseNextPos))
                    {
                        Debug.LogWarning("Moving from teleporter   " + curPos + " to " + nextPos + " : Pass");
                        Debug.LogWarning("Moving from teleporter G " + reverseCurPos + " to " + reverseNextPos + " : Pass");
                        // pass check
                        ls.Add(new UserAction { action = UserActions.Idle });
                    }

                }
            }
            var nextDir = GridTransform.PointToDirection(nextPos - curPos);
            if (nextDir == (GridDirection)(((int)curDir + 1) % 4))
            {
                ls.Add(new UserAction { action = UserActions.Turn, rotation = +1 });
            }
            else if (nextDir == (GridDirection)(((int)curDir + 3) % 4))
            {
                ls.Add(new UserAction { action = UserActions.Turn, rotation = -1 });
                // Only this branch updates curDir before the shared assignment below; the warning
                // compares that value with the direction read from the path.
                curDir = (GridDirection)(((int)curDir - 1 + 4) % 4);
                // double check with actual
                if (curDir != nextDir)
                {
                    Debug.LogWarning( string.Format( "{0} != {1}", curDir, nextDir));
                }
            }
            else if (nextDir != curDir)
            {
                // must be backwards
                ls.Add(new UserAction { action = UserActions.Turn, rotation = +1 });
                ls.Add(new UserAction { action = UserActions.Turn, rotation = +1 });
            }
            ls.Add(new UserAction());
            curDir = nextDir;
            curPos = nextPos;
        }
        return ls;
    }

}
