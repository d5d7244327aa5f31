using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The dungeon's grid of blocks and objects, and the cells the players have seen.
/// </summary>
public class BlockGridManager : MonoBehaviour
{
    public bool HasVisited(Point global)
    {
        throw new NotImplementedException("Dungeons");
    }

    public ICollection FindObjects(Point global, int layerMask)
    {
        throw new NotImplementedException("Dungeons");
    }
}
