using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Inventory and profile popup for the character picked in PlayerHud. PlayerHud enables it with
/// SelectedCharacter set, and it draws only while SelectedCharacter is non-null.
/// </summary>
public class PlayerInventoryHud : MonoBehaviour 
{
    public int GUIDepth = 0;
    public int ItemSlotSize;                    // Size of an inventory slot
    public int ItemSlotSpacing;                 // Spacing between inventory slots


    public Rect BackgroundRect;                 // Location of the HUD background box
    public Rect PlayerStatsRect;                // Location of the player stats box (values)
    public Rect PlayerAttributeRect;            // Location of the player attribute box
    public Rect PlayerResistRect;               // Location of the player resist box
    public Rect PlayerEquipIconRect;            // Location of the equip icons
    public Rect PlayerSkillsRect;               // Location of the player skills
    public Rect SkillDescriptionRect;           // Location of skill description box
    public HeaderColumn[] SkillColumns;         // Columns of the skills
    PlayerSkillList m_playerSkillList = null;   // Drawable list of player skills

    public Rect PlayerInfoRect;                 // Location of player info area
    public HeaderColumn[] InfoColumns;          // Columns shown in the info box
    public float StatsLineSize = 8f;            // Font size of stat attributes
    public float StatsLineSpacing = 1f;         // Spacing between stat attributes
    PlayerInfoList m_playerInfo = null;         // Player info drawable list

    public int NumItemsPerRow = 13;             // Numbers of item to show per row
    public int NumItemRows = 3;                 // Number of rows to show

    Character m_selectedCharacter = null;       // The current selected player
    /// <summary>
    /// Holds every equippable item while no slot is focused, otherwise only items for the focused
    /// slot, sorted by sortMode. Its indices therefore differ from Game.Inventory indices.
    /// </summary>
    List<Item> m_inventoryList = null;          // The current inventory list

    public Rect EquipmentRect;                  // Location of the equipment area (list)
    public HeaderColumn[] EquipmentHeader;      // Headers shown for the equpment items
    /// <summary>
    /// Passed by ref to DrawList, which updates it as the list scrolls.
    /// </summary>
    int m_equipmentStartIndex = 0;              // Index into the first equipment to draw
    public Rect InventoryRect;                  // Location of the inventory item list
    public HeaderColumn[] InventoryHeader;      // Headers shown for the player inventory
    int m_inventoryStartIndex = 0;              // Index into the first inventory item to draw
    public Rect EquipmentStatsRect;             // Location of the character stats

    /// <summary>
    /// Shared by all instances and built on first use.
    /// </summary>
    static List<InventorySlot> s_inventorySlots = null;     // Equiptment slots on the player

    SortMode m_sortMode = SortMode.None;

    InventoryTab m_currentTab = InventoryTab.Equip;

    #region HUD RECTS AND INDEXES

    /// <summary>
    /// Width of the entire inventory popup
    /// </summary>
    public float HudWidth = 200;

    /// <summary>
    /// Height of the entire inventory popup
    /// </summary>
    public float HudHeight = 200;

    /// <summary>
    /// Width of the stat box in the player profile pop-up
    /// </summary>
    public float HudStatsWidth = 100;

    /// <summary>
    /// Height of the stat box in the player profile popu
    /// </summary>
    public float HudStatsHeight = 136;

    /// <summary>
    /// Padding around the stats box on the player profile view 
    /// </summary>
    public float HudStatsPadding = 4;

    public float HudStatsDiffX = 40;                

    public float HudStatsNumberSpacing = 16;

    /// <summary>
    /// Width of the item list box
    /// </summary>
    public float HudItemWidth = 200;

    /// <summary>
    /// Height of the item list box
    /// </summary>
    public float HudItemHeight = 64;
    
    public float HudItemOffsetX = 2;

    public float HudItemHeaderSize = 16;

    /// <summary>
    /// -1 means no slot is focused.
    /// </summary>
    private int m_equipmentSelectedIndex = -1;      // Index into the list of the selected equipment
    /// <summary>
    /// -1 means none. Indexes m_inventoryList, not Game.Inventory.
    /// </summary>
    private int m_selectedItemIndex = -1;           // Index of the selected item in the inventory list
    #endregion

    public Character SelectedCharacter 
    {
        get { return m_selectedCharacter; }

        // This controls the show and hide of the inventory area.
        // If you've got a character it means you're showing the inventory, and so
        // we need to hide the inventory list.
        set 
        {
            // Tests the old value, so the list is only rebuilt when the popup opens from no
            // character. Switching straight between characters keeps the current list.
            if (m_selectedCharacter == null)
            {
                m_inventoryList = GetEquippableItems();
                SortInventory();
            }
            
            // The equipment list scrolls back to the top for every character change.
            m_equipmentStartIndex = 0;
            m_selectedCharacter = value;

            if (m_selectedCharacter == null) 
            {
                // Destroy any psuedo UI controls that we created
                // at that are specific to the selected player.
                m_playerSkillList = null;
                m_playerInfo = null;
            }
            else 
            {
                // Setup list boxes
                m_playerSkillList = new PlayerSkillList(m_selectedCharacter, SkillColumns);
                m_playerInfo = new PlayerInfoList(m_selectedCharacter, InfoColumns);
            }


            // A pending item selection survives only if the new character can equip it. The check
            // uses the focused slot, or the slot matching the item's Location when none is
            // focused.
            if (m_selectedItemIndex != -1 && m_selectedCharacter != null)
            {
                EquippableItem equip = m_inventoryList[m_selectedItemIndex] as EquippableItem;
                if (null != equip)
                {
                    InventorySlot slot;
                    if(m_equipmentSelectedIndex == -1)
                    {
                        slot = GetInventorySlots().Find(i => i.Type == equip.Location);
                    }
                    else
                    {
                        slot = GetInventorySlots()[m_equipmentSelectedIndex];
                    }

                    if (!equip.CanEquip(SelectedCharacter, slot.Slot)) 
                    {
                        m_selectedItemIndex = -1;   // Clear the selected item
                    }
                }
            }
        }
    }


    /// <summary>
    /// Gets a list of <see cref="InventorySlot"/>s on a player.
    /// </summary>
    /// <returns>List of inventory slots</returns>
    public static List<InventorySlot> GetInventorySlots()
    {
        // Callers index this list by position, so its order defines m_equipmentSelectedIndex
        // values and the row order of the equipment list.
        if (null == s_inventorySlots)
        {
            s_inventorySlots = new List<InventorySlot>();
            s_inventorySlots.AddRange(new InventorySlot[] {
                new InventorySlot { Type=EquipmentType.Weapon, Slot=EquipmentSlots.MainHand, Icon="icon_sword"},
                new InventorySlot { Icon="icon_head"},
                new InventorySlot { Type=EquipmentType.Torso, Slot=EquipmentSlots.Torso, Icon="icon_torso"},
                new InventorySlot { Type=EquipmentType.Hands, Slot=EquipmentSlots.Hands, Icon="icon_hands"},
                new InventorySlot { Type=EquipmentType.Feet, Slot=EquipmentSlots.Feet, Icon="icon_feet"},
                new InventorySlot { Type=EquipmentType.Accessory, Slot=EquipmentSlots.Accessory, Icon="icon_accessory"},
            });
        }
        return s_inventorySlots;
    }

    /// <summary>
    /// Builds the full equippable list once. Opening the popup through SelectedCharacter rebuilds
    /// it.
    /// </summary>
    void Start()
    {
        m_selectedItemIndex = -1;
        m_inventoryList = GetEquippableItems();
        SortInventory();
    }

