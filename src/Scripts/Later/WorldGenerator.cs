using System;
using System.Collections.Generic;

/// <summary>
/// Generates the terrain and the places of interest of a new world.
/// </summary>
public static class WorldGenerator
{
    public static int WorldId;

    /// <summary>
    /// Island centres of the large worlds.
    /// </summary>
    public static Point[] islands = new Point[0];

    public static TileMap Generate2(WorldGeneratorSettings settings)
    {
        throw new NotImplementedException("World generation");
    }

    public static Point PlaceTown(TileMap terrain, Point center)
    {
        throw new NotImplementedException("World generation");
    }

    public static List<WorldInterestPoint> GenerateInterestPoints(GameWorldSize size, TileMap terrain, PathFinder pather, Point town, bool[,] occupied)
    {
        throw new NotImplementedException("World generation");
    }
}
