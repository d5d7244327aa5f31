/*
 * Holds one dungeon floor as a grid of cells, all created up front, plus special-cell and
 * locked-door lists that other code fills. Neighbours ties the bounds check, one-step moves and
 * each cell's wall and door flags together to list the cells reachable from a point.
 */
using System.Collections.Generic;

namespace DungeonGenerator
{
    // One dungeon floor: a grid of maze cells. North is +Y, East is +X.
    public class Map
    {
        private Cell[,] m_cells;
        public List<SpecialCell> SpecialCells = new List<SpecialCell>();
        public List<LockedDoor> LockedDoors = new List<LockedDoor>();

        public Map(int width, int height)
        {
            // Allocate first: CellLocations reads Width and Height from this array.
            m_cells = new Cell[width, height];
            foreach (Point p in CellLocations)
            {
                m_cells[p.X, p.Y] = new Cell();
            }
        }

        public int Width { get { return m_cells.GetLength(0); } }
        public int Height { get { return m_cells.GetLength(1); } }

        public Cell this[Point p]
        {
            get { return m_cells[p.X, p.Y]; }
        }

        /// <summary>
        /// Yields lazily in row order: a 2x2 map yields (0,0), (1,0), (0,1), (1,1).
        /// </summary>
        public IEnumerable<Point> CellLocations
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

        public bool InBounds(Point p)
        {
            return p.X >= 0 && p.Y >= 0 && p.X < Width && p.Y < Height;
        }

        // the next cell in that direction, in bounds or not
        public Point MoveTo(Point p, Direction dir)
        {
            switch (dir)
            {
                case Direction.North: return new Point(p.X, p.Y + 1);
                case Direction.East: return new Point(p.X + 1, p.Y);
                case Direction.South: return new Point(p.X, p.Y - 1);
                default: return new Point(p.X - 1, p.Y);
            }
        }

        public static Direction GetOppositeDirection(Direction dir)
        {
            // Adds two modulo 4 (1 gives 3, 3 gives 1), which flips a side only while the four
            // directions are numbered 0 to 3 in turning order.
            return (Direction)(((int)dir + 2) % 4);
        }

        // the cells next to p through an open side or a door
        public List<Point> Neighbours(Point p)
        {
            List<Point> res = new List<Point>(4);
            Cell cell = this[p];
            for (int d = 0; d < 4; d++)
            {
                Direction dir = (Direction)d;
                Point n = MoveTo(p, dir);
                // A door opens a side even when its wall bit is set; off-grid steps are dropped,
                // so edge cells yield fewer points.
                if (InBounds(n) && (!cell.HasWall(dir) || cell.HasDoor(dir)))
                {
                    res.Add(n);
                }
            }
            return res;
        }
    }
}
