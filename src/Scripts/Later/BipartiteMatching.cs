using System;

/// <summary>
/// Maximum matching between the first g1Count nodes and the next g2Count nodes of a graph.
/// PairG1[n] and PairG2[n] hold the node matched with n, or NIL.
/// </summary>
public class BipartiteMatching
{
    public readonly int NIL = -1;
    public int[] PairG1;
    public int[] PairG2;

    private bool[,] m_adjacency;
    private int m_g1Count;
    private int m_g2Count;

    public BipartiteMatching(bool[,] adjacency, int g1Count, int g2Count)
    {
        m_adjacency = adjacency;
        m_g1Count = g1Count;
        m_g2Count = g2Count;
    }

    public void HopcroftKarp()
    {
        throw new NotImplementedException("World generation");
    }
}
