/*
 * Generates dungeons from two setting styles and checks the resulting maps. The theory runs each
 * seed and checks every tower and floor for matching wall and door state on both sides of each
 * cell edge, outer edges walled, every open cell reachable from the entrance, stairs joining
 * consecutive floors, a boss only on the last floor, and each locked door's key reachable without
 * passing that door. The breadth-first search in Reach does the reachability checks. The other
 * tests check that special cells never share a cell and that a string dump of the maps depends
 * only on the seed.
 */
using System.Collections.Generic;
using System.Linq;
using DungeonGenerator;
using Xunit;

public class DungeonGeneratorTests
{
    // A small cave (rooms, doors, archways, teleporters) and a big twisty sparse tower pair with a boss floor.
    private static DungeonGenerationSettings Style(bool big)
    {
        return new DungeonGenerationSettings
        {
            twistiness = big ? 0.8f : 0.3f,
            sparseness = big ? 8 : 2,
            loopiness = big ? 0.5f : 0.2f,
            rooms = new DungeonRoomGeneration { minRooms = 1, maxRooms = big ? 4 : 2, minSize = 2, maxSize = big ? 5 : 3, squareness = 0.5f },
            archwayPercent = 30,
            hallwayDoorPercent = big ? 20 : 10,
            teleportPercent = big ? 20 : 10,
            minWidth = big ? 12 : 6,
            maxWidth = big ? 16 : 8,
            minHeight = big ? 12 : 6,
            maxHeight = big ? 16 : 8,
            floors = 1,
            maxFloors = big ? 3 : 1,
            towers = 1,
            maxTowers = 2
        };
    }

