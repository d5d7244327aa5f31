/*
 * Builds a world's hex terrain and chooses its special sites, all from seeds, so equal inputs give
 * equal results. Generate2 picks land centres, mixes value noise with a radial falloff around
 * them, sets sea, hill, mountain and moisture thresholds by quantiles, drowns small land masses,
 * and writes one representative tile per kept mass into the static islands array. PlaceTown
 * searches for land with rings of land around it. GenerateInterestPoints shuffles the free land
 * tiles with a seed taken from WorldId, then places sites on them, loosening the spacing until
 * every wanted site fits.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Generates the terrain and the places of interest of a new world; the same seed gives the same world.
/// </summary>
public static class WorldGenerator
{
    /// <summary>
    /// GenerateInterestPoints XORs this with a constant to seed its shuffle, so it must be set
    /// beforehand to reproduce the same sites.
    /// </summary>
    public static int WorldId;

    /// <summary>
    /// One land tile near the middle of each island (one for a continent).
    /// </summary>
    public static Point[] islands = new Point[0];

    // Map width and height by GameWorldSize.
    private static readonly int[] s_sizes = { 48, 64, 80, 96, 128, 160 };

    /// <summary>
    /// Hex terrain from noise: one continent, or islands from Huge up (small specks are drowned).
    /// Seeds UnityEngine.Random too, so the sites the world fills (shops, inns) come out the same.
    /// </summary>
    public static TileMap Generate2(WorldGeneratorSettings settings)
    {
        // This seeds Unity's global random state, which is separate from the System.Random below.
        UnityEngine.Random.seed = settings.Seed;
        int size = s_sizes[(int)settings.Size];
        bool archipelago = settings.Size >= GameWorldSize.Huge;
        // Centres, then height noise, then moisture noise are drawn from this generator in a fixed
        // order. Changing that order changes every world for a given seed.
        Random random = new Random(settings.Seed);
        TileMap terrain = new TileMap(size, size);

        List<Point> centres = new List<Point>();
        if (archipelago)
        {
            // The number of island centres equals the size value. Each of up to 2000 tries keeps a
            // point only if it lies at least size/3 from every accepted centre, so fewer centres
            // can come out. For size 128, the coordinates range over 18 to 109 and centres are at
            // least 42 apart.
            int count = (int)settings.Size;
            for (int i = 0; i < 2000 && centres.Count < count; i++)
            {
                Point p = new Point(random.Next(size / 7, size - size / 7), random.Next(size / 7, size - size / 7));
                if (centres.TrueForAll(c => c.Distance(p) >= size / 3))
                {
                    centres.Add(p);
                }
            }
        }
        else
        {
            centres.Add(new Point(size / 2, size / 2));
        }
        // nearest is distance divided by radius, capped at 1, so the falloff 1 - nearest² is 1 at
        // a centre and 0 at radius or farther.
        float radius = archipelago ? size / 7f : size / 2f;
        float bump = archipelago ? 0.65f : 0.5f;

        float[] height = Noise(random, size, new[] { 16, 8, 4 }, new[] { 0.5f, 0.3f, 0.2f });
        float[] moisture = Noise(random, size, new[] { 12, 6 }, new[] { 0.7f, 0.3f });
        foreach (Point p in terrain.TileLocations)
        {
            float nearest = 1f;
            foreach (Point c in centres)
            {
                nearest = Math.Min(nearest, c.Distance(p) / radius);
            }
            bool edge = p.X < 2 || p.Y < 2 || p.X >= size - 2 || p.Y >= size - 2;
            // For example, on a continent (bump 0.5), noise 0.6 with nearest 0.5 gives 0.6·0.5 +
            // 0.75·0.5 = 0.675. The two-tile border becomes 0, which is never above the sea
            // threshold, so it is always water.
            height[p.X + p.Y * size] = edge ? 0f : height[p.X + p.Y * size] * (1f - bump) + (1f - nearest * nearest) * bump;
        }

        // Roughly half of the tiles end up water on a continent and 70% in an archipelago, before
        // KeepLargeLand drowns more.
        float sea = Quantile(height, archipelago ? 0.7f : 0.5f);
        List<float> landHeights = new List<float>();
        List<float> landMoisture = new List<float>();
        for (int i = 0; i < height.Length; i++)
        {
            if (height[i] > sea)
            {
                landHeights.Add(height[i]);
                landMoisture.Add(moisture[i]);
            }
        }
        // The quantiles are taken over land tiles only: the top 7% of land is mountains and the
        // next 13% is hills. By moisture, the driest 20% is sand, from 55% to 85% is forest, 85%
        // and up is swamp, and the rest is grass.
        float hills = Quantile(landHeights.ToArray(), 0.8f);
        float mountains = Quantile(landHeights.ToArray(), 0.93f);
        float[] wet = landMoisture.ToArray();
        float sand = Quantile(wet, 0.2f);
        float forest = Quantile(wet, 0.55f);
        float swamp = Quantile(wet, 0.85f);
        for (int i = 0; i < height.Length; i++)
        {
            float h = height[i];
            float m = moisture[i];
            // Height is tested first, so hills and mountains ignore moisture.
            TerrainType type = h <= sea ? TerrainType.Water : h >= mountains ? TerrainType.Mountains : h >= hills ? TerrainType.Hills
                : m < sand ? TerrainType.Sand : m >= swamp ? TerrainType.Swamp : m >= forest ? TerrainType.Forest : TerrainType.Grass;
            terrain.Data[i] = (byte)type;
        }

        // On a continent, int.MaxValue leaves only the largest mass. In an archipelago, masses of
        // 80 tiles or more also survive.
        KeepLargeLand(terrain, archipelago ? 80 : int.MaxValue);
        return terrain;
    }

    /// <summary>
    /// The land tile nearest to center with land all around it (two rings: the lots and the cave).
    /// </summary>
    public static Point PlaceTown(TileMap terrain, Point center)
    {
        // Room 2 is tried first, then 1, then 0. If no tile passes even room 0, there is no land,
        // and center is returned.
        for (int room = 2; room >= 0; room--)
        {
            Point best = center;
            int bestDistance = int.MaxValue;
            foreach (Point p in terrain.TileLocations)
            {
                int distance = center.Distance(p);
                // The strict < keeps the first of several equally near tiles in TileLocations
                // order.
                if (distance < bestDistance && HasRoom(terrain, p, room))
                {
                    best = p;
                    bestDistance = distance;
                }
            }
            if (bestDistance != int.MaxValue)
            {
                return best;
            }
        }
        return center;
    }

    /// <summary>
    /// Land sites apart from each other and from the town, their counts growing with the size; pillars, the forge
    /// and the towers lie far from the town. All land is one continent (or islands reached by boat), so every
    /// site is reachable from the town.
    /// </summary>
    public static List<WorldInterestPoint> GenerateInterestPoints(GameWorldSize size, TileMap terrain, PathFinder pather, Point town, bool[,] occupied)
    {
        // For example, with s = 3 this asks for 5 towers, 7 outposts, 2 mines, 10 treasures and 30
        // interest points. With w = 96, pillars need distance 24 from the town, the forge 19 and
        // towers 16.
        int s = (int)size;
        int w = terrain.Width;
        var wanted = new (WorldInterestPointType type, int count, int far)[]
        {
            (WorldInterestPointType.Pillar, 4, w / 4),
            (WorldInterestPointType.Forge, 1, w / 5),
            (WorldInterestPointType.Tower, 2 + s, w / 6),
            (WorldInterestPointType.Outpost, 4 + s, 6),
            (WorldInterestPointType.Mine, 1 + s / 2, 5),
            (WorldInterestPointType.Treasure, 4 + 2 * s, 4),
            (WorldInterestPointType.Interest, 12 + 6 * s, 4)
        };

        Random random = new Random(WorldId ^ 0x5eed);
        List<Point> candidates = new List<Point>();
        foreach (Point p in terrain.TileLocations)
        {
            // A candidate must be land, unoccupied, and at least two tiles in from every edge.
            if (terrain[p] != (byte)TerrainType.Water && !occupied[p.X, p.Y] && p.X >= 2 && p.Y >= 2 && p.X < w - 2 && p.Y < terrain.Height - 2)
            {
                candidates.Add(p);
            }
        }
        // A Fisher–Yates shuffle, so Pick's first free candidate is a random choice that the seed
        // reproduces.
        for (int i = candidates.Count - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            Point t = candidates[i];
            candidates[i] = candidates[j];
            candidates[j] = t;
        }

        List<WorldInterestPoint> points = null;
        // Each pass starts again from a copy of occupied. At spacing 6, the town blocks radius 7
        // and each site blocks radius 5. The first pass that places every site wins. If even
        // spacing 3 falls short, the list from that last pass is returned incomplete.
        for (int spacing = 6; spacing >= 3; spacing--)
        {
            points = new List<WorldInterestPoint>();
            bool[,] blocked = (bool[,])occupied.Clone();
            Block(blocked, town, spacing + 1);
            bool complete = true;
            // Types are placed in the listed order, so pillars claim the far tiles first.
            foreach (var want in wanted)
            {
                for (int n = 0; n < want.count; n++)
                {
                    // Outposts also need a full ring of land around them (HasRoom with radius 1).
                    Point p = Pick(candidates, blocked, terrain, town, want.far, want.type == WorldInterestPointType.Outpost);
                    // A miss marks the pass incomplete, but the remaining sites are still placed.
                    if (p.X < 0)
                    {
                        complete = false;
                        continue;
                    }
                    Block(blocked, p, spacing - 1);
                    points.Add(new WorldInterestPoint { Type = want.type, Location = p });
                }
            }
            if (complete)
            {
                break;
            }
        }
        return points;
    }

    // The first free candidate at least far from the town (any free one when none is); (-1, -1) when none is free.
    private static Point Pick(List<Point> candidates, bool[,] blocked, TileMap terrain, Point town, int far, bool needsRoom)
    {
        // The first free candidate is kept as a fallback for when no free candidate is far enough.
        Point near = new Point(-1, -1);
        foreach (Point p in candidates)
        {
            if (blocked[p.X, p.Y] || (needsRoom && !HasRoom(terrain, p, 1)))
            {
                continue;
            }
            if (town.Distance(p) >= far)
            {
                return p;
            }
            if (near.X < 0)
            {
                near = p;
            }
        }
        return near;
    }

    private static void Block(bool[,] blocked, Point center, int radius)
    {
        for (int y = Math.Max(0, center.Y - radius); y <= Math.Min(blocked.GetLength(1) - 1, center.Y + radius); y++)
        {
            // Columns are scanned one tile wider than radius on each side, and Distance decides
            // which tiles are blocked.
            for (int x = Math.Max(0, center.X - radius - 1); x <= Math.Min(blocked.GetLength(0) - 1, center.X + radius + 1); x++)
            {
                if (center.Distance(new Point(x, y)) <= radius)
                {
                    blocked[x, y] = true;
                }
            }
        }
    }

    // True when p and every tile within radius of it are land inside the map.
    private static bool HasRoom(TileMap terrain, Point p, int radius)
    {
        // An invalid point or a water tile fails. With radius 0, only the tile itself is checked.
        if (!terrain.IsPointValid(p) || terrain[p] == (byte)TerrainType.Water)
        {
            return false;
        }
        if (radius == 0)
        {
            return true;
        }
        List<Point> neighbours = terrain.Neighbours(p);
        // A tile with fewer than six neighbours, as on the map border, fails. Each neighbour is
        // checked recursively with one ring less.
        return neighbours.Count == 6 && neighbours.TrueForAll(n => HasRoom(terrain, n, radius - 1));
    }

    // Drowns every land mass but the largest and those of at least minTiles; islands gets one point of each kept.
    private static void KeepLargeLand(TileMap terrain, int minTiles)
    {
        // A label of 0 means unvisited. Masses are numbered from 1, taking masses.Count after each
        // add.
        int[] label = new int[terrain.Data.Length];
        List<List<Point>> masses = new List<List<Point>>();
        foreach (Point start in terrain.TileLocations)
        {
            if (terrain[start] == (byte)TerrainType.Water || label[start.X + start.Y * terrain.Width] != 0)
            {
                continue;
            }
            List<Point> mass = new List<Point> { start };
            masses.Add(mass);
            label[start.X + start.Y * terrain.Width] = masses.Count;
            // Breadth-first flood fill in which mass serves as the queue: i walks the list while
            // neighbours are appended to it.
            for (int i = 0; i < mass.Count; i++)
            {
                foreach (Point n in terrain.Neighbours(mass[i]))
                {
                    if (terrain[n] != (byte)TerrainType.Water && label[n.X + n.Y * terrain.Width] == 0)
                    {
                        label[n.X + n.Y * terrain.Width] = masses.Count;
                        mass.Add(n);
                    }
                }
            }
        }

        List<Point> kept = new List<Point>();
        // The largest is the first mass that is at least as big as every other, or -1 when there
        // is no land.
        int largest = masses.FindIndex(m => masses.TrueForAll(o => o.Count <= m.Count));
        for (int i = 0; i < masses.Count; i++)
        {
            List<Point> mass = masses[i];
            if (i != largest && mass.Count < minTiles)
            {
                mass.ForEach(p => terrain[p] = (byte)TerrainType.Water);
                continue;
            }
            // The sums are long so they cannot overflow. The centroid can fall on water, for
            // example in a ring-shaped mass, so the mass tile nearest to it is taken, with ties
            // going to the earlier tile.
            long sx = 0, sy = 0;
            mass.ForEach(p => { sx += p.X; sy += p.Y; });
            Point middle = new Point((int)(sx / mass.Count), (int)(sy / mass.Count));
            Point best = mass[0];
            mass.ForEach(p => best = middle.Distance(p) < middle.Distance(best) ? p : best);
            kept.Add(best);
        }
        islands = kept.ToArray();
    }

    // Fractal value noise in 0..1: random values on grids of the given cell sizes, blended smoothly.
    private static float[] Noise(Random random, int size, int[] cells, float[] weights)
    {
        // The weights passed to this method sum to 1 in both calls, so each result stays within 0
        // to 1.
        float[] result = new float[size * size];
        for (int o = 0; o < cells.Length; o++)
        {
            int cell = cells[o];
            // The extra two grid cells keep the ix+1 and iy+1 lookups inside the grid.
            int gridSize = size / cell + 2;
            float[] grid = new float[gridSize * gridSize];
            for (int i = 0; i < grid.Length; i++)
            {
                grid[i] = (float)random.NextDouble();
            }
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    // Odd rows shift half a tile and rows are spaced 0.866 apart, which follows
                    // the offset hex layout.
                    float fx = (x + 0.5f * (y & 1)) / cell;
                    float fy = y * 0.866f / cell;
                    int ix = (int)fx;
                    int iy = (int)fy;
                    float tx = Smooth(fx - ix);
                    float ty = Smooth(fy - iy);
                    // Bilinear blend of the four surrounding grid values, using smoothed weights
                    // tx and ty.
                    int g = ix + iy * gridSize;
                    float top = grid[g] + (grid[g + 1] - grid[g]) * tx;
                    float bottom = grid[g + gridSize] + (grid[g + gridSize + 1] - grid[g + gridSize]) * tx;
                    result[x + y * size] += weights[o] * (top + (bottom - top) * ty);
                }
            }
        }
        return result;
    }

    private static float Smooth(float t)
    {
        // Smoothstep maps 0 to 0, 0.5 to 0.5 and 1 to 1, with zero slope at both ends.
        return t * t * (3f - 2f * t);
    }

    private static float Quantile(float[] values, float q)
    {
        // The values are cloned because the caller's arrays are indexed by tile and must keep
        // their order.
        float[] sorted = (float[])values.Clone();
        Array.Sort(sorted);
        // For example, 10 values with q = 0.7 give index 7, and a q near 1 is clamped to the last
        // index.
        return sorted[Math.Min(sorted.Length - 1, (int)(q * sorted.Length))];
    }
}
