using System.Collections.Generic;
using System.Linq;
using DungeonGenerator;
using UnityEngine;
using Xunit;

public class PathTests
{
    // World's cost tables (World.TileCosts and TileCostsWater), by TerrainType
    private static readonly byte[] LandCosts = { 6, 2, 3, 3, 3, 3, 4, 255 };
    /// <summary>
    /// Water is cheap and every land type costs 6 by boat; 255 marks void as impassable in both
    /// tables.
    /// </summary>
    private static readonly byte[] BoatCosts = { 2, 6, 6, 6, 6, 6, 6, 255 };

    // rows[y]: G grass, W water, V void
    private static TileMap MakeMap(params string[] rows)
    {
        TileMap map = new TileMap(rows[0].Length, rows.Length);
        foreach (Point p in map.TileLocations)
        {
            // The character's index is the terrain byte: W 0, G 1, '.' 2 (the first dot; land cost
            // 3), V 7.
            map[p] = (byte)"WG.....V".IndexOf(rows[p.Y][p.X]);
        }
        return map;
    }

    // A TileMap whose Void tiles cannot be entered (TileMap itself links every tile), to cut the goal off.
    private class WalledMap : ITileMap
    {
        private TileMap m_map;

        public WalledMap(TileMap map) { m_map = map; }
        public int Width { get { return m_map.Width; } }
        public int Height { get { return m_map.Height; } }
        public IEnumerable<Point> TileLocations { get { return m_map.TileLocations; } }
        public byte GetCost(byte[] costs, Point from, Point to) { return m_map.GetCost(costs, from, to); }
        /// <summary>
        /// IsPointValid is checked first so an off-map neighbour is passed on as it is, never
        /// indexed; a void neighbour becomes (-1, -1).
        /// </summary>
        public Point Neighbour(Point p, int i) { Point n = m_map.Neighbour(p, i); return m_map.IsPointValid(n) && IsVoid(n) ? new Point(-1, -1) : n; }
        public List<Point> Neighbours(Point p) { List<Point> res = m_map.Neighbours(p); res.RemoveAll(IsVoid); return res; }
        private bool IsVoid(Point p) { return m_map[p] == (byte)TerrainType.Void; }
    }

    /// <summary>
    /// One delegate lets the same checks run against all three finders.
    /// </summary>
    private delegate WorldPath Finder(PathFinder finder, Point from, Point to, byte[] costs);

    // Around a lake on land, straight across it by boat, nothing when the goal is walled off by void.
    private static void CheckFinder(Finder find)
    {
        TileMap lake = MakeMap("WWWWW", "GWWWG", "GGGGG");
        PathFinder finder = new PathFinder(lake);
        Point from = new Point(0, 1);
        Point to = new Point(4, 1);

        // On land grass costs 2 and water 6, so the five-step detour along the bottom row wins.
        Assert.Equal(new[] { from, new Point(1, 2), new Point(2, 2), new Point(3, 2), new Point(4, 2), to }, find(finder, from, to, LandCosts).Path);
        // By boat the costs reverse, so the path crosses the water row.
        Assert.Equal(new[] { from, new Point(1, 1), new Point(2, 1), new Point(3, 1), to }, find(finder, from, to, BoatCosts).Path);
        // An unreachable goal gives null, not an empty path.
        Assert.Null(find(new PathFinder(new WalledMap(MakeMap("GVG"))), new Point(0, 0), new Point(2, 0), LandCosts));
    }

    [Fact]
    public void GetPathFindsCheapestPath()
    {
        CheckFinder((f, a, b, c) => f.GetPath(a, b, c));
    }

    [Fact]
    public void GetPath2FindsCheapestPath()
    {
        CheckFinder((f, a, b, c) => f.GetPath2(a, b, c));
    }

    [Fact]
    public void GetPath3FindsCheapestPath()
    {
        CheckFinder((f, a, b, c) => f.GetPath3(a, b, c));
    }

    // A tile's cost improves while another open tile has its old cost: the bag gives up the improved tile, and the path goes round the water.
    [Fact]
    public void GetPath3DropsOnlyTheImprovedTile()
    {
        Point from = new Point(2, 1), to = new Point(0, 1);
        // Water (1, 1) lies on the short way, so the path goes through the top row.
        Assert.Equal(new[] { from, new Point(2, 0), new Point(1, 0), to }, new PathFinder(MakeMap("GGG", "GW.")).GetPath3(from, to, LandCosts).Path);
    }

