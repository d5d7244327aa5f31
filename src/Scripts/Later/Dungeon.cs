/*
 * Builds and holds the dungeon being played. BuildDungeon generates the floor maps from Style and
 * Seed, lays them out on one global grid, and spawns doors, switches, teleporters, monster
 * markers, item piles and one player for each tower. The coordinate helpers convert between global
 * cells, tower and floor indices and each map's local cells, whose rows and North and South run
 * the other way. MovePlayer handles a step: doors, walls, battles through TurnManager, then
 * stairs, teleporters, traps and treasure. SaveDungeon writes only what play changed, and
 * LoadDungeon rebuilds from the seed and puts that back, so both rely on a rebuild creating the
 * same objects in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DungeonGenerator;
using UnityEngine;

/// <summary>
/// The dungeon being played: its floors (one map per tower and floor), players, doors and objects.
/// Global grid cell of local cell (x, y) of a tower and floor: (tower * (Width + 1) + x, floor * (Height + 1) + Height - 1 - y).
/// </summary>
public class Dungeon : MonoBehaviour
{
    /// <summary>
    /// Messages logged while this dungeon exists; BuildDungeon subscribes to the log and
    /// DestroyDungeon unsubscribes and clears.
    /// </summary>
    public class MessageHistory
    {
        public List<LogMessage> Messages = new List<LogMessage>();
    }

    /// <summary>
    /// What the dungeon gives when its mission is done.
    /// </summary>
    public class Loot
    {
        /// <summary>
        /// BuildDungeon sets the gold; Items collects battle loot.
        /// </summary>
        public TownResources Resources;
        public List<Item> Items = new List<Item>();
    }

    public static Dungeon Instance { get; private set; }

    public int Seed;
    public int Level;
    public DungeonStyle Style;
    public DungeonMission Mission;
    public Point WorldPosition = new Point(-1, -1);

    /// <summary>
    /// Size of one floor map, taken from the first generated map; on the global grid each floor
    /// takes Width + 1 columns and Height + 1 rows.
    /// </summary>
    public int Width;
    public int Height;
    public int NumTowers = 1;
    public int NumFloors = 1;

    /// <summary>
    /// The floor maps, indexed by GetTowerFloorIndex.
    /// </summary>
    public IList<DungeonGenerator.Map> Floors = new List<DungeonGenerator.Map>();

    /// <summary>
    /// Per tower-floor index: the floor's node, its switches and other dynamic objects, its monsters.
    /// </summary>
    public List<Transform> FloorTransforms = new List<Transform>();
    /// <summary>
    /// Both lists hold one node for each tower-floor index, aligned with Floors and
    /// FloorTransforms.
    /// </summary>
    public List<Transform> DynamicObjects = new List<Transform>();
    public List<Transform> Monsters = new List<Transform>();

    /// <summary>
    /// One player for each tower, in tower order.
    /// </summary>
    public List<Transform> Players = new List<Transform>();
    /// <summary>
    /// In spawn order; LoadDungeon matches the saved door states to this order.
    /// </summary>
    public List<GridTransform> Doors = new List<GridTransform>();
    public List<Jammer> Jammers = new List<Jammer>();
    public Loot Treasure = new Loot();
    public MessageHistory History = new MessageHistory();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Integer division: with Width 10 the tower stride is 11, so global X 25 is tower 2, local
    /// column 3.
    /// </summary>
    public int GetTowerIndex(Point global)
    {
        return global.X / (Width + 1);
    }

    public int GetFloorIndex(Point global)
    {
        return global.Y / (Height + 1);
    }

    public int GetTowerFloorIndex(int tower, int floor)
    {
        // Floor-major: with 3 towers, tower 1 on floor 2 has index 7, the order Generate fills
        // Floors in.
        return floor * NumTowers + tower;
    }

    public int GetTowerFloorIndex(Point global)
    {
        return GetTowerFloorIndex(GetTowerIndex(global), GetFloorIndex(global));
    }

    public int GetTowerFloorIndex(Vector3 position)
    {
        // Objects sit at (X, 0, Y), so x and z are truncated back to a cell.
        return GetTowerFloorIndex(new Point((int)position.x, (int)position.z));
    }

    public int WrapTower(int tower, int floor)
    {
        // Wraps into 0 to NumTowers - 1, also for negative input: -1 with 3 towers gives 2.
        return (tower % NumTowers + NumTowers) % NumTowers;
    }

    public DungeonGenerator.Map GetFloor(int tower, int floor)
    {
        return Floors[GetTowerFloorIndex(tower, floor)];
    }

    public DungeonGenerator.Map GetFloor(Point global)
    {
        return Floors[GetTowerFloorIndex(global)];
    }

    public Transform GetFloorTransform(int tower, int floor)
    {
        return FloorTransforms[GetTowerFloorIndex(tower, floor)];
    }

    public Transform GetDynamicObjects(int towerFloorIndex)
    {
        return DynamicObjects[towerFloorIndex];
    }

    public Transform GetMonsters(int towerFloorIndex)
    {
        return Monsters[towerFloorIndex];
    }

    /// <summary>
    /// The local cell of a global grid cell.
    /// </summary>
    public Point WorldToLocal(Point global)
    {
        Point p = WorldToFloor(global);
        // Rows run the other way on the maps: with Height 8, global row 9 is floor row 0 and local
        // y 7.
        return new Point(p.X, Height - 1 - p.Y);
    }

    /// <summary>
    /// A global grid cell within its tower and floor, rows as on the global grid (the automap flips them).
    /// </summary>
    public Point WorldToFloor(Point global)
    {
        return new Point(global.X % (Width + 1), global.Y % (Height + 1));
    }

    /// <summary>
    /// Fills Floors, the sizes and counts from Style.Settings and Seed.
    /// </summary>
    public void Generate(int numTowers, DungeonMissionSettings mission)
    {
        // The generator returns maps indexed by tower, then floor.
        DungeonGenerator.Map[,] maps = DungeonGenerator.Generator.Generate(Style.Settings, mission, numTowers, Seed);
        NumTowers = numTowers;
        NumFloors = maps.GetLength(1);
        Width = maps[0, 0].Width;
        Height = maps[0, 0].Height;
        Floors.Clear();
        // Filled floor by floor so each map sits at floor * NumTowers + tower, as
        // GetTowerFloorIndex expects.
        for (int f = 0; f < NumFloors; f++)
        {
            for (int t = 0; t < NumTowers; t++)
            {
                Floors.Add(maps[t, f]);
            }
        }
    }

    /// <summary>
    /// The global cell of a local cell of a tower and floor.
    /// </summary>
    public Point FloorToWorld(int tower, int floor, Point local)
    {
        // With Width 10 and Height 8, tower 1, floor 1, local (3, 2) gives X = 11 + 3 = 14 and Y =
        // 9 + 7 - 2 = 14.
        return new Point(tower * (Width + 1) + local.X, floor * (Height + 1) + Height - 1 - local.Y);
    }

    /// <summary>
    /// Local North is global South: the map's Direction and GridDirection swap North and South.
    /// </summary>
    public static GridDirection ToGrid(Direction dir)
    {
        // The same shift of 2 modulo 4 undoes itself; ToMap uses it for the way back.
        return (GridDirection)(((int)dir + 2) % 4);
    }

    /// <summary>
    /// Generates the floors and puts on them doors, switches, teleporters, items, monsters and one player a tower.
    /// </summary>
    public void BuildDungeon(int numTowers)
    {
        // The old dungeon goes first so every list starts empty.
        DestroyDungeon();
        MissionType mission = Mission.Mission;
        // A boss floor only for KillCreature missions, a treasure floor only for Clear missions.
        Generate(numTowers, new DungeonMissionSettings { bossFloor = mission == MissionType.KillCreature, bossType = SpecialCellType.Boss, treasureFloor = mission == MissionType.Clear });
        // One generator from Seed, used in a fixed order (secret doors, then item piles), so a
        // rebuild with the same seed and style gives the same doors and items.
        System.Random rng = new System.Random(Seed);
        BlockGridManager grid = GetComponent<BlockGridManager>();
        for (int i = 0; i < Floors.Count; i++)
        {
            // Floors is floor-major, so the tower is the remainder and the floor the quotient.
            int t = i % NumTowers, f = i / NumTowers;
            Map map = Floors[i];
            // Each floor gets a node with Objects and Monsters children, keeping the three lists
            // aligned by index.
            Transform node = Spawn<Transform>(transform, "Floor " + i, new Point());
            FloorTransforms.Add(node);
            DynamicObjects.Add(Spawn<Transform>(node, "Objects", new Point()));
            Monsters.Add(Spawn<Transform>(node, "Monsters", new Point()));
            foreach (Point p in map.CellLocations)
            {
                for (Direction d = Direction.North; d <= Direction.East; d++)
                {
                    if (map[p].HasDoor(d))
                    {
                        GridTransform door = Spawn<GridTransform>(node, "Door", FloorToWorld(t, f, p));
                        // FloorToWorld flips rows, so the side is converted with ToGrid; FindDoor
                        // undoes the 3 - x step to find the cell on the other side.
                        door.Direction = (GridDirection)(3 - (int)ToGrid(d));
                        // About one door in eight is secret.
                        door.gameObject.AddComponent<MovingDoor>().IsSecret = rng.Next(8) == 0;
                        Doors.Add(door);
                    }
                }
            }
            foreach (LockedDoor ld in map.LockedDoors)
            {
                Switch s = Spawn<Switch>(DynamicObjects[i], "Switch", FloorToWorld(t, f, ld.Key));
                s.Dir = (Direction)((6 - (int)ld.WallOrientation) % 4); // North and South swap, as in ToGrid
                s.Door = FindDoor(FloorToWorld(t, f, ld.P0), FloorToWorld(t, f, ld.P1));
                // A door with a switch is locked and never secret.
                s.Door.IsLocked = true;
                s.Door.IsSecret = false;
            }
            foreach (SpecialCell sc in map.SpecialCells)
            {
                Point g = FloorToWorld(t, f, sc.Location);
                if (sc.Type == SpecialCellType.Teleporter)
                {
                    Point to = FloorToWorld(t, f, sc.Location2);
                    // A teleporter's destination is on the same tower and floor.
                    Spawn<Teleporter>(node, "Teleporter", g).Destination = new Vector3(to.X, 0, to.Y);
                }
                else if (sc.Type == SpecialCellType.Monster || sc.Type == SpecialCellType.Boss)
                {
                    // The marker is named after its type; BattleManager checks for the name Boss.
                    Spawn<GridTransform>(Monsters[i], sc.Type.ToString(), g).Direction = ToGrid(sc.Orientation);
                }
                else if (sc.Type == SpecialCellType.Misc)
                {
                    // A Misc cell gets a one-item pile drawn at the dungeon's level.
                    grid.Items[g] = new List<Item> { ItemGenerator.GenerateRandomItem(Level, (float)rng.NextDouble()) };
                }
            }
        }
        // Gold grows with the level: Level 2 gives 300.
        Treasure = new Loot { Resources = new TownResources { Gold = 100 * (Level + 1) } };
        // DestroyDungeon has just removed the old subscription, so a built dungeon holds one
        // subscription.
        MessageLog.Instance.OnNewMessage += History.Messages.Add;
        GameObject prefab = (GameObject)Resources.Load("Prefabs/Player");
        for (int t = 0; t < NumTowers; t++)
        {
            SpecialCell entrance = GetFloor(t, 0).SpecialCells.Find(c => c.Type == SpecialCellType.Entrance);
            GameObject player = (GameObject)Instantiate(prefab);
            player.name = "Player " + t;
            player.transform.parent = transform;
            GridTransform gt = player.GetComponent<GridTransform>();
            // Each player starts on its tower's floor-0 entrance, facing away from the entrance's
            // orientation.
            gt.Direction = ToGrid(Map.GetOppositeDirection(entrance.Orientation));
            Place(gt, FloorToWorld(t, 0, entrance.Location));
            player.GetComponent<MapUI>().PlayerTransform = gt;
            // Each player's MapUI follows that player and starts disabled.
            player.GetComponent<MapUI>().enabled = false;
            Players.Add(player.transform);
        }
    }

    private T Spawn<T>(Transform parent, string name, Point p) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = new Vector3(p.X, 0, p.Y);
        go.AddComponent<GridTransform>().Position = p;
        // A Transform request returns the object's transform, a GridTransform request the one just
        // added, anything else is added.
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.GetComponent<T>() != null ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    /// <summary>
    /// Moves a dungeon object to a global cell; a player also sees the cell and the cells open to it.
    /// </summary>
    public void Place(GridTransform gt, Point p)
    {
        gt.Position = p;
        gt.transform.position = new Vector3(p.X, 0, p.Y);
        BlockGridManager grid = GetComponent<BlockGridManager>();
        // Visited is updated for whatever is placed; in this class only players are placed here.
        grid.Visited.Add(p);
        for (GridDirection d = GridDirection.North; d <= GridDirection.East; d++)
        {
            // Only open sides reveal a neighbour: no wall, or a door that is open.
            if (IsOpen(p, d))
            {
                grid.Visited.Add(p + GridTransform.DirectionToPoint(d));
            }
        }
    }

    public MovingDoor FindDoor(Point a, Point b)
    {
        GridTransform door = Doors.Find(d =>
        {
            // The door's other cell lies in the direction 3 - Direction from its own cell; a door
            // matches either order of a and b.
            Point o = d.Position + GridTransform.DirectionToPoint((GridDirection)(3 - (int)d.Direction));
            return (d.Position == a && o == b) || (d.Position == b && o == a);
        });
        return door.GetComponent<MovingDoor>();
    }

    private Cell CellAt(Point p)
    {
        // Global cell to the map of its floor, then to that map's local cell.
        return GetFloor(p)[WorldToLocal(p)];
    }

    private static Direction ToMap(GridDirection dir)
    {
        return (Direction)(((int)dir + 2) % 4);
    }

    private bool IsOpen(Point p, GridDirection dir)
    {
        Cell cell = CellAt(p);
        Direction d = ToMap(dir);
        // A door's side also counts as a wall, so an open door has to be checked apart.
        return !cell.HasWall(d) || (cell.HasDoor(d) && FindDoor(p, p + GridTransform.DirectionToPoint(dir)).IsOpen);
    }

    private List<SpecialCell> SpecialsAt(Point p)
    {
        Point local = WorldToLocal(p);
        // Several special cells can share one location; all of them are returned.
        return GetFloor(p).SpecialCells.FindAll(c => c.Location == local);
    }

    private Transform MonsterAt(Point p)
    {
        // Only monsters still under the floor's Monsters node are found; BattleManager detaches
        // the ones it beats.
        foreach (Transform m in GetMonsters(GetTowerFloorIndex(p)))
        {
            if (m.GetComponent<GridTransform>().Position == p)
            {
                return m;
            }
        }
        return null;
    }

    /// <summary>
    /// A step of a player: a closed door opens (a secret one is found and the party stays), a monster starts a battle;
    /// then the cell's stairs, teleporter, trap or treasure act. False when the party did not move.
    /// </summary>
    public bool MovePlayer(Transform player, GridDirection dir)
    {
        GridTransform gt = player.GetComponent<GridTransform>();
        Point p = gt.Position, q = p + GridTransform.DirectionToPoint(dir);
        Cell cell = CellAt(p);
        // The door test comes first because a side with a door also has a wall and would stop the
        // step as a wall.
        if (cell.HasDoor(ToMap(dir)))
        {
            MovingDoor door = FindDoor(p, q);
            if (door.IsLocked)
            {
                MessageLog.AddMessage("The door is locked");
                return false;
            }
            if (!door.IsOpen)
            {
                // Place on the same cell marks the cell behind the opened door as visited; a plain
                // door lets the party go on through in the same step, a secret one stops it.
                door.IsOpen = true;
                Place(gt, p);
                MessageLog.AddMessage(door.IsSecret ? "You found a secret door!" : "The door opens");
                if (door.IsSecret)
                {
                    return false;
                }
            }
        }
        else if (cell.HasWall(ToMap(dir)))
        {
            MessageLog.AddMessage("You bump into a wall");
            return false;
        }
        Transform monster = MonsterAt(q);
        // A monster starts a battle and the party stays; another tower's player on the cell only
        // blocks.
        if (monster || Players.Exists(o => o.GetComponent<GridTransform>().Position == q))
        {
            if (monster)
            {
                TurnManager.Instance.StartBattle(player, monster);
            }
            return false;
        }
        Place(gt, q);
        int tower = GetTowerIndex(q), floor = GetFloorIndex(q);
        foreach (SpecialCell sc in SpecialsAt(q))
        {
            // Exit leads to the next floor index, an Entrance above floor 0 to the previous one,
            // and -1 means no stairs: an entrance on floor 1 leads to floor 0.
            int to = sc.Type == SpecialCellType.Exit ? floor + 1 : sc.Type == SpecialCellType.Entrance && floor > 0 ? floor - 1 : -1;
            if (to >= 0)
            {
                // The message depends on the style: a higher floor index is down when floorsGoDown
                // is set.
                MessageLog.AddMessage(to > floor == Style.Settings.floorsGoDown ? "You go down the stairs" : "You climb the stairs");
                // The player arrives on the same local cell of the other floor.
                Place(gt, FloorToWorld(tower, to, sc.Location));
            }
            else if (sc.Type == SpecialCellType.Teleporter)
            {
                MessageLog.AddMessage("You are teleported");
                // A teleporter keeps the tower and floor and goes to the cell's second location.
                Place(gt, FloorToWorld(tower, floor, sc.Location2));
                player.GetComponent<PlayerController>().SetActions(null);
            }
            else if (m_used.Add(q))
            {
                if (sc.Type == SpecialCellType.Trap)
                {
                    MessageLog.AddMessage("A trap!", Color.red);
                    foreach (Creature c in player.GetComponent<PartyComponent>().Party.LivingMembers)
                    {
                        // Each living member loses a tenth of MaxHP, rounded down, but never drops
                        // below 1: MaxHP 35 and HP 5 give 2, HP 3 gives 1.
                        c.Stats.HP = Mathf.Max(1, c.Stats.HP - c.Stats.MaxHP / 10);
                    }
                }
                else if (sc.Type == SpecialCellType.Treasure || sc.Type == SpecialCellType.Artifact)
                {
                    MessageLog.AddMessage("You found the treasure!", Color.yellow);
                    TreasureFound = true;
                }
                else
                {
                    m_used.Remove(q);
                }
            }
        }
        return true;
    }

    public bool TreasureFound;
    /// <summary>
    /// Cells whose trap or treasure has already fired.
    /// </summary>
    private HashSet<Point> m_used = new HashSet<Point>();

    // Pass on a switch's cell turns it on and unlocks its door.
    private void PlayerActivateObject(Point pos)
    {
        foreach (Switch s in GetDynamicObjects(GetTowerFloorIndex(pos)).GetComponentsInChildren<Switch>())
        {
            // The switch's cell is taken from its truncated position; a switch that is already on
            // is skipped.
            if (!s.State && new Point((int)s.transform.position.x, (int)s.transform.position.z) == pos)
            {
                s.State = true;
                s.Door.IsLocked = false;
                s.Door.IsOpen = true;
                MessageLog.AddMessage("Click! A door opens");
            }
        }
    }

    // Pass picks up the items on the active player's cell.
    private void PlayerCollectClutter()
    {
        List<Item> items;
        Point pos = TurnManager.Instance.FocusPlayer.GetComponent<GridTransform>().Position;
        // Removing the pile with its value takes the items and clears the cell in one step, so a
        // pile can be collected once.
        if (GetComponent<BlockGridManager>().Items.Remove(pos, out items))
        {
            foreach (Item item in items)
            {
                MessageLog.AddMessage("Found " + item.Name);
            }
            Game.Inventory.AddRange(items);
        }
    }

    /// <summary>
    /// What play changed in a dungeon built from its seed, style and level (the caller sets those).
    /// </summary>
    public class State
    {
        /// <summary>
        /// Player positions and facing are by tower, door and switch states by spawn order, and
        /// Items, Used and Monsters are cells.
        /// </summary>
        public int NumTowers;
        public List<Point> Players;
        public List<GridDirection> Facing;
        public List<Point> Visited;
        public List<bool> OpenDoors;
        public List<bool> Switches;
        public List<Point> Items;
        public List<Point> Used;
        public List<Point> Monsters;
        public bool TreasureFound;
    }

    private List<Switch> Switches
    {
        // Switches gathered floor by floor from each Objects node; Save and Load index by this
        // order.
        get { return DynamicObjects.SelectMany(o => o.GetComponentsInChildren<Switch>()).ToList(); }
    }

    /// <summary>
    /// Builds the dungeon again and puts back the state SaveDungeon wrote.
    /// </summary>
    public bool LoadDungeon(XmlReader reader)
    {
        State s = XmlReaderEx.Read<State>(reader);
        // Seed, Style, Level and Mission must be set before loading, since the maps and objects
        // come from them.
        BuildDungeon(s.NumTowers);
        for (int i = 0; i < Players.Count; i++)
        {
            // Place also marks the saved positions and their open neighbours as visited.
            Place(Players[i].GetComponent<GridTransform>(), s.Players[i]);
            Players[i].GetComponent<GridTransform>().Direction = s.Facing[i];
        }
        BlockGridManager grid = GetComponent<BlockGridManager>();
        grid.Visited.UnionWith(s.Visited);
        for (int i = 0; i < Doors.Count; i++)
        {
            Doors[i].GetComponent<MovingDoor>().IsOpen = s.OpenDoors[i];
        }
        List<Switch> switches = Switches;
        for (int i = 0; i < switches.Count; i++)
        {
            switches[i].State = s.Switches[i];
            // A switch that was on unlocks its door; an off switch leaves the door's lock as the
            // build set it.
            switches[i].Door.IsLocked &= !s.Switches[i];
        }
        // Item piles come back from the seed; piles on cells not saved are removed, listed first
        // so the dictionary is not changed while it is being enumerated.
        foreach (Point p in grid.Items.Keys.Except(s.Items).ToList())
        {
            grid.Items.Remove(p);
        }
        m_used.UnionWith(s.Used);
        // Monsters are matched by cell only; any whose cell was not saved are destroyed.
        foreach (Transform m in Monsters.SelectMany(m => m.Cast<Transform>()))
        {
            if (!s.Monsters.Contains(m.GetComponent<GridTransform>().Position))
            {
                Destroy(m.gameObject);
            }
        }
        TreasureFound = s.TreasureFound;
        // The result is always true.
        return true;
    }

    /// <summary>
    /// Writes the dungeon's State (the maps come again from the seed).
    /// </summary>
    public void SaveDungeon(XmlWriter writer, bool saveStateOnly)
    {
        BlockGridManager grid = GetComponent<BlockGridManager>();
        XmlWriterEx.Write(writer, new State
        {
            NumTowers = NumTowers,
            Players = Players.ConvertAll(p => p.GetComponent<GridTransform>().Position),
            Facing = Players.ConvertAll(p => p.GetComponent<GridTransform>().Direction),
            Visited = grid.Visited.ToList(),
            OpenDoors = Doors.ConvertAll(d => d.GetComponent<MovingDoor>().IsOpen),
            Switches = Switches.ConvertAll(w => w.State),
            Items = grid.Items.Keys.ToList(),
            Used = m_used.ToList(),
            Monsters = Monsters.SelectMany(m => m.Cast<Transform>()).Select(m => m.GetComponent<GridTransform>().Position).ToList(),
            TreasureFound = TreasureFound
        });
    }

    public void DestroyDungeon()
    {
        foreach (Transform child in transform)
        {
            // Destroy waits until the end of the frame, so each child is deactivated at once.
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }
        FloorTransforms.Clear();
        DynamicObjects.Clear();
        Monsters.Clear();
        Players.Clear();
        Doors.Clear();
        Jammers.Clear();
        Floors.Clear();
        m_used.Clear();
        TreasureFound = false;
        // Visited cells and item piles are cleared too.
        GetComponent<BlockGridManager>().Clear();
        // The log may already be gone, so it is checked with Unity's object test before
        // unsubscribing.
        if (MessageLog.Instance)
        {
            MessageLog.Instance.OnNewMessage -= History.Messages.Add;
        }
        History.Messages.Clear();
    }
}
