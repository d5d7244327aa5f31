using System.Collections.Generic;

// A grid PathFinder can search: the world's TileMap or a dungeon's ExploredMap.
public interface ITileMap
{
    int Width { get; }
    int Height { get; }

    byte GetCost(byte[] costs, Point fromPoint, Point toPoint);
    List<Point> Neighbours(Point p);
    /// <summary>
    /// i runs 0..5. The point may lie off the grid, so callers must check bounds, as GetPath3 does.
    /// </summary>
    Point Neighbour(Point p, int i);
}
