using System.Collections.Generic;

/// <summary>
/// Maximum matching (Hopcroft-Karp) between the first g1Count nodes and the next g2Count nodes of a graph;
/// adjacency[g1, g2] holds the edges. PairG1[n] and PairG2[n] hold the node matched with n, or NIL.
/// </summary>
public class BipartiteMatching
{
    public readonly int NIL = -1;
    public int[] PairG1;
    public int[] PairG2;

    private bool[,] m_adjacency;
    private int m_g1Count;
    private int m_g2Count;
    private int[] m_layer;

    public BipartiteMatching(bool[,] adjacency, int g1Count, int g2Count)
    {
        m_adjacency = adjacency;
        m_g1Count = g1Count;
        m_g2Count = g2Count;
    }

    /// <summary>
    /// Matches as many nodes as can be; returns the number of pairs.
    /// </summary>
    public int HopcroftKarp()
    {
        int nodeCount = m_g1Count + m_g2Count;
        PairG1 = new int[m_g1Count];
        PairG2 = new int[nodeCount];
        m_layer = new int[m_g1Count];
        System.Array.Fill(PairG1, NIL);
        System.Array.Fill(PairG2, NIL);
        int matching = 0;
        while (Layer())
        {
            for (int u = 0; u < m_g1Count; u++)
            {
                if (PairG1[u] == NIL && Augment(u))
                {
                    matching++;
                }
            }
        }
        return matching;
    }

    // Breadth-first layers from the free G1 nodes; true when a free G2 node is reached.
    private bool Layer()
    {
        Queue<int> queue = new Queue<int>();
        for (int u = 0; u < m_g1Count; u++)
        {
            m_layer[u] = PairG1[u] == NIL ? 0 : int.MaxValue;
            if (PairG1[u] == NIL)
            {
                queue.Enqueue(u);
            }
        }
        bool found = false;
        while (queue.Count > 0)
        {
            int u = queue.Dequeue();
            for (int v = m_g1Count; v < m_g1Count + m_g2Count; v++)
            {
                if (!m_adjacency[u, v])
                {
                    continue;
                }
                int w = PairG2[v];
                if (w == NIL)
                {
                    found = true;
                }
                else if (m_layer[w] == int.MaxValue)
                {
                    m_layer[w] = m_layer[u] + 1;
                    queue.Enqueue(w);
                }
            }
        }
        return found;
    }

    // Depth-first along the layers to a free G2 node, flipping the pairs on the way back.
    private bool Augment(int u)
    {
        for (int v = m_g1Count; v < m_g1Count + m_g2Count; v++)
        {
            if (!m_adjacency[u, v])
            {
                continue;
            }
            int w = PairG2[v];
            if (w == NIL || (m_layer[w] == m_layer[u] + 1 && Augment(w)))
            {
                PairG1[u] = v;
                PairG2[v] = u;
                return true;
            }
        }
        m_layer[u] = int.MaxValue;
        return false;
    }
}