    /// <summary>
    /// Perform the equipment exchange.
    /// </summary>
    /// <param name="player">Player that you are doing to change equipment.</param>
    /// <param name="selectedItemIndex">If less than zero then it will unequip the equipment 
    /// to the <paramref name="slot"/> on the <paramref name="player"/></param>
    /// <param name="slot">The slot on the player that you are going to change.</param>
    public static void ChangeEquipment(Creature player, int selectedItemIndex, EquipmentSlots slot)
    {
        // selectedItemIndex indexes Game.Inventory, and -1 means unequip. Afterwards the inventory
        // holds whatever came off. Example: with an old sword equipped and a new sword at index 3,
        // the old sword replaces index 3 and the count is unchanged.
        EquippableItem newItem = null;          // Assume unequip.

        if (selectedItemIndex != -1)
        {
            newItem = Game.Inventory[selectedItemIndex] as EquippableItem;        // Equip the wpn
        }

        EquippableItem oldItem = player.Equipment.GetItem(slot);
        // Stats are recomputed straight after the swap so later reads see the new gear.
        player.Equipment.SetItem(slot, newItem);
        player.UpdateStats();

        if (null == oldItem)
        {
            if (selectedItemIndex != -1)
            {
                // Nothing came off, so the new item simply leaves the inventory and later indices
                // shift down by one.
                Game.Inventory.RemoveAt(selectedItemIndex);            // Just remove, nothing else to do
            }
            else
            {
                // Do nothing - was nothing equipped now nothing to unequip.
            }
        }
        else
        {
            if (selectedItemIndex == -1)
            {
                Game.Inventory.Add(oldItem);                // Put on inventory
            }
            else
            {
                // Overwriting in place keeps every other inventory index stable.
                Game.Inventory[selectedItemIndex] = oldItem;     // Swap back guy we took off.
            }
        }
    }

    List<Item> GetEquippableItems()
    {
        // A snapshot. Later inventory changes need m_inventoryList to be rebuilt.
        return (from i in Game.Inventory.Items
                where i is EquippableItem
                select i).ToList();
    }

    List<Item> GetItemList()
    {
        // Requires m_equipmentSelectedIndex to be a valid slot index. With -1 the indexer throws
        // ArgumentOutOfRangeException.
        return (from i in Game.Inventory
                where    i is EquippableItem && (i as EquippableItem).Location == GetInventorySlots()[m_equipmentSelectedIndex].Type
                select i).ToList();
    }

    /// <summary>
    /// Determine if a player has the mastery of an item
    /// </summary>
    /// <param name="player">Player the check.</param>
    /// <param name="item">Item to check for mastery against.</param>
    /// <returns><code>Null</code> if no mastery can be found otherwise the actual mastery skill</returns>
    public static WeaponMasterySkill GetCharacterMastery(Character player, Item item)
    {
        // Only Weapons can match. The first WeaponMasterySkill for the weapon's class wins, and
        // any other Item gives null.
        Weapon weapon = item as Weapon;
        if(null != weapon)
        {
            return player.Skills.Find(s => (s is WeaponMasterySkill
                    && (s as WeaponMasterySkill).Weapon == weapon.WeaponClass)) as WeaponMasterySkill;
        }

        return null;
    }

    /// <summary>
    /// Determines if a player has the mastery of an item
    /// </summary>
    /// <param name="player">Player to check mastery on.</param>
    /// <param name="item">Item to check mastery against.</param>
    /// <returns><code>true</code> if player has mastery of the item.
    /// <code>false</code> otherwise.</returns>
    public static bool CharacterHasMastery(Character player, Item item)
    {
        return null != GetCharacterMastery(player, item);
    }


    /// <summary>
    /// Given a player and an item apply the nescessary colors to
    /// draw the icon.
    /// </summary>
    /// <param name="player">Player to check against.</param>
    /// <param name="item">The item to check with.</param>
    public static void SetIconColor(Character player, Item item)
    {
        if (CharacterHasMastery(player, item))
        {
            // Only sets yellow. Without mastery, GUI.color stays as the caller left it.
            GUI.color = Color.yellow;
        }
    }

    /// <summary>
    /// Detect if the selected item can be used by the item as an equipable item.
    /// Note: if you don't have an item selected this will be true
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    private bool CanEquipSelectedItem(Character player)
    {
        // No selection, or a selection that is not equippable, counts as equippable so the normal
        // highlight stays.
        if (m_selectedItemIndex != -1)
        {
            EquippableItem equip = m_inventoryList[m_selectedItemIndex] as EquippableItem;
            if (equip != null)
            {
                InventorySlot slot;
                if (m_equipmentSelectedIndex == -1)
                {
                    // With no focused slot, the first slot whose Type equals the item's Location
                    // is used.
                    slot = GetInventorySlots().Find(i => i.Type == equip.Location);
                }
                else
                {
                    slot = GetInventorySlots()[m_equipmentSelectedIndex];
                }

                return equip.CanEquip(player, slot.Slot);
            }
        }

        return true;
    }


