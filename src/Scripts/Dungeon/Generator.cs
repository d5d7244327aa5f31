/*
 * Builds dungeon floor maps from a seed: Generate picks one size and one floor count for every
 * tower, then builds each floor with a fresh Generator whose fields hold that floor's state. Each
 * floor starts where the one before it exits, and locked-door trigger ids keep counting across
 * floors and towers. Build runs its steps in a fixed order: carve a maze, fill dead ends, dig
 * loops, place rooms and hallway doors, then place special cells by distance from the entrance and
 * lock one door. Every side change goes through Side, so a cell and its neighbour always agree
 * about the wall or door between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DungeonGenerator
{
    // Builds the floors of a dungeon: a maze carved with DirectionChooser, thinned, looped, with rooms, doors,
    // stairs, teleporters, mission cells and locked doors. Percent settings are 0..100, twistiness and loopiness 0..1.
    public class Generator
    {
        /// <summary>
        /// The order matters: OpenSide takes the first matching side in this order, so a cell open
        /// both north and south faces north.
        /// </summary>
        private static readonly Direction[] s_dirs = { Direction.North, Direction.East, Direction.South, Direction.West };

        /// <summary>
        /// Per-floor state; a Generator instance builds one floor and is then discarded.
        /// </summary>
        private DungeonGenerationSettings m_settings;
        private DungeonFloorSettings m_floor;
        private Map m_map;
        /// <summary>
        /// Marks cells covered by a room; room placement scores against it and HallwayDoors keeps
        /// doors out of rooms with it.
        /// </summary>
        private bool[,] m_inRoom;
        /// <summary>
        /// The cells of each placed room, used to put one Monster cell in each room.
        /// </summary>
        private List<List<Point>> m_rooms = new List<List<Point>>();
        private Point m_entrance;

        // The floors of each tower, [tower, floor]. A floor's Exit cell is the next floor's Entrance cell.
        public static Map[,] Generate(DungeonGenerationSettings settings, DungeonMissionSettings mission, int towers, int seed)
        {
            // Every later draw comes from RNG.Instance, created here from seed.
            RNG.CreateInstance(seed);
            // Range includes both ends, so minWidth 4 and maxWidth 6 give a width of 4, 5 or 6.
            int w = Range(settings.minWidth, settings.maxWidth), h = Range(settings.minHeight, settings.maxHeight);
            if (w < 2 || h < 2 || w > 16 || h > 16)
            {
                throw new GenerationException("size " + w + "x" + h);
            }
            // The floor count is drawn once, so every tower has the same number of floors.
            Map[,] maps = new Map[towers, Range(settings.floors, settings.maxFloors)];
            // Each floor gets the current value as its base trigger and adds its locked-door
            // count, so floors with 1, 0 and 1 locked doors get bases 1, 2 and 2.
            int trigger = 1;
            for (int t = 0; t < towers; t++)
            {
                // Only a placeholder; floor 0 has entranceIsDoor set, so Build picks its own
                // entrance.
                Point entrance = new Point();
                for (int f = 0; f < maps.GetLength(1); f++)
                {
                    // The last floor gets no Exit cell and is the only floor that receives the
                    // mission.
                    bool last = f == maps.GetLength(1) - 1;
                    Generator gen = new Generator
                    {
                        m_settings = settings,
                        m_floor = new DungeonFloorSettings { singleExit = last, entranceIsDoor = f == 0, baseTriggerId = trigger },
                        m_map = new Map(w, h),
                        m_inRoom = new bool[w, h]
                    };
                    Map map = maps[t, f] = gen.Build(entrance, last ? mission : null);
                    trigger += map.LockedDoors.Count;
                    // The next floor starts on this floor's Exit cell.
                    entrance = map.SpecialCells.Find(c => c.Type == SpecialCellType.Exit).Location;
                }
            }
            return maps;
        }

        private Map Build(Point entrance, DungeonMissionSettings mission)
        {
            // Drawn on every floor, even when the entrance is not a door.
            Direction outward = (Direction)RNG.Instance.Next(4);
            if (m_floor.entranceIsDoor)
            {
                entrance = new Point(RNG.Instance.Next(m_map.Width), RNG.Instance.Next(m_map.Height));
                // Walks in the outward direction until the next step would leave the map; for
                // example, West from (3,2) stops at (0,2), so the door faces off the map.
                while (m_map.InBounds(m_map.MoveTo(entrance, outward)))
                {
                    entrance = m_map.MoveTo(entrance, outward);
                }
            }
            m_entrance = entrance;
            // Order matters: later steps work on the dead ends the maze leaves behind, and
            // HallwayDoors relies on m_inRoom, which Rooms fills.
            Carve();
            Sparsify();
            Loop();
            Rooms();
            HallwayDoors();
            // Added after Rooms because Rooms deletes special cells it overlaps, which would
            // otherwise include the entrance.
            Add(SpecialCellType.Entrance, entrance, m_floor.entranceIsDoor ? outward : OpenSide(entrance));

            // No cell equals (-1,-1), so no side is closed. far lists the reachable cells farthest
            // first, and OrderByDescending keeps ties in CellLocations order.
            int[,] dist = Distances(new Point(-1, -1), new Point(-1, -1));
            List<Point> far = m_map.CellLocations.Where(p => dist[p.X, p.Y] >= 0).OrderByDescending(p => dist[p.X, p.Y]).ToList();
            if (!m_floor.singleExit)
            {
                // Each AddFar call takes the farthest free cell, so Exit, boss, treasure and
                // artifact go in that order from farthest to nearer.
                AddFar(SpecialCellType.Exit, far);
            }
            if (mission != null)
            {
                if (mission.bossFloor)
                {
                    AddFar(mission.bossType, far);
                }
                if (mission.treasureFloor)
                {
                    AddFar(SpecialCellType.Treasure, far);
                }
                if (mission.Artifact)
                {
                    AddFar(SpecialCellType.Artifact, far);
                }
            }
            // Free is checked again because an earlier teleporter may have taken this dead end as
            // its destination. That destination is any free open cell other than p, and can be
            // inside a room.
            foreach (Point p in DeadEnds().Where(Free).ToList())
            {
                if (Chance(m_settings.teleportPercent) && Free(p))
                {
                    Add(SpecialCellType.Teleporter, p, OpenSide(p), RNG.SelectOne(Corridors().Where(q => q != p && Free(q)).ToList()));
                }
            }
            foreach (List<Point> room in m_rooms)
            {
                // A room whose cells are all taken gets no monster.
                List<Point> free = room.Where(Free).ToList();
                if (free.Count > 0)
                {
                    Point p = RNG.SelectOne(free);
                    Add(SpecialCellType.Monster, p, OpenSide(p));
                }
            }
            foreach (Point p in DeadEnds().Where(Free).ToList())
            {
                // Every dead end still free becomes a Trap with a chance of one in three,
                // otherwise a Misc cell.
                Add(RNG.Instance.Next(3) == 0 ? SpecialCellType.Trap : SpecialCellType.Misc, p, OpenSide(p));
            }
            LockDoor();
            return m_map;
        }

        // Growing-tree maze over every cell, from the entrance.
        private void Carve()
        {
            // Growing-tree carving: each pass of the outer loop opens one side and marks one new
            // cell, so the loop ends after Width*Height-1 steps.
            List<Point> visited = new List<Point> { m_entrance };
            m_map[m_entrance].Visited = true;
            Point cur = m_entrance;
            Direction prev = Direction.North;
            while (visited.Count < m_map.Width * m_map.Height)
            {
                DirectionChooser dc = new DirectionChooser(prev, m_settings.twistiness);
                // Tries the chooser's directions in turn. Once it reports no further direction,
                // carving jumps to a random visited cell that still has an unvisited neighbour.
                while (!Unvisited(m_map.MoveTo(cur, dc.Direction)))
                {
                    if (!dc.GetNextDirection())
                    {
                        cur = RNG.SelectOne(visited.Where(p => s_dirs.Any(d => Unvisited(m_map.MoveTo(p, d)))).ToList());
                        dc = new DirectionChooser(prev, m_settings.twistiness);
                    }
                }
                prev = dc.Direction;
                Side(cur, prev, 0);
                cur = m_map.MoveTo(cur, prev);
                m_map[cur].Visited = true;
                visited.Add(cur);
            }
        }

        // Each pass fills every dead end but the entrance; a quarter of the floor stays.
        private void Sparsify()
        {
            // Integer division caps the number of fills; a 6x5 floor allows 30*3/4 = 22.
            int left = m_map.Width * m_map.Height * 3 / 4;
            for (int i = 0; i < m_settings.sparseness; i++)
            {
                foreach (Point p in DeadEnds().ToList())
                {
                    // Rechecked because filling one dead end can close the only side of the dead
                    // end beside it. Through short-circuit evaluation, left only drops when a fill
                    // happens.
                    if (p != m_entrance && m_map[p].IsDeadEnd && left-- > 0)
                    {
                        // Closes the side GetDeadEnd reports, which leaves the cell solid.
                        Side(p, (Direction)m_map[p].GetDeadEnd(), 1);
                    }
                }
            }
        }

        // Dead ends dig on until they meet a corridor.
        private void Loop()
        {
            foreach (Point start in DeadEnds().ToList())
            {
                // Each dead end is extended with probability loopiness, so 0.3 extends about three
                // in ten.
                if (RNG.Instance.NextDouble() >= m_settings.loopiness)
                {
                    continue;
                }
                Point p = start;
                // Digging prefers the side opposite the dead end's opening. Entering a solid cell
                // leaves a new dead end and digging goes on. Entering an open cell gives p two
                // openings, which ends the dig and closes a loop.
                while (m_map[p].IsDeadEnd)
                {
                    DirectionChooser dc = new DirectionChooser(Map.GetOppositeDirection((Direction)m_map[p].GetDeadEnd()), m_settings.twistiness);
                    // Skips sides that are already open or lead off the map.
                    while (!m_map[p].HasWall(dc.Direction) || !m_map.InBounds(m_map.MoveTo(p, dc.Direction)))
                    {
                        dc.GetNextDirection();
                    }
                    Side(p, dc.Direction, 0);
                    p = m_map.MoveTo(p, dc.Direction);
                }
            }
        }

        // Each room goes where it touches corridors and overlaps least; its openings get a door or an archway.
        private void Rooms()
        {
            DungeonRoomGeneration r = m_settings.rooms;
            for (int n = Range(r.minRooms, r.maxRooms); n > 0; n--)
            {
                // Width is capped by the map; height repeats the width with probability
                // squareness.
                int w = Math.Min(Range(r.minSize, r.maxSize), m_map.Width);
                int h = Math.Min(RNG.Instance.NextDouble() < r.squareness ? w : Range(r.minSize, r.maxSize), m_map.Height);
                Point corner = new Point();
                int best = int.MaxValue;
                for (int x = 0; x + w <= m_map.Width; x++)
                {
                    for (int y = 0; y + h <= m_map.Height; y++)
                    {
                        // 3 a corridor cell covered, 100 a room cell, 1 an open cell beside it
                        int score = 0;
                        // Scans the room and a one-cell ring around it, excluding the ring's
                        // corners.
                        for (int px = x - 1; px <= x + w; px++)
                        {
                            for (int py = y - 1; py <= y + h; py++)
                            {
                                bool outX = px < x || px >= x + w, outY = py < y || py >= y + h;
                                if (!(outX && outY) && m_map.InBounds(new Point(px, py)) && !m_map[new Point(px, py)].IsSolid)
                                {
                                    score += outX || outY ? 1 : m_inRoom[px, py] ? 100 : 3;
                                }
                            }
                        }
                        // score > 0 requires the room to touch something open. The lowest score
                        // wins, and a tie replaces the current best one time in three; with no
                        // positive score the corner stays at (0,0).
                        if (score > 0 && (score < best || score == best && RNG.Instance.Next(3) == 0))
                        {
                            best = score;
                            corner = new Point(x, y);
                        }
                    }
                }
                List<Point> cells = new List<Point>();
                for (int i = 0; i < w * h; i++)
                {
                    // Row-major fill: with w = 3, i = 4 gives (corner.X+1, corner.Y+1).
                    cells.Add(new Point(corner.X + i % w, corner.Y + i / w));
                }
                // Drops earlier special cells (archways of earlier rooms) that sit on, or face
                // into, the new room.
                m_map.SpecialCells.RemoveAll(c => cells.Contains(c.Location) || cells.Contains(m_map.MoveTo(c.Location, c.Orientation)));
                foreach (Point p in cells)
                {
                    m_inRoom[p.X, p.Y] = true;
                    foreach (Direction d in s_dirs)
                    {
                        Point q = m_map.MoveTo(p, d);
                        if (cells.Contains(q))
                        {
                            Side(p, d, 0);
                        }
                        else if (m_map.InBounds(q) && !m_map[q].IsSolid)
                        {
                            // An opening onto an open cell outside the room becomes an archway
                            // (open side plus an Archway cell) with archwayPercent, otherwise a
                            // door.
                            bool arch = Chance(m_settings.archwayPercent);
                            Side(p, d, arch ? 0 : 2);
                            if (arch)
                            {
                                Add(SpecialCellType.Archway, p, d);
                            }
                        }
                        else
                        {
                            // Solid or off-map neighbours get a wall; off the map only p's side is
                            // set.
                            Side(p, d, 1);
                        }
                    }
                }
                m_rooms.Add(cells);
            }
        }

        // A door across some straight corridors.
        private void HallwayDoors()
        {
            foreach (Point p in m_map.CellLocations)
            {
                Cell cell = m_map[p];
                // Only cells whose Walls value is exactly 5 or 10 and that have no door qualify; 5
                // tests the East side, any other value the North side.
                Direction d = cell.Walls == 5 ? Direction.East : Direction.North;
                Point q = m_map.MoveTo(p, d);
                if (!m_inRoom[p.X, p.Y] && (cell.Walls == 5 || cell.Walls == 10) && cell.Doors == 0 && !m_inRoom[q.X, q.Y] && Chance(m_settings.hallwayDoorPercent))
                {
                    Side(p, d, 2);
                }
            }
        }

        // One door of the floor is locked; its switch is on the entrance's side of it.
        private void LockDoor()
        {
            // Side sets a door on both cells, so listing doors by their north or east side finds
            // each door at least once.
            List<Point> doors = m_map.CellLocations.Where(p => m_map[p].HasDoor(Direction.North) || m_map[p].HasDoor(Direction.East)).ToList();
            if (doors.Count == 0)
            {
                return;
            }
            Point p0 = RNG.SelectOne(doors);
            Point p1 = m_map.MoveTo(p0, m_map[p0].HasDoor(Direction.North) ? Direction.North : Direction.East);
            // The door's own side is closed. If p0 cannot be reached without crossing it, the two
            // cells swap, so p0 is on the entrance side.
            int[,] dist = Distances(p0, p1);
            if (dist[p0.X, p0.Y] < 0)
            {
                (p0, p1) = (p1, p0);
            }
            // The switch goes on a cell reachable without crossing the locked door, and may share
            // a cell with a special cell.
            Point key = RNG.SelectOne(m_map.CellLocations.Where(p => dist[p.X, p.Y] >= 0).ToList());
            // A wall switch needs a side that is a wall with no door; with none, WallSwitch is
            // false and North is just the stored orientation.
            List<Direction> walls = s_dirs.Where(d => m_map[key].HasWall(d) && !m_map[key].HasDoor(d)).ToList();
            m_map.LockedDoors.Add(new LockedDoor
            {
                P0 = p0,
                P1 = p1,
                Key = key,
                Trigger = m_floor.baseTriggerId,
                WallSwitch = walls.Count > 0,
                WallOrientation = walls.Count > 0 ? RNG.SelectOne(walls) : Direction.North
            });
        }

        // Steps from the entrance through open sides and doors, -1 where unreachable; the side a-b counts as closed.
        private int[,] Distances(Point a, Point b)
        {
            int[,] dist = new int[m_map.Width, m_map.Height];
            foreach (Point p in m_map.CellLocations)
            {
                dist[p.X, p.Y] = -1;
            }
            dist[m_entrance.X, m_entrance.Y] = 0;
            Queue<Point> open = new Queue<Point>();
            open.Enqueue(m_entrance);
            while (open.Count > 0)
            {
                Point p = open.Dequeue();
                // Breadth-first search, so dist holds the fewest steps.
                foreach (Point q in m_map.Neighbours(p))
                {
                    // The pair is excluded in both directions, so the side between a and b acts as
                    // closed.
                    if (dist[q.X, q.Y] < 0 && !(p == a && q == b || p == b && q == a))
                    {
                        dist[q.X, q.Y] = dist[p.X, p.Y] + 1;
                        open.Enqueue(q);
                    }
                }
            }
            return dist;
        }

        // Sets the side of p and the facing side of its neighbour: 0 open, 1 wall, 2 door.
        private void Side(Point p, Direction d, int state)
        {
            Point q = m_map.MoveTo(p, d);
            // Both cells are updated so their shared side stays consistent; an off-map neighbour
            // is skipped.
            SetSide(m_map[p], d, state);
            if (m_map.InBounds(q))
            {
                SetSide(m_map[q], Map.GetOppositeDirection(d), state);
            }
        }

        private static void SetSide(Cell cell, Direction d, int state)
        {
            // Both flags are cleared first, so the three states never overlap; state 0 leaves the
            // side open.
            cell.ClearDoor(d);
            cell.ClearWall(d);
            if (state == 1)
            {
                cell.SetWall(d);
            }
            if (state == 2)
            {
                cell.SetDoor(d);
            }
        }

        private void AddFar(SpecialCellType type, List<Point> far)
        {
            // far is ordered farthest first, so the first free cell is the farthest available one.
            if (!far.Any(Free))
            {
                throw new GenerationException("no cell for " + type);
            }
            Point p = far.First(Free);
            Add(type, p, OpenSide(p));
        }

        // Location2 is the teleporter's destination, else the cell itself.
        private void Add(SpecialCellType type, Point p, Direction d, Point? to = null)
        {
            // Location2 defaults to p, so Free blocks a teleporter's destination as well as its
            // location.
            m_map.SpecialCells.Add(new SpecialCell { Type = type, Location = p, Location2 = to ?? p, Orientation = d });
        }

        private bool Free(Point p)
        {
            return !m_map.SpecialCells.Any(c => c.Location == p || c.Location2 == p);
        }

        private Direction OpenSide(Point p)
        {
            // First throws InvalidOperationException when the cell has no open side and no door.
            return s_dirs.First(d => !m_map[p].HasWall(d) || m_map[p].HasDoor(d));
        }

        private bool Unvisited(Point p)
        {
            return m_map.InBounds(p) && !m_map[p].Visited;
        }

        private IEnumerable<Point> Corridors()
        {
            // Any non-solid cell, room cells included.
            return m_map.CellLocations.Where(p => !m_map[p].IsSolid);
        }

        private IEnumerable<Point> DeadEnds()
        {
            return m_map.CellLocations.Where(p => m_map[p].IsDeadEnd);
        }

        private static bool Chance(float percent)
        {
            // percent is on a 0..100 scale; 25 is true when the draw times 100 is below 25.
            return RNG.Instance.NextDouble() * 100 < percent;
        }

        private static int Range(int min, int max)
        {
            // The +1 includes max, so Range(3,5) can return 5.
            return RNG.Instance.Next(min, max + 1);
        }
    }
}
