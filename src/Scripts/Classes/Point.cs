/*
 * A mutable integer 2D coordinate with value equality, component-wise arithmetic, and one ordering
 * (X first, then Y) shared by CompareTo and the < and > operators. The pathfinders use it for tile
 * positions and turn it into flat grid indices.
 */
using System;

	public struct Point : IComparable<Point>
	{
		public int X;
		public int Y;
		
		
		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}
		
		public void Translate(Point p)
		{
			X += p.X;
			Y += p.Y;
		}
		
		/// <summary>
		/// Point is a struct, so res is a copy and translating it leaves this point unchanged;
		/// (2,3).GetOffset((1,-1)) returns (3,2).
		/// </summary>
		public Point GetOffset(Point p)
		{
			var res = this;
			res.Translate(p);
			
			return res;
		}
		
		public Point GetOffset(int x, int y)
		{
			var res = this;
			res.Translate(new Point(x, y));
			
			return res;
		}
		
		public override bool Equals(object obj)
		{
			// Any other kind of object falls back to the base comparison.
			if (obj is Point)
				return (Point)obj == this;
			else
				return base.Equals(obj);
		}
		public override int GetHashCode()
		{
			return (base.GetHashCode ());
		}

		public override string ToString()
		{
			return String.Format("({0}, {1})", X, Y);
		}
		
		public int CompareTo(Point other)
		{
			// (1,9) sorts before (2,0) because X decides first, and (1,2) sorts before (1,3) on
			// the Y tie-break.
			int res = X.CompareTo(other.X);
			if (res == 0)
				res = Y.CompareTo(other.Y);
			return res;
		}
		
		public float GetLength()
		{
			// Euclidean length; (3,4) gives 5.
			return (float)System.Math.Sqrt(X * X + Y * Y);
		}
		
	
		public static bool operator < (Point p0, Point p1)
		{
			if (p0.X < p1.X)
				return true;
			else
				return p0.X == p1.X && p0.Y < p1.Y;
		}
		
		public static bool operator > (Point p0, Point p1)
		{
			if (p0.X > p1.X)
				return true;
			else
				return p0.X == p1.X && p0.Y > p1.Y;
		}
		
		public static bool operator == (Point p0, Point p1)
		{
			return (p0.X == p1.X) && (p0.Y == p1.Y);
		}
		
		public static bool operator != (Point p0, Point p1)
		{
			return (p0.X != p1.X) || !(p0.Y == p1.Y);
		}
		
		public static Point operator+ (Point p0, Point p1)
		{
			return new Point(p0.X + p1.X, p0.Y + p1.Y);
		}
		
		public static Point operator - (Point p0, Point p1)
		{
			return new Point(p0.X - p1.X, p0.Y - p1.Y);
		}
	}