    /// <summary>
    /// The small style is generated with one tower and the big style with two.
    /// </summary>
    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 2)]
    public void FloorsAreClosedConnectedAndLinkedByStairs(bool big, int towers)
    {
        DungeonMissionSettings mission = new DungeonMissionSettings { bossFloor = true, bossType = SpecialCellType.Boss, treasureFloor = big };
        // Each case is generated and checked for seeds 0 through 9.
        for (int seed = 0; seed < 10; seed++)
        {
            Map[,] maps = Generator.Generate(Style(big), mission, towers, seed);
            // The floor count is read from the generated array, indexed [tower, floor], because
            // the big style allows one to three floors.
            int floors = maps.GetLength(1);
            Assert.Equal(towers, maps.GetLength(0));
            for (int t = 0; t < towers; t++)
            {
                for (int f = 0; f < floors; f++)
                {
                    Map map = maps[t, f];
                    // The upper bound 16 is the big style's maxWidth.
                    Assert.InRange(map.Width, 2, 16);
                    foreach (Point p in map.CellLocations)
                    {
                        for (int d = 0; d < 4; d++)
                        {
                            Direction dir = (Direction)d;
                            Point q = map.MoveTo(p, dir);
                            // A side facing out of the map must be a wall with no door.
                            if (!map.InBounds(q))
                            {
                                Assert.True(map[p].HasWall(dir) && !map[p].HasDoor(dir));
                                continue;
                            }
                            Direction back = Map.GetOppositeDirection(dir);
                            // An inner side must look the same from both cells: a door east of p
                            // must also be a door west of q.
                            Assert.Equal(map[p].HasWall(dir), map[q].HasWall(back));
                            Assert.Equal(map[p].HasDoor(dir), map[q].HasDoor(back));
                        }
                    }

                    // every open cell reached from the entrance through open sides and doors
                    Point entrance = map.SpecialCells.Single(c => c.Type == SpecialCellType.Entrance).Location;
                    // The excluded side is (-1,-1)-(-1,-1), and no map cell sits there, so nothing
                    // is blocked.
                    HashSet<Point> reached = Reach(map, entrance, new Point(-1, -1), new Point(-1, -1));
                    // Comparing the sorted sequences checks both directions: every non-solid cell
                    // is reached, and nothing else is.
                    Assert.Equal(map.CellLocations.Where(p => !map[p].IsSolid).OrderBy(p => p), reached.OrderBy(p => p));
                    // Each special cell's second location must also be reachable, teleporter
                    // destinations included.
                    Assert.All(map.SpecialCells, c => Assert.Contains(c.Location2, reached));

                    // stairs: this floor's exit is the next floor's entrance; the last floor has none, and the boss
                    List<SpecialCell> exits = map.SpecialCells.FindAll(c => c.Type == SpecialCellType.Exit);
                    // Every floor but the last has exactly one exit, and the last has none.
                    Assert.Equal(f < floors - 1, exits.Count == 1);
                    Assert.Equal(f == floors - 1, map.SpecialCells.Any(c => c.Type == SpecialCellType.Boss));
                    if (f < floors - 1)
                    {
                        // The stairs line up: an exit's location is the next floor's entrance
                        // location.
                        Assert.Equal(exits[0].Location, maps[t, f + 1].SpecialCells.Single(c => c.Type == SpecialCellType.Entrance).Location);
                    }

                    // a locked door's switch is reached without passing it
                    foreach (LockedDoor door in map.LockedDoors)
                    {
                        // Single finds the one direction from P0 that lands on P1, so it throws if
                        // the two cells are not adjacent; that side must hold a door.
                        Assert.True(map[door.P0].HasDoor(Enumerable.Range(0, 4).Select(d => (Direction)d).Single(d => map.MoveTo(door.P0, d) == door.P1)));
                        // The key must be reachable from the entrance with the locked door's side
                        // closed.
                        Assert.Contains(door.Key, Reach(map, entrance, door.P0, door.P1));
                        Assert.True(!door.WallSwitch || map[door.Key].HasWall(door.WallOrientation));
                    }
                }
            }
        }
    }

    // Every dead end of a small cave a teleporter: no cell holds two special cells (archways aside), a destination included.
    [Fact]
    public void SpecialCellsDoNotShareCells()
    {
        DungeonGenerationSettings style = Style(false);
        // With teleportPercent at 100, every dead end becomes a teleporter, which crowds the
        // special cells together.
        style.teleportPercent = 100;
        for (int seed = 0; seed < 30; seed++)
        {
            Map map = Generator.Generate(style, new DungeonMissionSettings { bossFloor = true, bossType = SpecialCellType.Boss }, 1, seed)[0, 0];
            // Distinct inside each cell lets a special cell whose Location equals its Location2
            // count once; archways are left out.
            List<Point> used = map.SpecialCells.Where(c => c.Type != SpecialCellType.Archway).SelectMany(c => new[] { c.Location, c.Location2 }.Distinct()).ToList();
            // Any cell used twice makes the distinct count smaller than the full count.
            Assert.Equal(used.Count, used.Distinct().Count());
        }
    }

    [Fact]
    public void SameSeedGivesSameDungeon()
    {
        DungeonMissionSettings mission = new DungeonMissionSettings { bossFloor = true, bossType = SpecialCellType.Boss };
        // The same seed, 42, must reproduce the dump exactly, while seed 43 must give a different
        // one.
        string first = Dump(Generator.Generate(Style(true), mission, 2, 42));
        string other = Dump(Generator.Generate(Style(true), mission, 2, 43));
        Assert.Equal(first, Dump(Generator.Generate(Style(true), mission, 2, 42)));
        Assert.NotEqual(first, other);
    }

    private static string Dump(Map[,] maps)
    {
        // Each cell is packed as walls plus 16 times doors, so walls 5 with doors 1 gives 21; the
        // special cells and locked doors follow, and the maps are joined with "|".
        return string.Join("|", maps.Cast<Map>().Select(m => string.Join(",", m.CellLocations.Select(p => m[p].Walls + 16 * m[p].Doors))
            + string.Join(",", m.SpecialCells.Select(c => c.Type + "" + c.Location + c.Location2 + c.Orientation))
            + string.Join(",", m.LockedDoors.Select(l => "" + l.P0 + l.P1 + l.Key + l.Trigger + l.WallSwitch + l.WallOrientation))));
    }

    // Cells reached from start through open sides, doors and teleporters, not through the side a-b.
    private static HashSet<Point> Reach(Map map, Point start, Point a, Point b)
    {
        // This is a breadth-first search; a cell is marked when it is queued, not when it is
        // dequeued.
        HashSet<Point> reached = new HashSet<Point> { start };
        Queue<Point> open = new Queue<Point>(reached);
        while (open.Count > 0)
        {
            Point p = open.Dequeue();
            // The side a-b is skipped in both directions. A teleporter at p adds its destination,
            // a one-way step that is not followed back.
            IEnumerable<Point> next = map.Neighbours(p).Where(q => !(p == a && q == b || p == b && q == a))
                .Concat(map.SpecialCells.Where(c => c.Type == SpecialCellType.Teleporter && c.Location == p).Select(c => c.Location2));
            // reached.Add returns false for a point already seen, so the filter queues each cell
            // only once.
            foreach (Point q in next.Where(reached.Add))
            {
                open.Enqueue(q);
            }
        }
        return reached;
    }
}
