// Distances between map points.
public static class PointEx
{
    // Steps between two hexes of a TileMap (rows, odd rows shifted half a tile right).
    public static int Distance(this Point p0, Point p1)
    {
        // Rows are converted to axial columns, undoing the half-tile shift of odd rows. (0,0) to
        // (1,1) gives dx -1 and dy -1, so distance 2.
        int dx = (p0.X - (p0.Y - (p0.Y & 1)) / 2) - (p1.X - (p1.Y - (p1.Y & 1)) / 2);
        int dy = p0.Y - p1.Y;
        return (System.Math.Abs(dx) + System.Math.Abs(dy) + System.Math.Abs(dx + dy)) / 2;
    }

    public static int DistanceSqr(Point p0, Point p1)
    {
        Point d = p0 - p1;
        // Squared Euclidean distance on raw grid coordinates, not hex steps.
        return d.X * d.X + d.Y * d.Y;
    }
}
