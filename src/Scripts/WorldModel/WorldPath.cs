using System.Collections.Generic;

// A route over the map: Path[0] is the start.
public class WorldPath
{
    public List<Point> Path = new List<Point>();
}
