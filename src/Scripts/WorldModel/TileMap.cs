using System.Collections.Generic;

// A hex map of bytes (terrain or tile indices). Hexes lie in rows; odd rows are shifted half a tile right.
public class TileMap : ITileMap
{
    // neighbour offsets 0..5 for even and odd rows: W, E, two in row y-1, two in row y+1
    private static readonly Point[][] s_offsets =
    {
        new[] { new Point(-1, 0), new Point(1, 0), new Point(-1, -1), new Point(0, -1), new Point(-1, 1), new Point(0, 1) },
        new[] { new Point(-1, 0), new Point(1, 0), new Point(0, -1), new Point(1, -1), new Point(0, 1), new Point(1, 1) }
    };

    public int Width { get; set; }
    public int Height { get; set; }
    public byte[] Data;

    /// <summary>
    /// Leaves Data null. Width, Height and Data must be set before any indexer or cost call.
    /// </summary>
    public TileMap()
    {
    }

    public TileMap(int width, int height)
    {
        Width = width;
        Height = height;
        Data = new byte[width * height];
    }

    public byte this[int x, int y]
    {
        // Row-major with only the array's own bounds check. With Width 10, (12,0) reads index 12,
        // which is tile (2,1).
        get { return Data[x + y * Width]; }
        set { Data[x + y * Width] = value; }
    }

    public byte this[Point p]
    {
        get { return this[p.X, p.Y]; }
        set { this[p.X, p.Y] = value; }
    }

    public IEnumerable<Point> TileLocations
    {
        get
        {
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    yield return new Point(x, y);
                }
            }
        }
    }

    public bool IsPointValid(Point p)
    {
        return p.X >= 0 && p.Y >= 0 && p.X < Width && p.Y < Height;
    }

    // i in 0..5; the result may lie outside the map
    public Point Neighbour(Point p, int i)
    {
        return p + s_offsets[p.Y & 1][i];
    }

    public List<Point> Neighbours(Point p)
    {
        // Edge tiles yield fewer than six points.
        List<Point> res = new List<Point>(6);
        for (int i = 0; i < 6; i++)
        {
            Point n = Neighbour(p, i);
            if (IsPointValid(n))
            {
                res.Add(n);
            }
        }
        return res;
    }

    public bool IsNeighbour(Point p0, Point p1)
    {
        // Hex distance is used, so a tile is not its own neighbour.
        return p0.Distance(p1) == 1;
    }

    // the cost of entering a tile: costs is indexed by the tile's byte
    public byte GetCost(byte[] costs, Point fromPoint, Point toPoint)
    {
        // Only the entered tile counts. costs needs an entry for every byte value present in Data.
        return costs[this[toPoint]];
    }

    // a copy with every byte mapped through binding
    public static TileMap RemapTiles(TileMap terrain, byte[] binding)
    {
        TileMap res = new TileMap(terrain.Width, terrain.Height);
        for (int i = 0; i < res.Data.Length; i++)
        {
            // binding must cover every byte value in terrain. The source map is left unchanged.
            res.Data[i] = binding[terrain.Data[i]];
        }
        return res;
    }
}
