/*
 * Shows the store's stock and the party inventory as lists with icons and prices, plus Buy and
 * Sell buttons for the selected rows. The stock is taken from a StoreWorldObject, else from a
 * hosting BuildingMarket, else it is a new empty list. Buying removes the item from that list.
 * Buying costs the full price and hands the item to ItemBought, which by default adds it to the
 * inventory. Selling pays half the price, rounded down, and removes the item. Each list's use
 * callback also buys or sells directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item shop: buys from the store's stock and sells from the party inventory
/// </summary>
public class StoreBuildingTab : BuildingTab
{
    public HeaderColumn[] StoreColumns;
    public HeaderColumn[] InventoryColumns;
    public Rect StoreRect;
    public Rect InventoryRect;

    protected int m_selectedStoreItem = -1;
    protected int m_selectedInventoryItem = -1;
    private int m_firstStoreItem;
    private int m_firstInventoryItem;

    protected List<Item> StoreInventory { get; private set; }

    protected void Start()
    {
        StoreWorldObject store = WorldObject as StoreWorldObject;
        // A world-object store takes precedence over a town market; with neither, the stock is
        // empty.
        StoreInventory = store != null ? store.Inventory : Building is BuildingMarket market ? market.Inventory : new List<Item>();
    }

    protected void OnGUI()
    {
        ShowTitle();
        ShowBuySellButtons();
        ShowStoreInventory();
        // The divisor of 2 shows inventory prices at the sell value, half of Price. Every
        // inventory item can be sold.
        ShowItems(InventoryRect, InventoryColumns, Game.Inventory.Items, ref m_firstInventoryItem, m_selectedInventoryItem, 2,
            i => m_selectedInventoryItem = i, i => true, Sell);
    }

    protected void ShowTitle()
    {
        GameUI.Setup();
        GUI.Box(TitleRect, string.Empty);
        GameUI.Label(TitleRect.x + GameUI.ButtonSpacing, TitleRect.y + 2, Title == string.Empty ? WorldObject.Type.Name : Title);
        GameUI.ShowWorldGold(Game.World.Resources, TitleRect.xMax - GameUI.ButtonSpacing, TitleRect.y + 2);
    }

    protected void ShowBuySellButtons()
    {
        // A buy or sell can shrink a list under a stored index. Such an index is dropped here
        // before it is used.
        if (m_selectedStoreItem >= StoreInventory.Count)
            m_selectedStoreItem = -1;
        if (m_selectedInventoryItem >= Game.Inventory.Count)
            m_selectedInventoryItem = -1;

        Item buy = m_selectedStoreItem == -1 ? null : StoreInventory[m_selectedStoreItem];
        Item sell = m_selectedInventoryItem == -1 ? null : Game.Inventory[m_selectedInventoryItem];
        float x = 320 - GameUI.ButtonWidth - GameUI.ButtonSpacing;
        if (GameUI.TextButton(new Rect(x, GameUI.ButtonSpacing * 2 + GameUI.ButtonHeight, GameUI.ButtonWidth, GameUI.ButtonHeight),
            "Buy", buy != null && CanBuy(buy)))
        {
            Buy(buy);
        }
        if (GameUI.TextButton(new Rect(x, GameUI.ButtonSpacing * 3 + GameUI.ButtonHeight * 2, GameUI.ButtonWidth, GameUI.ButtonHeight),
            "Sell", sell != null))
        {
            Sell(sell);
        }
    }

    protected void ShowStoreInventory()
    {
        ShowItems(StoreRect, StoreColumns, StoreInventory, ref m_firstStoreItem, m_selectedStoreItem, 1,
            i => m_selectedStoreItem = i, CanBuy, Buy);
    }

    // A list of items with a "Price" column (the price divided by priceDivisor)
    private void ShowItems(Rect rect, HeaderColumn[] columns, List<Item> items, ref int firstItem, int selectedItem, int priceDivisor,
        Action<int> select, Func<Item, bool> canUse, Action<Item> use)
    {
        // The tooltip delegate is shared by every list, so it is set to this list just before
        // drawing it.
        GameUIEx.DrawListToolTip = i => items[i].GetToolTip();
        // With divisor 2, a Price of 25 shows 12, the same integer division Sell pays.
        GameUIEx.DrawList(GameUIEx.ListOptions.Default, rect, columns,
            (column, item) => column.Name == "Price" ? (item.Price / priceDivisor).ToString() : GameUIEx.FormatItemName(item),
            (column, item) => column.Name == "Price" ? null : GameUI.Icons.FindEntry(item.GetIconType()),
            items, ref firstItem, selectedItem, null, select, canUse, use);
    }

    private bool CanBuy(Item item)
    {
        // Only the gold in the world resources is checked.
        return item.Price <= Game.World.Resources.Gold;
    }

    private void Buy(Item item)
    {
        Game.World.Resources.Gold -= item.Price;
        StoreInventory.Remove(item);
        // The selection is cleared because removing the item shifts the indices.
        m_selectedStoreItem = -1;
        ItemBought(item);
    }

    private void Sell(Item item)
    {
        Game.World.Resources.Gold += item.Price / 2;
        Game.Inventory.Remove(item);
        // The selection is cleared because removing the item shifts the inventory's indices.
        m_selectedInventoryItem = -1;
    }

    /// <summary>
    /// Subclasses can override this to send a bought item somewhere other than the party inventory.
    /// </summary>
    protected virtual void ItemBought(Item bought)
    {
        Game.Inventory.Add(bought);
    }
}