    /// <summary>
    /// Shows the inventory items and the character's equipment.
    /// </summary>
    /// <param name="player">The player to show the inventory for.</param>
    private void ShowPlayerStats(Character player)
    {
        // Draw our consolidated background box
        Rect backgroundRect = new Rect(EquipmentRect.x, EquipmentRect.y, 
            EquipmentStatsRect.xMax - EquipmentRect.x, EquipmentStatsRect.yMax - EquipmentRect.y);
        // One box behind both the equipment list and the stats, from EquipmentRect's top-left to
        // EquipmentStatsRect's bottom-right.
        GUI.Box(backgroundRect,string.Empty);


        // Player Equipment starts here...
        GameUIEx.DrawListToolTip = new Func<int, string>(iItem =>
        {
            // iItem is a row of GetInventorySlots().
            var slot = GetInventorySlots()[iItem];
            EquippableItem item = player.Equipment.GetItem(slot.Slot);

            if (null != item)
            {
                
                string tooltip = item.GetToolTip();

                // Add the mastery bonus in
                WeaponMasterySkill mastery = GetCharacterMastery(player, item);
                if (null != mastery)
                {
                    tooltip = tooltip + "\n" + mastery.Name;
                }

                return tooltip;
            }

            return string.Empty;
        });

        // DrawListToolTip is a shared static hook. It is reassigned before each DrawList call so
        // each list gets its own tooltips.
        GameUIEx.DrawList(GameUIEx.ListOptions.NoBackground, EquipmentRect, EquipmentHeader,
            (column, slot) =>
            {
                EquippableItem i = player.Equipment.GetItem(slot.Slot);
               
                if (null != i)
                {
                    return GameUIEx.FormatItemName(i, false);
                }

                return string.Empty;
            },
            (colun, slot) =>
            {
                EquippableItem i = player.Equipment.GetItem(slot.Slot);
                TextureAtlasEntry entry;

                if (null != i)
                {
                    entry = GameUI.Icons.FindEntry(i.GetIconType());
                }
                else if (slot.Type == EquipmentType.Weapon)
                {
                    // An empty weapon slot uses the plain icon. Empty armour slots get "_heavy"
                    // when the class allows an armour class named "Heavy", otherwise "_light".
                    entry = GameUI.Icons.FindEntry(slot.Icon);
                }
                else 
                {
                    string light = "_light";
                    if (null != SelectedCharacter.Class.AllowedArmor.Find(a => a.name == "Heavy"))
                    {
                        light = "_heavy";
                    }

                    entry = GameUI.Icons.FindEntry(slot.Icon + light);
                }

                return entry;
            },
            GetInventorySlots(), ref m_equipmentStartIndex, m_equipmentSelectedIndex,
            column => { },
            itemIndex =>
            {
                // Player Item was clicked

                m_equipmentSelectedIndex = itemIndex;
                // Clicking a slot focuses it and narrows the inventory list to that slot's items,
                // scrolled to the top. The item selection is cleared because its index referred to
                // the previous list.
                m_selectedItemIndex = -1;               // Clear the selected item

                m_inventoryStartIndex = 0;
                m_inventoryList = GetItemList();     // Get the items for the new slot.
                SortInventory();
            }, (slot) => { return true; },
            slot =>
            {
                // Player Item was double clicked

                if (m_equipmentSelectedIndex != -1)
                {
                    // The row passed in is replaced by the focused slot. With no focus nothing is
                    // unequipped, but the view still resets.
                    slot = GetInventorySlots()[m_equipmentSelectedIndex];
                    // -1 makes ChangeEquipment unequip and put the old item back into
                    // Game.Inventory.
                    ChangeEquipment(SelectedCharacter, -1, slot.Slot);
                }

                m_equipmentSelectedIndex = -1;          // Unselect slot
                m_equipmentStartIndex = 0;              // Reset view start
                m_selectedItemIndex = -1;               // Clear the selected item 

                m_inventoryStartIndex = 0;
                m_inventoryList = GetEquippableItems();     // Get all our inventory
                SortInventory();
            }
            );

        // This covers main equipment list
        DrawEquipmentStats(player, EquipmentStatsRect);

        if (m_equipmentSelectedIndex != -1)
        {
            // The click area matches the reduced rect DrawEquipmentStats draws in, which leaves
            // out the bottom 10 px. Clicking it drops the slot focus and restores the full list.
            Rect buttonRect = EquipmentStatsRect;
            buttonRect.height -= 10;
            if (buttonRect.Contains(GameUI.MousePosition) && GameUI.GetMouseButtonUp(0))
            {
                // Input is cancel so we don't equip anything
                m_equipmentSelectedIndex = -1;
                m_equipmentStartIndex = 0;
                m_selectedItemIndex = -1;

                m_inventoryStartIndex = 0;
                m_inventoryList = GetEquippableItems();     // Get all our inventory
                SortInventory();
            }
        }



        // Players inventory is available here...
        GameUIEx.DrawListToolTip = new Func<int, string>(iItem =>
        {
            // iItem indexes m_inventoryList, the list drawn below.
            var item = m_inventoryList[iItem];            
            string tooltip = item.GetToolTip();

            if (null != player)
            {
                // Add the mastery bonus in
                WeaponMasterySkill mastery = GetCharacterMastery(player, item);
                if (null != mastery)
                {
                    tooltip = tooltip + "\n" + mastery.Name;
                }
            }

            return tooltip;
        });

        // This check turns off the highlighting when the currently selected
        // item cannot be equipped by the character.
        if (!CanEquipSelectedItem(player))
        {
            // When the selected item can't be equipped, all four channels of yellow, alpha
            // included, are scaled by 0.75 for the selection highlight.
            GameUIEx.DrawListSelectedColor = Color.yellow * 0.75f;
        }

        GameUIEx.DrawList(GameUIEx.ListOptions.Default, InventoryRect, InventoryHeader,
            (column, item) =>
            {
                return GameUIEx.FormatItemName(item, false);
            },
            (column, item) =>
            {
                TextureAtlasEntry entry = null;

                if (null != item)
                {
                    // GUI.color set here stays in effect for the icon drawn next.
                    SetIconColor(player, item);
                    entry = GameUI.Icons.FindEntry(item.GetIconType());
                }

                return entry;
            },
            m_inventoryList, ref m_inventoryStartIndex, m_selectedItemIndex,
            column => { },
            itemIndex =>
            {
                // Player Item was clicked
                m_selectedItemIndex = itemIndex;
            }, item =>
            {
                EquippableItem equip = item as EquippableItem;
                if (equip != null)
                {
                    InventorySlot slot;
                    if (m_equipmentSelectedIndex == -1)
                    {
                        slot = GetInventorySlots().Find(i => i.Type == equip.Location);
                    }
                    else
                    {
                        slot = GetInventorySlots()[m_equipmentSelectedIndex];
                    }

                    return equip.CanEquip(SelectedCharacter, slot.Slot);
                }

                return false;

            },
            item =>
            {
                // Player Item was double clicked
                EquippableItem equip = item as EquippableItem;
                InventorySlot slot;
                if (m_equipmentSelectedIndex == -1)
                {
                    // With no focused slot, a double-click picks the slot from the item's Location
                    // and focuses it, so the list rebuilt below holds only that slot's items.
                    slot = GetInventorySlots().Find(i => i.Type == equip.Location);
                    m_equipmentSelectedIndex = GetInventorySlots().IndexOf(slot);
                }
                else
                {
                    slot = GetInventorySlots()[m_equipmentSelectedIndex];
                }

                // Added in the check because the item when looked up is the EquippableItem that
                // is wrapped in a Item WPF.
                int i = Game.Inventory.IndexOf(m_inventoryList[m_selectedItemIndex]);
                // ChangeEquipment expects a Game.Inventory index. m_inventoryList is filtered and
                // sorted, so the item's position there can't be used directly.
                ChangeEquipment(SelectedCharacter, i, slot.Slot);

                m_selectedItemIndex = -1;
                // The item taken off is now in Game.Inventory, so the slot list is rebuilt to
                // include it.
                m_inventoryList = GetItemList();     // Get the items for the new slot.
                SortInventory();

            }
        );

        // Layout the sort mode buttons.
        if (GameUI.TextButton(new Rect(InventoryRect.xMax - 32 - 100, InventoryRect.y - 6, 40, 14),
            "Sort", "Sort by quality", true))
        {
            // Toggles between the two price orders. Each assignment re-sorts through the sortMode
            // setter.
            if (sortMode == SortMode.AscendingPrice)
            {
                sortMode = SortMode.DescendingPrice;
            }
            else
            {
                sortMode = SortMode.AscendingPrice;
            }
        }

        if (GameUI.TextButton(new Rect(InventoryRect.xMax - 88, InventoryRect.y - 6, 40, 14),
            "ATK", "Sort by attack", true))
        {
            sortMode = SortMode.Attack;
        }

        if (GameUI.TextButton(new Rect(InventoryRect.xMax - 44, InventoryRect.y - 6, 40, 14),
            "DEF", "Sort by defense", true))
        {
            sortMode = SortMode.Defense;
        }
    }


    enum SortMode
    {
        None,
        AscendingPrice,
        DescendingPrice,
        Attack,
        Defense
    }

    /// <summary>
    /// Every assignment re-sorts at once, even when the value is unchanged.
    /// </summary>
    SortMode sortMode
    {
        get
        {
            return m_sortMode;
        }
        set
        {
            m_sortMode = value;
            SortInventory();
        }
    }

    int OrderByAttack(Item x)
    {
        EquippableItem equip = x as EquippableItem;

        if (x == null)
        {
            return 0;
        }

        return equip.State.Attack;
    }

    int OrderByDefense(Item x)
    {
        EquippableItem equip = x as EquippableItem;

        if (x == null)
        {
            return 0;
        }

        return equip.State.Defense;
    }

    int CompareByAttack(Item x, Item y)
    {
        EquippableItem xItem = x as EquippableItem;
        EquippableItem yItem = y as EquippableItem;

        if (x == null || y == null)
        {
            return 0;
        }

        return yItem.State.Attack - xItem.State.Attack;
    }

