using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dungeon's grid of blocks and objects, and the cells the players have seen.
/// </summary>
public class BlockGridManager : MonoBehaviour
{
    public HashSet<Point> Visited = new HashSet<Point>();

    /// <summary>
    /// The item piles by global cell.
    /// </summary>
    public Dictionary<Point, List<Item>> Items = new Dictionary<Point, List<Item>>();

    public bool HasVisited(Point global)
    {
        return Visited.Contains(global);
    }

    public ICollection FindObjects(Point global, int layerMask)
    {
        List<Item> items;
        return (layerMask & GameManager.Layers.AnyItemMask) != 0 && Items.TryGetValue(global, out items) ? items : new List<Item>();
    }

    public void Clear()
    {
        Visited.Clear();
        Items.Clear();
    }
}
