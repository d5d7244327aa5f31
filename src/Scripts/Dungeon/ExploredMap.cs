/*
 * Gives a path finder a view of one dungeon floor limited to the tiles the player has explored.
 * The constructor reads the floor's teleporters and its currently closed doors from the dungeon
 * and converts their grid positions into this map's coordinate space. It stores them as teleporter
 * links and blocked edges. Neighbours combines the floor's raw neighbours with those tables.
 * FindPath hands the request to a PathFinder built over this object, so both tables must be filled
 * before that PathFinder is created.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExploredMap : ITileMap
{
    private DungeonGenerator.Map Map;
    /// <summary>
    /// Holds the caller's list itself, so points added to it later count here too. Every neighbour
    /// and path target must be in this list.
    /// </summary>
    private List<Point> ExploredPoints;

    private PathFinder PathFinder;

    /// <summary>
    /// Keyed by teleporter source, with its destination as the value; both are in converted
    /// coordinates.
    /// </summary>
    public Dictionary<Point, Point> TeleporterPoints;
    public Dictionary<Point, Teleporter> Teleporters;

    private struct PointPair
    {
        public Point From;
        public Point To;
    }

    /// <summary>
    /// Each closed door is stored as two directed edges, door to side and side to door. A lookup
    /// keyed From the current tile To a neighbour therefore blocks movement either way. Only key
    /// presence is checked; the bool is never read.
    /// </summary>
    private Dictionary<PointPair, bool> ClosedDoors;

    public ExploredMap(int floor, int tower, List<Point> exploredPoints)
    {
        Map = Dungeon.Instance.GetFloor(tower, floor);
        ExploredPoints = exploredPoints;

        int width = Map.Width;
        int height = Map.Height;

        TeleporterPoints = new Dictionary<Point, Point>();
        Teleporters = new Dictionary<Point, Teleporter>();
        foreach (Teleporter tp in Dungeon.Instance.GetFloorTransform(tower, floor).GetComponentsInChildren<Teleporter>())
        {
            Point destination = new Point((int)tp.Destination.x, (int)tp.Destination.z);
            Point source = tp.GetComponent<GridTransform>().Position;

            Debug.LogWarning("TELEPORTER " + source + " -> " + destination);

            // Converts world grid to this map's coordinates: X wraps by width+1, and Y is flipped
            // within the floor and offset by floor*(height+1). Example: with width 10, height 10
            // and floor 2, point (25, 3) becomes (3, 2*11 + 10 - 3 - 1) = (3, 28).
            destination = new Point(destination.X % (width + 1), (floor * (height + 1)) + height - destination.Y - 1);
            source = new Point(source.X % (width + 1), (floor * (height + 1)) + height - source.Y - 1);

            Debug.LogWarning("TELEPORTER " + source + " -> " + destination);

            Teleporters[source] = tp;
            TeleporterPoints[source] = destination;
        }

        ClosedDoors = new Dictionary<PointPair, bool>();
        // find doors on this floor
        foreach (GridTransform gt in Dungeon.Instance.Doors)
        {
            // Keeps only doors that are closed at construction time and lie on this floor of this
            // tower.
            if (gt.GetComponent<MovingDoor>().IsOpen)
                continue;

            if (Dungeon.Instance.GetFloor(gt.Position) != Map)
                continue;

            int towerIndex = Dungeon.Instance.GetTowerIndex(gt.Position);
            if (towerIndex != tower)
                continue;

            int floorIndex = Dungeon.Instance.GetFloorIndex(gt.Position);
            if (floorIndex != floor)
                continue;

            Point doorPoint;
            doorPoint = gt.Position;

            GridDirection direction;
            switch (gt.Direction)
            {
                case GridDirection.North:
                case GridDirection.South:
                    // Shifts the facing by 3 modulo 4 for North and South and by 1 for other
                    // facings, so an enum value of 2 becomes 1 or 3. The cell one step that way is
                    // the door's other side.
                    direction = (GridDirection)(((int)gt.Direction + 3) % 4); break;
                default:
                    direction = (GridDirection)(((int)gt.Direction + 1) % 4); break;
            }

            Point side;
            side = GridTransform.DirectionToPoint(direction) + doorPoint;

            doorPoint = new Point(doorPoint.X % (width + 1), (floor * (height + 1)) + height - doorPoint.Y - 1);
            side = new Point(side.X % (width + 1), (floor * (height + 1)) + height - side.Y - 1);

            PointPair pp1 = new PointPair();
            PointPair pp2 = new PointPair();

            pp1.From = doorPoint;
            pp1.To = side;
            pp2.From = side;
            pp2.To = doorPoint;
            ClosedDoors[pp1] = true;
            ClosedDoors[pp2] = true;
        }

        // Created after the door and teleporter tables are filled, since it is given this map.
        PathFinder = new PathFinder(this);
    }

    #region ITileMap

    public int Width { get { return Map.Width; } }
    public int Height { get { return Map.Height; } }

    public IEnumerable<Point> TileLocations { get { return ExploredPoints; } }

    /// <summary>
    /// Every step costs 1, so paths minimise step count, and a teleporter jump counts as one step.
    /// </summary>
    public byte GetCost(byte[] costs, Point fromPoint, Point toPoint)
    {
        return 1;
    }

    #endregion

    /// <summary>
    /// Raw floor neighbours, with no door, teleporter or explored filtering.
    /// </summary>
    public List<Point> DirectNeighbours(Point p)
    {
        return Map.Neighbours(p);
    }

    public Point Neighbour(Point p, int i)
    {
        Debug.LogError("INVALID CALL");
        return p;
    }

    public List<Point> Neighbours(Point p)
    {
        List<Point> pp = Map.Neighbours(p);

        // Door edges are removed before the teleporter target is added, so a teleport link is
        // never dropped by a door entry.
        pp.RemoveAll(delegate(Point np)
        {
            PointPair pair = new PointPair();
            pair.From = p;
            pair.To = np;
            return ClosedDoors.ContainsKey(pair);
        });

        Point destination;
        if (TeleporterPoints.TryGetValue(p, out destination))
        {
            pp.Add(destination);
        }

        // Runs last, so a teleporter destination outside the explored set is dropped too.
        pp.RemoveAll(delegate(Point np)
        {
            return !ExploredPoints.Contains(np);
        });

        return pp;
    }

    public WorldPath FindPath(Point from, Point to)
    {
        // Returns null without searching when the target is unexplored or outside the floor
        // bounds. The start point is not checked here.
        if ((ExploredPoints.Contains(to)) && Map.InBounds(to))
        {
            return PathFinder.GetPath(from, to, null);
        }
        return null;
    }
}
