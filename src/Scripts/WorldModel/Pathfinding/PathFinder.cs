/*
 * Finds tile routes over an ITileMap with Dijkstra's algorithm, addressing tiles by the flat index
 * x + y*width and taking step costs from GetCost. GetPath scans a full list of open tiles for the
 * minimum at each step. GetPath3 keeps only discovered tiles in an OrderedBag and biases the
 * search towards the target. GetPath2 first walks straight towards a distant target on wide maps
 * and searches only the remaining distance. Each returns a WorldPath from start to end, or null
 * when the end is unreachable.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;
using System;

public class PathFinder
{
	private ITileMap m_map;
	private int[] m_distances;
	private int[] m_prevs;

	public PathFinder(ITileMap map)
	{
		m_map = map;
	}

	private int PointToIndex(Point p) { return p.X + p.Y * m_map.Width; }
	private Point IndexToPoint(int i) { return new Point( i % m_map.Width, i / m_map.Width); } 
	
	
	// Pull out the minimum from the `open' priority queue needed by Dijkstra algorithm.
	private int ExtractBest(List<int> open, BitArray closed, int[] dist)
	{
		// The first open tile with the smallest distance wins; it is then closed and removed. Each
		// call costs O(open), so a full search is quadratic in the tile count.
		int min_index = 0;
		int min_id= open[min_index];
		int min_v = dist[min_id];
		
		for (int i = 1; i < open.Count; i++)
		{
			int id = open[i]; 
			if (min_v > dist[id]) {
				min_index = i;
				min_id = id;
				min_v = dist[id];
			}
		}
		
		closed.Set(min_id, true);
		open.RemoveAt(min_index);
		
		return min_id;
	}
	
	public int GetTileDistance(Point from, Point to)
	{
		// Manhattan distance: (1,2) to (4,0) gives 3 + 2 = 5.
		return Math.Abs(from.X - to.X) + Math.Abs(from.Y - to.Y);
	}
	public WorldPath GetPath(Point from, Point to, byte[] costs)
	{
		int start = PointToIndex(from); 
		int end = PointToIndex(to); 
		
		int[] dist1 = new int[m_map.Width * m_map.Height];
		int[] prev1 = new int[m_map.Width * m_map.Height];
		
		List<int> open = new List<int>(m_map.Width * m_map.Height);
		BitArray closed = new BitArray(m_map.Width * m_map.Height, false);
		
		for (int i = 0; i < dist1.Length; i++)
		{
			dist1[i] = int.MaxValue;
			// int.MinValue marks a tile with no predecessor. The start keeps this value, and that
			// is what ends path reconstruction.
			prev1[i] = int.MinValue;
			open.Add(i);
		}
			
		dist1[start] = 0;
		
		int u = start;

		while (open.Count > 0) 
		{
			u = ExtractBest(open, closed, dist1);
			
			Point pu = IndexToPoint(u);
			if (end == u)
				break;
			// If the cheapest open tile is unreachable, every remaining tile is unreachable too.
			if (dist1[u] == int.MaxValue)
				break;
			
			
			foreach (var pv in m_map.Neighbours(pu))
			{
				int v = PointToIndex(pv);
				if (closed.Get(v))
					continue;

				int alt = dist1[u] + m_map.GetCost(costs, pu, pv);
				if (alt < dist1[v]) 
				{
					dist1[v] = alt; 
					prev1[v] = u;
				}
			}
		}
		
		// u is the last tile extracted; it is the end unless the loop stopped on an unreachable
		// tile.
		if (dist1[u] == int.MaxValue)
		{
			return null;
		}
		
		// reconstruct path from end to start
		List<Point> totalPath = new List<Point>();
		
		int current = end;
		while (current != int.MinValue)
		{
			totalPath.Add(IndexToPoint(current));
			current = prev1[current];
		}
		totalPath.Reverse();

		return new WorldPath() { Path = totalPath };
	}


	struct OpenCell : IComparable<OpenCell>
	{
		public int tile;
		public int cost;
		
		public int CompareTo(OpenCell c)
		{
			// Equal costs are ordered by tile, so entries for different tiles never compare equal
			// and Remove finds the exact (tile, cost) entry.
			return cost != c.cost ? cost - c.cost : tile - c.tile;
		}
	}

	// Pull out the minimum from the `open' priority queue needed by Dijkstra algorithm.
	private int ExtractBest(Wintellect.PowerCollections.OrderedBag<OpenCell> open, BitArray closed, int[] dist)
	{
		var p = open.RemoveFirst();
		closed.Set(p.tile, true);
		return p.tile;
	}

	public WorldPath GetPath3(Point from, Point to, byte[] costs)
	{
		
		int start = PointToIndex(from); 
		int end = PointToIndex(to); 
		
		int[] dist1 = new int[m_map.Width * m_map.Height];
		int[] prev1 = new int[m_map.Width * m_map.Height];

		var open = new Wintellect.PowerCollections.OrderedBag<OpenCell> ();
		BitArray closed = new BitArray(m_map.Width * m_map.Height, false);
		
		for (int i = 0; i < dist1.Length; i++)
		{
			dist1[i] = int.MaxValue;
			prev1[i] = int.MinValue;
		}
		
		dist1[start] = 0;
		
		int u = start;
		// Only the start is queued at first, with cost 0; other tiles join the bag when they are
		// first reached.
		open.Add (new OpenCell () { tile = start});

		Point  pu;
		int w = m_map.Width;
		int h = m_map.Height;
		while (open.Count > 0) 
		{
			u = ExtractBest(open, closed, dist1);
			
			pu = IndexToPoint(u);
			if (end == u)
				break;
			if (dist1[u] == int.MaxValue)
				break;
			
			// Six neighbour directions are tried, and any that fall off the map are skipped here.
			for (var i = 0; i < 6; ++i)
			{
				var pv = m_map.Neighbour(pu, i);

				if (pv.X < 0 || pv.X >= w || pv.Y < 0 || pv.Y >= h)
					continue;
				
				int v = PointToIndex(pv);
				if (closed.Get(v))
					continue;
				
				int oldDist = dist1[v];
				// Half the Manhattan distance to the target is added into the stored distance, so
				// it builds up along the route. From (3,4) towards (7,1) it adds 7/2 = 3, which
				// makes tiles nearer the target come out of the bag earlier.
				int dist = GetTileDistance (to, pv) / 2;
				int alt = dist1[u] + m_map.GetCost(costs, pu, pv) + dist;
				if (alt < oldDist) 
				{
					dist1[v] = alt; 
					prev1[v] = u;

					// A tile that is already queued is removed under its old cost before being
					// re-added, so each tile has only one entry in the bag.
					if (oldDist != int.MaxValue)
						open.Remove (new OpenCell () { tile = v, cost = oldDist});

					open.Add (new OpenCell () { tile = v, cost = alt});
				}
			}
		}
		
		if (dist1[end] == int.MaxValue)
		{
			return null;
		}
		
		// reconstruct path from end to start
		List<Point> totalPath = new List<Point>();
		
		int current = end;
		while (current != int.MinValue)
		{
			totalPath.Add(IndexToPoint(current));
			current = prev1[current];
		}
		totalPath.Reverse();
		
		return new WorldPath() { Path = totalPath };
	}

	// Another approximation: head directly towards the target, while we're
	// farther than the threshold (within the threshold it's not going to
	// take us too long to pathfind, so it's worth doing things properly)
	public WorldPath GetPath2(Point from, Point to, byte[] costs)
	{

		List<Point> first = new List<Point>();

		// near check
		if (m_map.Width >= 127)
		{
			// While PointEx.Distance exceeds 20, step one tile along the axis with the larger gap
			// and record each tile left behind; from (0,0) towards (30,5) this moves along X.
			// These steps do not consult tile costs.
			for (int dist = PointEx.Distance(from, to); dist > 20; dist = PointEx.Distance(from, to))
			{
				int dX = Math.Abs (to.X - from.X);
				int dY = Math.Abs (to.Y - from.Y);
				
				if (dX >= dY)
				{
					if (to.X > from.X)
					{
						var p = new Point (from.X + 1, from.Y);
						first.Add (from);
						from = p;
					}
					else if (to.X < from.X)
					{
						var p = new Point (from.X - 1, from.Y);
						first.Add (from);
						from = p;
					}
				}
				else
				{
					if (to.Y > from.Y)
					{
						var p = new Point (from.X, from.Y + 1);
						first.Add (from);
						from = p;
					}
					else if (to.Y < from.Y)
					{
						var p = new Point (from.X, from.Y - 1);
						first.Add (from);
						from = p;
					}
				}
			}
		}

		int start = PointToIndex(from); 
		int end = PointToIndex(to); 
		
		// The distance and predecessor arrays are allocated on the first call and then reused.
		// They are reset below, so each call overwrites the previous call's state.
		if (null == m_prevs)
			m_prevs = new int[m_map.Width * m_map.Height];
		if (null == m_distances)
			m_distances = new int[m_map.Width * m_map.Height];

		int[] dist1 = m_distances;
		int[] prev1 = m_prevs;
		
		List<int> open = new List<int>(m_map.Width * m_map.Height);
		BitArray closed = new BitArray(m_map.Width * m_map.Height, false);
		
		for (int i = 0; i < dist1.Length; i++)
		{
			dist1[i] = int.MaxValue;
			prev1[i] = int.MinValue;
			open.Add(i);
		}
			
		dist1[start] = 0;
		
		int u = start;

		while (open.Count > 0) 
		{
			u = ExtractBest(open, closed, dist1);
			
			Point pu = IndexToPoint(u);
			if (end == u)
				break;
			if (dist1[u] == int.MaxValue)
				break;
			
			
			foreach (var pv in m_map.Neighbours(pu))
			{
				int v = PointToIndex(pv);
				if (closed.Get(v))
					continue;
				
				int alt = dist1[u] + m_map.GetCost(costs, pu, pv);
				if (alt < dist1[v]) 
				{
					dist1[v] = alt; 
					prev1[v] = u;
				}
			}
		}
		
		if (dist1[u] == int.MaxValue)
		{
			return null;
		}
		
		// reconstruct path from end to start
		List<Point> totalPath = new List<Point>();
		
		int current = end;
		while (current != int.MinValue)
		{
			totalPath.Add(IndexToPoint(current));
			current = prev1[current];
		}
		totalPath.Reverse();
		// The straight-walk tiles go in front, which gives a single path from the original start.
		totalPath.InsertRange (0, first);

		return new WorldPath() { Path = totalPath };
	}
}
