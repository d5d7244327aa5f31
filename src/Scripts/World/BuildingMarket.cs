using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A market: its stock is drawn when it is built, as a store's on the world map (StoreWorldObject).
/// </summary>
public class BuildingMarket : Building
{
    public List<Item> Inventory = new List<Item>();

    public BuildingMarket()
    {
        int count = Random.Range(3, 9);
        for (int i = 0; i < count; i++)
        {
            Inventory.Add(ItemGenerator.GenerateRandomItem(Random.Range(1, Mathf.Max(1, i)), i * 0.1f + Game.FameLv * 0.1f));
        }
    }
}
