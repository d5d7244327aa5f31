using UnityEngine;

/// <summary>
/// Cell and facing of a dungeon object on the global grid (North is +Y).
/// </summary>
public class GridTransform : MonoBehaviour
{
    public Point Position;
    public GridDirection Direction;

    private static readonly Point[] s_steps = { new Point(0, 1), new Point(-1, 0), new Point(0, -1), new Point(1, 0) };

    public static Point DirectionToPoint(GridDirection direction)
    {
        return s_steps[(int)direction];
    }

    public static GridDirection PointToDirection(Point step)
    {
        if (Mathf.Abs(step.X) > Mathf.Abs(step.Y))
        {
            return step.X > 0 ? GridDirection.East : GridDirection.West;
        }
        return step.Y > 0 ? GridDirection.North : GridDirection.South;
    }
}