    int CompareByDefense(Item x, Item y)
    {
        EquippableItem xItem = x as EquippableItem;
        EquippableItem yItem = y as EquippableItem;

        if (x == null || y == null)
        {
            return 0;
        }

        return yItem.State.Defense - xItem.State.Defense;
    }

    void SortInventory()
    {
        switch (sortMode)
        {
            case SortMode.DescendingPrice:
                {
                    m_inventoryList.Sort((x, y) => { return x.Price - y.Price; });
                    break;
                }
            case SortMode.AscendingPrice:
                {
                    m_inventoryList.Sort((x, y) => { return y.Price - x.Price; });
                    break;
                }
            case SortMode.Attack:
                {
                    // OrderBy is stable, so reversing gives the highest attack first and puts
                    // equal values in reverse inventory order.
                    m_inventoryList = (from i in m_inventoryList orderby OrderByAttack(i) select i).Reverse().ToList();
                    break;
                }
            case SortMode.Defense:
                {
                    // Same as Attack: highest defense first, equal values in reverse order.
                    m_inventoryList = (from i in m_inventoryList orderby OrderByDefense(i) select i).Reverse().ToList();
                    break;
                }
        }
    }

    /// <summary>
    /// Given a base stat value and a current stat value it will set colors accordingly
    /// </summary>
    /// <param name="baseStat">Player stat</param>
    /// <param name="currentStat">Current value with modifiers.</param>
    public static void SetStatColor(int baseStat, int currentStat)
    {
        // Red when current is below base, green when above, white when equal. Callers pass 0 as
        // base to colour by a modifier's sign.
        if (baseStat > currentStat)
        {
            GUI.color = Color.red;
        }
        else if (baseStat < currentStat)
        {
            GUI.color = Color.green;
        }
        else
        {
            GUI.color = Color.white;
        }
    }

    /// <summary>
    /// Generate a stat tool tip string.
    /// </summary>
    /// <param name="text">The prefix.</param>
    /// <param name="newValue">The new value</param>
    /// <param name="oldValue">The old value</param>
    /// <returns></returns>
    public static string StatDiffText(string text, int newValue, int oldValue)
    {
        // Returns empty when unchanged, so callers can append without checking. "+#;-#;" prints 3
        // as "+3" and -2 as "-2".
        int diff = newValue - oldValue;
        if (diff != 0)
        {
            // These are rich-text colour tags; the label has to render rich text for the colour to
            // show.
            string color = "<color=#00ff00ff>";
            if (diff < 0)
            {
                color = "<color=#ff0000ff>";
            }

            return text + color + diff.ToString("+#;-#;") + "</color> ";
        }
        return string.Empty;
    }

