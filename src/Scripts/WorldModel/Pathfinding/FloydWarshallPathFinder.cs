/*
 * Precomputes all-pairs shortest routes over every tile of a TileMap with Floyd–Warshall, taking
 * step costs from the byte array, and keeps only the next-hop table. The table is built once in
 * the constructor, which logs the build time. GetPath then follows next hops from source to target
 * with no further search.
 */
using UnityEngine;
using System.Diagnostics;

using System.Collections.Generic;

// Floyd warshall algorithm used on the map.
public class FloydWarshallPathFinder
{
	private TileMap 	m_map;
	private int[,] 		m_next;
	private byte[] 		m_costs;
	
	public FloydWarshallPathFinder(TileMap map, byte[] costs)
	{
		m_map = map;
		m_costs = costs;
		
		Stopwatch sw = new Stopwatch ();
		sw.Start ();
		BuildTable ();
		sw.Stop ();;
		UnityEngine.Debug.LogError ("BUIDING " + sw.ElapsedMilliseconds);
	}

	// Building the map
	public void BuildTable()
	{
		
		int w = m_map.Width;
		int h = m_map.Height;
		int n = w * h;
		
		// Each table holds (width*height)^2 ints. A 32x32 map has 1024 cells, so each table has
		// about a million entries (4 MB), and the triple loop runs 1024^3 steps.
		int[,] dist = new int[n, n];
		int[,] next = new int[n, n];
		
		for (int i = 0; i < n; ++i)
		{
			for (int j = 0; j < n; ++j)
			{
				dist[i, j] = int.MaxValue;
				next[i, j] = -1;
			}
		}
		
		for (int i = 0; i < n; ++i)
		{
			Point pi = IndexToPoint(i);
			foreach (var pj in m_map.Neighbours(pi))
			{
				int j = PointToIndex(pj);
				dist[i, j] = m_map.GetCost(m_costs, pi, pj);
				// next[i,j] is the first cell to step to on the way from i to j; -1 means no route
				// is known.
				next[i, j] = j;
			}
		}
		
		for (int k = 0; k < n; ++k)
		{
			for (int i = 0; i < n; ++i)
			{
				for (int j = 0; j < n; ++j)
				{
					var d = dist[i, k];
					var e = dist[k, j];
					// Skipping unreachable legs keeps d + e from being added to int.MaxValue and
					// overflowing.
					if (d != int.MaxValue && e != int.MaxValue)
					{
						if (dist[i, j] > d + e)
						{
							dist[i, j] = d + e;
							next[i, j] = next[i, k];
						}
					}
				}
			}
		}
		
		m_next = next;
	}
	
	private int PointToIndex(Point p) { return p.X + p.Y * m_map.Width; }
	private Point IndexToPoint(int i) { return new Point( i % m_map.Width, i / m_map.Width); } 
	
	// Construct the path from u to v
	private bool ConstructPath(List<Point> path, int u, int v)
	{
		if (-1 == m_next[u, v])
			return false; // no path
		
		path.Add( IndexToPoint(u) );
		while (u != v)
		{
			u = m_next[u, v];
			path.Add( IndexToPoint(u) );
		}
		
		return true;
	}
	
	public WorldPath GetPath(Point from, Point to)
	{
		List<Point> nodes = new List<Point>();
		
		int u = PointToIndex(from);
		int v = PointToIndex(to);
		
		// The result is ignored: when no route exists the path stays empty, otherwise it lists
		// both endpoints.
		ConstructPath( nodes, u, v);
		return new WorldPath() { Path = nodes };
	}
}