    // Points order by X, then by Y, as CompareTo does.
    [Fact]
    public void PointsOrderByXThenY()
    {
        Point a = new Point(1, 5), b = new Point(2, 0);
        // a has the smaller X, so it orders first though its Y is larger.
        Assert.True(a < b && b > a);
        Assert.False(b < a);
        Assert.False(a > b);
    }

    // A floor 3 wide, 2 high (local y up): A -door- B, and A, Up, UpRight, B open around it; C walled in, reached by a teleporter on B.
    [Fact]
    public void ExploredMapFindPathUsesOpenDoorsAndTeleporters()
    {
        Point a = new Point(0, 0), b = new Point(1, 0), up = new Point(0, 1), upRight = new Point(1, 1), c = new Point(2, 1);
        Map floor = new Map(3, 2);
        foreach ((Point p, Direction dir) in new[] { (a, Direction.North), (up, Direction.East), (upRight, Direction.South) })
        {
            floor[p].ClearWall(dir);
            // The wall is cleared on both sides so the passage opens in both directions.
            floor[floor.MoveTo(p, dir)].ClearWall(Map.GetOppositeDirection(dir));
        }
        floor[a].SetDoor(Direction.East);
        // A door needs setting on both cells, like a wall.
        floor[b].SetDoor(Direction.West);

        // one tower, one floor: global cell = (x, Height - 1 - y)
        Dungeon dungeon = new GameObject().AddComponent<Dungeon>();
        dungeon.Width = 3;
        dungeon.Height = 2;
        dungeon.Floors.Add(floor);
        dungeon.FloorTransforms.Add(new GameObject().transform);
        GridTransform door = new GameObject().AddComponent<GridTransform>();
        // A's cell: local (0, 0) is global (0, 2 - 1 - 0) = (0, 1).
        door.Position = new Point(0, 1);
        door.Direction = GridDirection.North; // ExploredMap turns it to East: the door's other side is B
        MovingDoor doorState = door.gameObject.AddComponent<MovingDoor>();
        dungeon.Doors.Add(door);
        GameObject teleporter = new GameObject();
        teleporter.transform.parent = dungeon.FloorTransforms[0];
        // Global (1, 1) is B's local (1, 0).
        teleporter.AddComponent<GridTransform>().Position = new Point(1, 1);
        // Global (2, 0) is C's local (2, 1).
        teleporter.AddComponent<Teleporter>().Destination = new Vector3(2, 0, 0);
        // Every cell counts as explored, so only walls, doors and teleporters limit the path.
        List<Point> explored = new List<Point>(floor.CellLocations);

        doorState.IsOpen = true;
        Assert.Equal(new[] { a, b }, new ExploredMap(0, 0, explored).FindPath(a, b).Path);
        Assert.Equal(new[] { a, b, c }, new ExploredMap(0, 0, explored).FindPath(a, c).Path);
        doorState.IsOpen = false;
        // With the door shut the path takes the open cells round it.
        Assert.Equal(new[] { a, up, upRight, b }, new ExploredMap(0, 0, explored).FindPath(a, b).Path);
    }

    [Fact]
    public void PriorityQueueDequeuesByPriority()
    {
        PriorityQueue<string> queue = new PriorityQueue<string>();
        queue.Enqueue("c", 3);
        queue.Enqueue("a", 1);
        queue.Enqueue("d", 4);
        queue.Enqueue("b", 2);

        Assert.Equal("a", queue.Peek());
        // Order follows priority, not insertion.
        Assert.Equal(new[] { "a", "b", "c", "d" }, new[] { queue.Dequeue(), queue.Dequeue(), queue.Dequeue(), queue.Dequeue() });
        Assert.Equal(0, queue.Count);
    }

    [Fact]
    public void DirectionChooserTriesEachDirectionOnce()
    {
        // A fixed seed makes the order of tries the same each run.
        RNG.CreateInstance(7);
        DirectionChooser chooser = new DirectionChooser(Direction.East, 0);
        List<Direction> tried = new List<Direction> { chooser.Direction };
        while (chooser.GetNextDirection())
        {
            tried.Add(chooser.Direction);
        }

        Assert.Equal(Direction.East, tried[0]);
        // Sorted, so the check holds whatever order the seed gives: each direction exactly once.
        Assert.Equal(new[] { Direction.North, Direction.East, Direction.South, Direction.West }, tried.OrderBy(d => d));
    }
}