    /// <summary>
    /// Shows the difference between two values
    /// </summary>
    /// <param name="slot">Slot index (unused)</param>
    /// <param name="y">Top position</param>
    /// <param name="name">Name of the stat.</param>
    /// <param name="newValue">Modified new value.</param>
    /// <param name="oldValue">Old value to compare against.</param>
    /// <returns></returns>
    private static bool ShowStatDiff(int slot, float y, string name, int newValue, int oldValue)
    {
        // Draws nothing and returns false for an unchanged value, so callers advance a line only
        // when something was drawn.
        int diff = (newValue - oldValue);
        if (diff != 0)
        {
            float left = 4;
            float left2 = left + 24;
            GUI.color = Color.white;
            GameUI.Label(left, y, name);
            SetStatColor(oldValue, newValue);
            // diff is non-zero here, so only the positive or negative section applies, e.g. +5 or
            // -5.
            GameUI.Label(left2, y, diff.ToString("+#;-#;0,3"));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Draws the player statistcs and shows the equipment difference if 
    /// the item selected can be equipped/unequipped.
    /// </summary>
    /// <param name="player">Player to show the stats for.</param>
    /// <param name="statsRectFull">Bounds to draw the player statistics in.</param>
    private void DrawEquipmentStats(Character player, Rect statsRectFull)
    {
        EquippableItem newEquip = null;
        // A preview appears only when both an item and a slot are selected.
        if (m_selectedItemIndex != -1 && m_equipmentSelectedIndex != -1)
        {
            newEquip = m_inventoryList[m_selectedItemIndex] as EquippableItem;
        }

        DrawEquipmentStats(player, statsRectFull, newEquip);
    }

    /// <summary>
    /// Draws the player statistics and applies an optional item. Can show 
    /// the equipment difference.
    /// </summary>
    /// <param name="player"></param>
    /// <param name="statsRectFull"></param>
    /// <param name="equipItem"></param>
    public static void DrawEquipmentStats(Character player, Rect statsRectFull, 
        EquippableItem equipItem)
    {
        // The bottom 10 px are left out. ShowPlayerStats uses the same reduced height for its
        // click area.
        Rect statsRect = new Rect(statsRectFull.x, statsRectFull.y, 
            statsRectFull.width, statsRectFull.height - 10);

        GameUI.BeginGroup(statsRect);


        float x1 = 4;
        float x2 = 56;
        float labelHeight = 24, valueOffset = 24;
        float ls = 8, lh = 1, ly = 2, lw = 120, lw2 = 120 + 24 + 4;

        GUI.color = Color.white;
        GameUI.Label(new Rect(x1, ly, lw2, labelHeight), string.Format("ATK  "));
        // The value colour follows the sign of the buff modifier: green when ModStats adds, red
        // when it subtracts.
        SetStatColor(0, player.ModStats.Attack);
        GameUI.Label(new Rect(x1 + valueOffset, ly, lw2, labelHeight), string.Format("{0,3}", player.Stats.Attack));
        ly += ls + lh;

        GUI.color = Color.white;
        GameUI.Label(new Rect(x1, ly, lw2, labelHeight), string.Format("DEF  "));
        SetStatColor(0, player.ModStats.Defense);
        GameUI.Label(new Rect(x1 + valueOffset, ly, lw2, labelHeight), string.Format("{0,3}", player.Stats.Defense));
        ly += ls+lh;

        GUI.color = Color.white;
        GameUI.Label(new Rect(x1, ly, lw2, labelHeight), string.Format("EVD  "));
        SetStatColor(0, player.ModStats.Dodge);
        GameUI.Label(new Rect(x1 + valueOffset, ly, lw2, labelHeight), string.Format("{0,3}", player.Stats.Dodge));
        ly += ls + lh;
        // The preview rebuilds the stat pipeline with the item in its slot, in the same order as
        // the tooltip builders: wizard power, equipment, skills, buffs, clamp, then attributes.
        if (null != equipItem)
        {
            // Perform a self equipment event
            EquipmentSet newEquipment = player.Equipment;
            newEquipment.SetItem(equipItem.GetSlot(), equipItem);
            CreatureState baseWithWizard = Game.CurrentWizard.ApplyPower(player.BaseStats);
            CreatureState withEquipment = Creature.ApplyEquipmentToStats(baseWithWizard, newEquipment);
            CreatureState skills = player.ApplySkillsToStats(withEquipment); 
            CreatureState buffs = skills + player.ModStats;
            CreatureState clamped = Creature.ClampStats(buffs);


            CreatureAttributes withEquipmentAttr = Creature.ApplyEquipmentToAttributes(player.BaseAttributes, newEquipment);
            CreatureAttributes skillsAttr = player.ApplySkillsToAttributes(withEquipmentAttr);
            CreatureAttributes buffsAttr = skillsAttr + player.ModAttributes;
            CreatureAttributes clampedAttr = Creature.ClampAttributes(buffsAttr);

            CreatureResistances resistsEquipment = Creature.ApplyEquipmentToResistances(player.BaseResistances, newEquipment);
            CreatureResistances resistsSkills = player.ApplySkillsToResistances(resistsEquipment);
            CreatureResistances buffsResists = resistsSkills + player.ModResistances;

            // The state is clamped before attributes are applied to it.
            CreatureState state = Creature.ApplyAttributesToStats(clamped, clampedAttr);

            // Reset to start next line
            ly = 2;

            // Diffs go in a second column at x2, beside the ATK, DEF and EVD rows drawn above,
            // which is why ly restarts at the first row.
            if (state.Attack - player.Stats.Attack != 0)
            {
                GUI.color = Color.white;
                SetStatColor(player.Stats.Attack, state.Attack);
                GameUI.Label(new Rect(x2, ly, lw, labelHeight),
                    (state.Attack - player.Stats.Attack).ToString("+#;-#;0,3"));
            }
            // ly advances even when no diff is drawn so the diffs stay level with their labels.
            ly += ls + lh;
            
            if (state.Defense - player.Stats.Defense != 0)
            {
                GUI.color = Color.white;
                SetStatColor(player.Stats.Defense, state.Defense);
                GameUI.Label(new Rect(x2, ly, lw, labelHeight),
                    (state.Defense - player.Stats.Defense).ToString("+#;-#;0,3"));
            }
            ly += ls + lh;

            if (state.Dodge - player.Stats.Dodge != 0)
            {
                GUI.color = Color.white;
                SetStatColor(player.Stats.Dodge, state.Dodge);
                GameUI.Label(new Rect(x2, ly, lw, labelHeight),
                    (state.Dodge - player.Stats.Dodge).ToString("+#;-#;0,3"));
            }
            ly += ls + lh;

            // HP, MP, attribute and resistance diffs follow. Each takes a line only when it
            // changed.
            int stat = 0;
            if (ShowStatDiff(stat, ly, "HP", state.MaxHP, player.Stats.MaxHP))
            {
                ly += ls + lh;
            }
            if (ShowStatDiff(stat, ly, "MP", state.MaxMP, player.Stats.MaxMP))
            {
                ly += ls + lh;
            }
            // _End serves as the count, so attribute values must run 0.._End-1.
            for (int i = 0; i < (int)Attribute._End; i++)
            {
                Attribute attr = (Attribute)i;
                if (ShowStatDiff(stat, ly, GetAttributeNameShort(attr),
                    clampedAttr.GetAttribute(attr), player.Attributes.GetAttribute(attr)))
                {
                    ly += ls + lh;
                }
            }
            for (int i = 0; i < (int)DamageTypes._End; i++)
            {
                DamageTypes dt = (DamageTypes)i;
                if (ShowStatDiff(stat, ly, GetResistanceName(dt),
                    buffsResists.GetResistance(dt), player.Resistances.GetResistance(dt)))
                {
                    ly += ls + lh;
                }
            }
        }

        GUI.color = Color.white;
        GameUI.EndGroup();
    }

    /// <summary>
    /// Given an attribute returns the best name to describe it
    /// </summary>
    /// <param name="attr">Attribute to get the name of the attribute.</param>
    /// <returns>Leaf values for the attribute.</returns>
    public static string GetAttributeNameShort(Attribute attr)
    {
        string[] values = new string[]
        {
            "STR", "END", "AGI", "SPD", "INT", "WIL"
        };
        // Indexed by the Attribute value, so this array must follow the enum order. A value of six
        // or more throws IndexOutOfRangeException.
        return values[(int)attr];
    }

    public static string GetAttackToolTip()
    {
        return "ATK increses damage dealt";
    }

    public static string GetDefenseToolTip()
    {
        return "DEF reduces damage taken";
    }

    public static string GetDodgeToolTip()
    {
        return "EVD chance to evade attacks";
    }

    public static string GetHpToolTip()
    {
        return "HP is how tough you are";
    }

    public static string GetMpToolTip()
    {
        return "MP to use spells and skills";
    }

    /// <summary>
    /// Rebuilds the stat pipeline and reports each stage's change. Example: base 40, wizard +5,
    /// equipment +10, nothing from skills or buffs, attributes +3 gives "Base:40 Wizard:+5
    /// Equip:+10 Attributes:+3" (colour tags aside). The clamp stage is not listed, so the parts
    /// need not add up to the final value.
    /// </summary>
    public static string GetFullHpToolTip(Character player)
    {
        CreatureState baseStats = player.BaseStats;
        CreatureState baseWithWizard = Game.CurrentWizard.ApplyPower(baseStats);
        CreatureState withEquipment = Creature.ApplyEquipmentToStats(baseWithWizard, player.Equipment);
        CreatureState skills = player.ApplySkillsToStats(withEquipment);
        CreatureState buffs = skills + player.ModStats;
        CreatureState clamped = Creature.ClampStats(buffs);

        CreatureAttributes withEquipmentAttr = Creature.ApplyEquipmentToAttributes(player.BaseAttributes, player.Equipment);
        CreatureAttributes skillsAttr = player.ApplySkillsToAttributes(withEquipmentAttr);
        CreatureAttributes buffsAttr = skillsAttr + player.ModAttributes;
        CreatureAttributes clampedAttr = Creature.ClampAttributes(buffsAttr);

        CreatureState state = Creature.ApplyAttributesToStats(clamped, clampedAttr);

        string ret = GetHpToolTip() + "\n Base:" + baseStats.MaxHP.ToString() + " ";

        ret += StatDiffText("Wizard:", baseWithWizard.MaxHP, baseStats.MaxHP);
        ret += StatDiffText("Equip:", withEquipment.MaxHP, baseWithWizard.MaxHP);
        ret += StatDiffText("Skills:", skills.MaxHP, withEquipment.MaxHP);
        ret += StatDiffText("Buffs:", buffs.MaxHP, skills.MaxHP);
        ret += StatDiffText("Attributes:", state.MaxHP, clamped.MaxHP);

        return ret;
    }

    /// <summary>
    /// Same staging as GetFullHpToolTip, for MaxMP.
    /// </summary>
    public static string GetFullMpToolTip(Character player)
    {
        CreatureState baseStats = player.BaseStats;
        CreatureState baseWithWizard = Game.CurrentWizard.ApplyPower(baseStats);
        CreatureState withEquipment = Creature.ApplyEquipmentToStats(baseWithWizard, player.Equipment);
        CreatureState skills = player.ApplySkillsToStats(withEquipment);
        CreatureState buffs = skills + player.ModStats;
        CreatureState clamped = Creature.ClampStats(buffs);

        CreatureAttributes withEquipmentAttr = Creature.ApplyEquipmentToAttributes(player.BaseAttributes, player.Equipment);
        CreatureAttributes skillsAttr = player.ApplySkillsToAttributes(withEquipmentAttr);
        CreatureAttributes buffsAttr = skillsAttr + player.ModAttributes;
        CreatureAttributes clampedAttr = Creature.ClampAttributes(buffsAttr);

        CreatureState state = Creature.ApplyAttributesToStats(clamped, clampedAttr);

        string ret = GetMpToolTip() + "\n Base:" + baseStats.MaxMP.ToString() + " ";
        
        ret += StatDiffText("Wizard:", baseWithWizard.MaxMP, baseStats.MaxMP);
        ret += StatDiffText("Equip:", withEquipment.MaxMP, baseWithWizard.MaxMP);
        ret += StatDiffText("Skills:", skills.MaxMP, withEquipment.MaxMP);
        ret += StatDiffText("Buffs:", buffs.MaxMP, skills.MaxMP);
        ret += StatDiffText("Attributes:", state.MaxMP, clamped.MaxMP);

        return ret;
    }

    /// <summary>
    /// Same staging as GetFullHpToolTip, for Attack.
    /// </summary>
    public static string GetFullAttackToolTip(Character player)
    {
        CreatureState baseStats = player.BaseStats;
        CreatureState baseWithWizard = Game.CurrentWizard.ApplyPower(baseStats);
        CreatureState withEquipment = Creature.ApplyEquipmentToStats(baseWithWizard, player.Equipment);
        CreatureState skills = player.ApplySkillsToStats(withEquipment);
        CreatureState buffs = skills + player.ModStats;
        CreatureState clamped = Creature.ClampStats(buffs);

        CreatureAttributes withEquipmentAttr = Creature.ApplyEquipmentToAttributes(player.BaseAttributes, player.Equipment);
        CreatureAttributes skillsAttr = player.ApplySkillsToAttributes(withEquipmentAttr);
        CreatureAttributes buffsAttr = skillsAttr + player.ModAttributes;
        CreatureAttributes clampedAttr = Creature.ClampAttributes(buffsAttr);

        CreatureState state = Creature.ApplyAttributesToStats(clamped, clampedAttr);

        string ret = GetAttackToolTip() + "\n Base:" + baseStats.Attack.ToString() + " ";
        
        ret += StatDiffText("Wizard:", baseWithWizard.Attack, baseStats.Attack);
        ret += StatDiffText("Equip:", withEquipment.Attack, baseWithWizard.Attack);
        ret += StatDiffText("Skills:", skills.Attack, withEquipment.Attack);
        ret += StatDiffText("Buffs:", buffs.Attack, skills.Attack);
        ret += StatDiffText("Attributes:", state.Attack, clamped.Attack);

        return ret;
    }

    /// <summary>
    /// Same staging as GetFullHpToolTip, for Defense.
    /// </summary>
    public static string GetFullDefenseToolTip(Character player)
    {
        CreatureState baseStats = player.BaseStats;
        CreatureState baseWithWizard = Game.CurrentWizard.ApplyPower(baseStats);
        CreatureState withEquipment = Creature.ApplyEquipmentToStats(baseWithWizard, player.Equipment);
        CreatureState skills = player.ApplySkillsToStats(withEquipment);
        CreatureState buffs = skills + player.ModStats;
        CreatureState clamped = Creature.ClampStats(buffs);

        CreatureAttributes withEquipmentAttr = Creature.ApplyEquipmentToAttributes(player.BaseAttributes, player.Equipment);
        CreatureAttributes skillsAttr = player.ApplySkillsToAttributes(withEquipmentAttr);
        CreatureAttributes buffsAttr = skillsAttr + player.ModAttributes;
        CreatureAttributes clampedAttr = Creature.ClampAttributes(buffsAttr);

        CreatureState state = Creature.ApplyAttributesToStats(clamped, clampedAttr);

        string ret = GetDefenseToolTip() + "\n Base:" + baseStats.Defense.ToString() + " ";
        ret += StatDiffText("Wizard:", baseWithWizard.Defense, baseStats.Defense);
        ret += StatDiffText("Equip:", withEquipment.Defense, baseWithWizard.Defense);
        ret += StatDiffText("Skills:", skills.Defense, withEquipment.Defense);
        ret += StatDiffText("Buffs:", buffs.Defense, skills.Defense);
        ret += StatDiffText("Attributes:", state.Defense, clamped.Defense);

        return ret;
    }

    /// <summary>
    /// Same staging as GetFullHpToolTip, for Dodge.
    /// </summary>
    public static string GetFullDodgeToolTip(Character player)
    {
        CreatureState baseStats = player.BaseStats;
        CreatureState baseWithWizard = Game.CurrentWizard.ApplyPower(baseStats);
        CreatureState withEquipment = Creature.ApplyEquipmentToStats(baseWithWizard, player.Equipment);
        CreatureState skills = player.ApplySkillsToStats(withEquipment);
        CreatureState buffs = skills + player.ModStats;
        CreatureState clamped = Creature.ClampStats(buffs);

        CreatureAttributes withEquipmentAttr = Creature.ApplyEquipmentToAttributes(player.BaseAttributes, player.Equipment);
        CreatureAttributes skillsAttr = player.ApplySkillsToAttributes(withEquipmentAttr);
        CreatureAttributes buffsAttr = skillsAttr + player.ModAttributes;
        CreatureAttributes clampedAttr = Creature.ClampAttributes(buffsAttr);

        CreatureState state = Creature.ApplyAttributesToStats(clamped, clampedAttr);

        string ret = GetDodgeToolTip() + "\n Base:" + baseStats.Dodge.ToString() + " ";
        ret += StatDiffText("Wizard:", baseWithWizard.Dodge, baseStats.Dodge);
        ret += StatDiffText("Equip:", withEquipment.Dodge, baseWithWizard.Dodge);
        ret += StatDiffText("Skills:", skills.Dodge, withEquipment.Dodge);
        ret += StatDiffText("Buffs:", buffs.Dodge, skills.Dodge);
        ret += StatDiffText("Attributes:", state.Dodge, clamped.Dodge);

        return ret;
    }
    /// <summary>
    /// Attributes have no wizard or clamp stage. The breakdown appears only when the final value
    /// differs from base.
    /// </summary>
    public static string GetFullAttributeToolTip(Character player, Attribute attr)
    {
        CreatureAttributes withEquipment = Creature.ApplyEquipmentToAttributes(player.BaseAttributes, player.Equipment);
        CreatureAttributes skills = player.ApplySkillsToAttributes(withEquipment);
        CreatureAttributes buffs = skills + player.ModAttributes;

        string ret = GetAttributeToolTip(attr);
        if(player.BaseAttributes.GetAttribute(attr) != buffs.GetAttribute(attr))
        {
            ret += "\n Base:" + player.BaseAttributes.GetAttribute(attr) + " ";
            ret += StatDiffText("Equip:", withEquipment.GetAttribute(attr), player.BaseAttributes.GetAttribute(attr));
            ret += StatDiffText("Skills:", skills.GetAttribute(attr), withEquipment.GetAttribute(attr));
            ret += StatDiffText("Buffs:", buffs.GetAttribute(attr), skills.GetAttribute(attr));
        }
        return ret;
    }

    /// <summary>
    /// Like the attribute tooltip, the breakdown appears only when the buffed value differs from
    /// base.
    /// </summary>
    public static string GetFullResistToolTip(Character player, DamageTypes dt)
    {
        CreatureResistances withEquipment = Creature.ApplyEquipmentToResistances(player.BaseResistances, player.Equipment);
        CreatureResistances skills = player.ApplySkillsToResistances(withEquipment);
        CreatureResistances buffs = skills + player.ModResistances;

        string ret = GetResistToolTip(dt);
        if (player.BaseResistances.GetResistance(dt) != buffs.GetResistance(dt))
        {
            ret += "\n Base:" + player.BaseResistances.GetResistance(dt) + " ";
            ret += StatDiffText("Equip:", 
                withEquipment.GetResistance(dt), player.BaseResistances.GetResistance(dt));
            ret += StatDiffText("Skills:", skills.GetResistance(dt), withEquipment.GetResistance(dt));
            ret += StatDiffText("Buffs:", buffs.GetResistance(dt), skills.GetResistance(dt));
        }
        return ret;
    }

    /// <summary>
    /// Lists only the buff's non-zero modifiers, each as a signed change from 0.
    /// </summary>
    public static string GetBuffToolTip(Character player, Buff buff)
    {
        string ret = string.Empty;
        if (buff.ModStats.Attack != 0)
        {
            ret += StatDiffText("ATK ", buff.ModStats.Attack, 0);
        }
        if (buff.ModStats.Defense != 0)
        {
            ret += StatDiffText("DEF ", buff.ModStats.Defense, 0);
        }
        if (buff.ModStats.Dodge != 0)
        {
            ret += StatDiffText("EVD ", buff.ModStats.Dodge, 0);
        }
        for(int i = 0; i < (int)Attribute._End; i++)
        {
            Attribute attr = (Attribute)i;
            if(buff.ModAttributes.GetAttribute(attr) != 0)
            {
                ret += StatDiffText(GetAttributeNameShort(attr) + " ", 
                    buff.ModAttributes.GetAttribute(attr), 0);
            }
        }
        for (int i = 0; i < (int)DamageTypes._End; i++)
        {
            DamageTypes dt = (DamageTypes)i;
            if (buff.ModResistances.GetResistance(dt) != 0)
            {
                ret += StatDiffText(GetResistanceName(dt) + " ",
                    buff.ModResistances.GetResistance(dt), 0);
            }
        }
        return ret;
    }

    /// <summary>
    /// Get the tool tip for the attribute
    /// </summary>
    /// <param name="attr"></param>
    /// <returns></returns>
    public static string GetAttributeToolTip(Attribute attr) 
    {
        switch (attr)
        {
            case Attribute.Strength:
                return "STR increases ATK";
            case Attribute.Endurance:
                return "END increases HP and DEF";
            case Attribute.Agility:
                return "AGI affects DEF, ATK, EVD and Disarm";
            case Attribute.Speed:
                return "SPD how fast you act and EVD";
            case Attribute.Intelligence:
                return "INT increases spell power";
            case Attribute.Will:
                return "WIL increases MP";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Get the tool tip for the resist
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    public static string GetResistToolTip(DamageTypes dt)
    {
        switch (dt)
        {
            case DamageTypes.Neutral:
                return "Resistance to normal attacks";
            case DamageTypes.Air:
                return "Resistance to Air damage";
            case DamageTypes.Earth:
                return "Resistance to Earth damage";
            case DamageTypes.Fire:
                return "Resistance to Fire damage";
            case DamageTypes.Water:
                return "Resistance to Water damage";
            case DamageTypes.Light:
                return "Resistance to Light damage";
            case DamageTypes.Dark:
                return "Resistance to Dark damage";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Gets the resistance name.
    /// </summary>
    /// <param name="dt">The dt.</param>
    /// <returns></returns>
    public static string GetResistanceName(DamageTypes dt)
    {
        // Three upper-case letters from the enum name, e.g. Fire gives "FIR". Every DamageTypes
        // name must have at least three characters.
        return dt.ToString().Substring(0, 3).ToUpper();
    }

    /// <summary>
    /// Draws the player info.
    /// </summary>
    /// <param name="player">The player.</param>
    /// <param name="offset">Bounds to draw the info in.</param>
    public static void DrawPlayerInfo(Character player, Rect offset)
    {
        float labelHeight = 24;
        float x1 = 4 + offset.xMin;
        float lw = 120;
        float ls = 9, lh = 1;
        float ly = offset.yMin;



        GameUI.Label(new Rect(x1, ly, lw, labelHeight), string.Format("{0}", player.Name));
        ly += ls + lh;

        GameUI.Label(new Rect(x1, ly, lw, labelHeight), string.Format("Lv {0} {1}", player.Level, player.Class.Name));
        ly += ls + lh;

        // The XP line appears only for classes with a positive XpModifier.
        if (player.Class.XpModifier > 0)
        {
            GameUI.Label(new Rect(x1, ly, lw, labelHeight), string.Format("XP  {0,4}/{1,4}", player.XP, player.NextLevelXP));
        }
        // A line and a half before the stats: 9 * 1.5 = 13.5, truncated to 13.
        ly += (int)(ls * 1.5f);

        DrawPlayerStats(player, new Rect(offset.x, 
            ly, offset.width, offset.height - ly));
    }

    /// <summary>
    /// Draws the player stats only.
    /// </summary>
    /// <param name="player">The player.</param>
    /// <param name="offset">Bounds to draw the stats in.</param>
    public static void DrawPlayerStats(Character player, Rect offset)
    {
        float x1 = 4 + offset.xMin;
        float ls = 9, lh = 1;

        Rect labelRect, valueRect;
        float ly = offset.y;

        GUI.color = Color.white;
        labelRect = GameUI.Label(x1, ly, string.Format("HP  "));
        // The colour shows the sign of the MaxHP modifier, not the current HP.
        SetStatColor(0, player.ModStats.MaxHP);
        valueRect = GameUI.Label(offset.xMax, ly, string.Format("{0,3}/{1,3}", player.Stats.HP, player.Stats.MaxHP), TextAlignment.Right);
        ToolTipUI.SetToolTip(RectEx.Union(labelRect, valueRect), GetFullHpToolTip(player));
        ly += ls+lh;

        GUI.color = Color.white;
        labelRect = GameUI.Label(x1, ly, string.Format("MP  "));
        SetStatColor(0, player.ModStats.MaxMP);
        valueRect = GameUI.Label(offset.xMax, ly, string.Format("{0,3}/{1,3}", player.Stats.MP, player.Stats.MaxMP), TextAlignment.Right);
        ToolTipUI.SetToolTip(RectEx.Union(labelRect, valueRect), GetFullMpToolTip(player));
        ly += (int)(ls * 1.5);

        GUI.color = Color.white;
        labelRect = GameUI.Label(x1, ly, string.Format("ATK "));
        SetStatColor(0, player.ModStats.Attack);
        valueRect = GameUI.Label(offset.xMax, ly, string.Format("{0,4}", player.Stats.Attack), TextAlignment.Right);
        ToolTipUI.SetToolTip(RectEx.ShrinkHeight(RectEx.Union(labelRect, valueRect), -2f),
            GetFullAttackToolTip(player));
        ly += ls + lh;

        GUI.color = Color.white;
        labelRect = GameUI.Label(x1, ly, string.Format("DEF "));
        SetStatColor(0, player.ModStats.Defense);
        valueRect = GameUI.Label(offset.xMax, ly, string.Format("{0,4}", player.Stats.Defense), TextAlignment.Right);
        ToolTipUI.SetToolTip(RectEx.ShrinkHeight(RectEx.Union(labelRect, valueRect), -2f),
            GetFullDefenseToolTip(player));
        ly += ls + lh;

        GUI.color = Color.white;
        labelRect = GameUI.Label(x1, ly, string.Format("EVD "));
        SetStatColor(0, player.ModStats.Dodge);
        valueRect = GameUI.Label(offset.xMax, ly, string.Format("{0,4}", player.Stats.Dodge), TextAlignment.Right);
        ToolTipUI.SetToolTip(RectEx.ShrinkHeight(RectEx.Union(labelRect, valueRect), -2f),
            GetFullDodgeToolTip(player));
        ly += (int)(ls * 1.5);
    }


    /// <summary>
    /// Draws the player attributes.
    /// </summary>
    /// <param name="attributeRect">The attribute rect.</param>
    public static void DrawPlayerAttributes(Character player, Rect attributeRect)
    {
        float x1 = attributeRect.x;
        float ls = 9, lh = 1;

        Rect labelRect, valueRect;
        float ly = attributeRect.y;
        // Values are placed 48 px left of the rect's right edge.
        float x3 = attributeRect.xMax - 48;

        for (int i = 0; i < (int)Attribute._End; i++)
        {
            Attribute attr = (Attribute)i;
            int attrValue = player.Attributes.GetAttribute(attr);
            int baseAttr = player.BaseAttributes.GetAttribute(attr);

            GUI.color = Color.white;
            labelRect = GameUI.Label(x1, ly, GetAttributeNameShort(attr));
            // Coloured against the base value: green above, red below.
            SetStatColor(baseAttr, attrValue);
            valueRect = GameUI.Label(x3, ly, string.Format("{0,2}", attrValue.ToString()));
            GUI.color = Color.white;
            ToolTipUI.SetToolTip(RectEx.ShrinkHeight(RectEx.Union(labelRect, valueRect), -2f),
                GetFullAttributeToolTip(player, attr));
            ly += ls + lh;
        }
    }

    /// <summary>
    /// Draws the player resistances.
    /// </summary>
    /// <param name="resistRect">The resist rect.</param>
    public static void DrawPlayerResistances(Character player, Rect resistRect)
    {
        float x1 = resistRect.x;
        float ls = 9, lh = 1;

        Rect labelRect, valueRect;
        float ly = resistRect.y;
        float x3 = resistRect.xMax - 48;
        for (int i = 0; i < (int)DamageTypes._End; i++)
        {
            DamageTypes dt = (DamageTypes)i;
            int resist = player.Resistances.GetResistance(dt);
            int baseResist = player.BaseResistances.GetResistance(dt);
            GUI.color = Color.white;
            labelRect = GameUI.Label(x1, ly, GetResistanceName(dt));
            SetStatColor(baseResist, resist);
            valueRect = GameUI.Label(x3, ly, string.Format("{0,2}", resist.ToString()));
            GUI.color = Color.white;
            ToolTipUI.SetToolTip(RectEx.ShrinkHeight(RectEx.Union(labelRect, valueRect), -2f),
                GetFullResistToolTip(player, dt));
            ly += ls + lh;
        }
    }


    /// <summary>
    /// Draws the player equipment icons.
    /// </summary>
    /// <param name="equipIconRect">The equip icon rect.</param>
    public static void DrawEqupmentIcons(Character player, Rect equipIconRect)
    {
        float x1 = equipIconRect.x;
        float y1 = equipIconRect.y;
        DrawWeaponIcons(x1, y1, player.Class.AllowedWeapons);
        // Armour rows start one 15 px row below the weapon row.
        y1 += 15;
        DrawArmorIcons(x1, y1, player.Class.AllowedArmor);
    }

    /// <summary>
    /// Draws the player stats and his profile bio.
    /// </summary>
    /// <param name="player">The player.</param>
    /// <param name="backgroundRect">Bounds of the background box.</param>
    /// <param name="statsRect">Bounds of the stats.</param>
    /// <param name="attributeRect">Bounds of the attributes.</param>
    /// <param name="resistRect">Bounds of the resistances.</param>
    /// <param name="equipIconRect">Bounds of the equipment icons.</param>
    public static void DrawStats(Character player, Rect backgroundRect, Rect statsRect, 
        Rect attributeRect, Rect resistRect, Rect equipIconRect)
    {
        GUI.Box(backgroundRect, string.Empty);

        // Inside the group, coordinates are relative to backgroundRect.
        GameUI.BeginGroup(backgroundRect);

        RectOffset border = GUI.skin.box.border;
        backgroundRect = border.Remove(backgroundRect);
        // Child rects are shifted by the box border so their content clears the frame.
        attributeRect.y += border.top;
        equipIconRect.x += border.left;
        equipIconRect.y -= border.bottom;

        DrawPlayerInfo(player, new Rect(GUI.skin.box.border.left, GUI.skin.box.border.top, statsRect.width, statsRect.height));
        DrawPlayerAttributes(player, attributeRect);
        DrawPlayerResistances(player, resistRect);
        DrawEqupmentIcons(player, equipIconRect);

        GameUI.EndGroup();
    }

    /// <summary>
    /// Draws the weapon icons.
    /// </summary>
    /// <param name="x">The x position</param>
    /// <param name="y">The y position</param>
    /// <param name="weapons">The weapons the player is allowed.</param>
    public static void DrawWeaponIcons(float x, float y, List<WeaponClass> weapons)
    {
        foreach (var w in weapons)
        {
            // The key is "icon_" plus the lower-case weapon class name. Icons step 15 px with a 14
            // px tooltip area.
            string iconKey = "icon_" + w.name.ToLower();
            int i = GameUI.Icons.FindIndex(iconKey);
            GameUI.DrawTexture(GameUI.Icons, i, x, y);
            ToolTipUI.SetToolTip(new Rect(x, y, 14, 14), w.name);
            x += 15;
        }
    }

    /// <summary>
    /// Draws the armor icons in a given position
    /// </summary>
    /// <param name="lineX">x offset</param>
    /// <param name="y">y offset</param>
    /// <param name="armor">armor class to build the keys with.</param>
    public static void DrawArmorIcons(float lineX, float y, List<ArmorClass> armor)
    {
        foreach (var ac in armor)
        {
            float x = lineX;
            // One row per armour class. Each non-weapon slot adds an icon keyed
            // "icon_<slot>_<armour class>", all lower-case.
            foreach(var slot in GetInventorySlots() )
            {
                if (slot.Type != EquipmentType.Weapon)
                {
                    // Weapon previously drawn
                    string iconKey = "icon_" + slot.Slot.ToString().ToLower() + "_" +
                        ac.name.ToLower();
                    int i = GameUI.Icons.FindIndex(iconKey);
                    GameUI.DrawTexture(GameUI.Icons, i, x, y);
                    ToolTipUI.SetToolTip(new Rect(x, y, 14, 14), ac.name + " " + slot.Slot.ToString());

                    x += 15;
                }
            }
            y += 15;
        }
    }

    /// <summary>
    /// Draws the GUI for the selected character.
    /// </summary>
    void OnGUI()
    {
        GUI.depth = GUIDepth;
        if (SelectedCharacter != null)
        {
            GameUI.Setup();
            float x = GameUI.BattleProfileWidth + 4;
            float tabWidth = 48;

            // The first four InventoryTab values become tabs, and the bool argument is false only
            // for the current tab. Returning after a switch skips drawing the old tab for this
            // event.
            for (int i = 0; i < 4; i++)
            {
                InventoryTab current = (InventoryTab)i;
                if (GameUI.TextButton(new Rect(x, 1, 48, 14), current.ToString(),
                    current != m_currentTab))
                {
                    m_currentTab = current;
                    return;
                }

                x += GameUI.ButtonSpacing + tabWidth;
            }

            if (m_currentTab == InventoryTab.Inventory)
            {
                DrawStats(SelectedCharacter, BackgroundRect, 
                    PlayerStatsRect, PlayerAttributeRect, PlayerResistRect, 
                    PlayerEquipIconRect);
            }
            else if (m_currentTab == InventoryTab.Skills)
            {
                // m_playerSkillList and m_playerInfo exist only while SelectedCharacter is set,
                // and the outer check guarantees that.
                m_playerSkillList.Show(PlayerSkillsRect, SkillDescriptionRect);
            }
            else if (m_currentTab == InventoryTab.Equip)
            {
                ShowPlayerStats(SelectedCharacter);
            }
            else if (m_currentTab == InventoryTab.Info)
            {
                m_playerInfo.Show(PlayerInfoRect);
            }
        }
    }
}
