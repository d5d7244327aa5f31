/*
 * Builds the scrolling list, the button strip and treasure text on top of GameUI. DrawList lays
 * out columns with ColumnRects and measures rows, optionally through a cache. It then draws rows
 * from firstItem until the rect is full, and turns the mouse, the wheel, the Ok key and the scroll
 * buttons into selection, use and a new firstItem returned by ref. Its static DrawList fields are
 * one-shot settings that a caller sets before the call and that the call clears at its end.
 * ButtonStrip centres buttons and reports the first clicked; the text helpers build
 * newline-separated strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Larger widgets of the toolkit: the list, the button strip and common texts.
public static class GameUIEx
{
    [Flags]
    public enum ListOptions
    {
        Default = 0,
        NoBackground = 1,
        AutoHideScrollBar = 2   // no scroll buttons when every row fits
    }

    private const float HeaderHeight = 16f;
    private const float RowHeight = 14f;
    private const float ScrollWidth = 16f;      // the scroll icons are 16x10
    private const float ScrollHeight = 10f;
    /// <summary>
    /// The default highlight, a half-transparent blue, drawn under the selected row.
    /// </summary>
    private static readonly Color SelectedColor = new Color(0.3f, 0.5f, 1f, 0.5f);

    // Settings for the next DrawList call only; it resets them.
    public static Func<int, string> DrawListToolTip;
    public static Color DrawListSelectedColor = SelectedColor;
    public static bool DrawListCacheOffsets;            // use and keep the row heights of all items
    /// <summary>
    /// Row heights from an earlier call. When they are missing or their length differs from the
    /// item count, every item is measured again and the new arrays go to DrawListStoreCache so that
    /// the caller can pass them next time.
    /// </summary>
    public static float[] DrawListCachedHeights;
    public static float[] DrawListCachedOffsets;
    public static Action<float[], float[]> DrawListStoreCache;

    // A list with a header row. A click selects a row (onSelect gets its index); a double click or
    // Ok on the selected row uses it (onUse) when canUse allows; rows it refuses are greyed. A press
    // selects, and the list takes the release (which ends a double click).
    public static void DrawList<T>(ListOptions options, Rect rect, HeaderColumn[] columns,
        Func<HeaderColumn, T, string> format, Func<HeaderColumn, T, TextureAtlasEntry> icon,
        IList<T> items, ref int firstItem, int selectedItem, Action<HeaderColumn> onColumn,
        Action<int> onSelect, Func<T, bool> canUse, Action<T> onUse)
    {
        if ((options & ListOptions.NoBackground) == 0)
        {
            GUI.Box(rect, string.Empty);
        }
        // The id is taken as hotControl on a press, so the release that follows comes back to this
        // list.
        int id = GUIUtility.GetControlID(FocusType.Passive);
        // The cells span the whole rect in height; header and rows take their own y ranges from
        // them.
        Rect[] cells = ColumnRects(rect, columns);
        for (int c = 0; c < columns.Length; c++)
        {
            Rect h = new Rect(cells[c].x, rect.y + 1, cells[c].width, HeaderHeight);
            // Headers are buttons only when onColumn is given; otherwise they are plain labels.
            if (onColumn != null)
            {
                if (GUI.Button(h, columns[c].Name))
                {
                    onColumn(columns[c]);
                }
            }
            else
            {
                GUI.Label(h, columns[c].Name);
            }
        }

        int count = items.Count;
        float[] heights = DrawListCachedHeights;
        // The cache is rebuilt only when the flag is set and no heights of the right length were
        // given.
        if (DrawListCacheOffsets && (heights == null || heights.Length != count))
        {
            heights = new float[count];
            float[] offsets = new float[count];
            for (int i = 0; i < count; i++)
            {
                heights[i] = MeasureRow(columns, format, items[i]);
                // Offsets are running sums: heights 14, 28, 14 give offsets 0, 14, 42.
                offsets[i] = i == 0 ? 0f : offsets[i - 1] + heights[i - 1];
            }
            // Without a store callback the new arrays last for this call only.
            if (DrawListStoreCache != null)
            {
                DrawListStoreCache(heights, offsets);
            }
        }

        // The rows fill the space between the header and the bottom, with 2-unit margins.
        float top = rect.y + HeaderHeight + 2f;
        float bottom = rect.yMax - 2f;
        Rect rows = new Rect(cells[0].x, top, cells[cells.Length - 1].xMax - cells[0].x, bottom - top);
        float wheel = GameUI.GetMouseWheel(rows);
        // Each wheel event moves one item, toward the top when positive. firstItem is clamped to 0
        // through count-1, and to 0 for an empty list; firstItem 4 of 5 stays 4 when the wheel
        // turns down.
        firstItem = Mathf.Clamp(firstItem + (wheel > 0f ? -1 : wheel < 0f ? 1 : 0), 0, Mathf.Max(0, count - 1));

        Vector2 mouse = GameUI.MousePosition;
        Event e = Event.current;
        float y = top;
        // One past the last drawn row; the down button uses it to know whether rows remain.
        int last = firstItem;
        for (int i = firstItem; i < count; i++)
        {
            T item = items[i];
            // Without the cache flag, every visible row is measured on every pass.
            float height = DrawListCacheOffsets ? heights[i] : MeasureRow(columns, format, item);
            // The first visible row is drawn even if it is taller than the area. With 50 units of
            // space and 14-high rows, three rows fit (ending at 42) and the fourth, ending at 56,
            // stops the loop.
            if (y + height > bottom && i > firstItem)
            {
                break;
            }
            last = i + 1;
            Rect row = new Rect(rows.x, y, rows.width, height);
            Color color = GUI.color;
            // The highlight is drawn before the text so that the text stays readable on top.
            if (i == selectedItem)
            {
                GUI.color = DrawListSelectedColor;
                GUI.DrawTexture(row, GameUI.White);
                GUI.color = color;
            }
            // With no canUse, every row is usable.
            bool usable = canUse == null || canUse(item);
            if (!usable)
            {
                GUI.color = new Color(color.r * 0.5f, color.g * 0.5f, color.b * 0.5f, color.a);
            }
            for (int c = 0; c < columns.Length; c++)
            {
                Rect cell = new Rect(cells[c].x, y, cells[c].width, height);
                // An icon sits at the cell's left, and the cell's text moves right by its width
                // plus 2.
                TextureAtlasEntry entry = icon != null ? icon(columns[c], item) : null;
                if (entry != null)
                {
                    GameUI.DrawTexture(GameUI.Icons, entry, cell.x, cell.y, TextAlignment.Left);
                    cell.xMin += entry.Rect.width + 2f;
                }
                GUI.Label(cell, format(columns[c], item));
            }
            GUI.color = color;

            // MousePosition subtracts the group offset, so it matches the row rects drawn in the
            // current group.
            if (row.Contains(mouse))
            {
                string tip = DrawListToolTip != null ? DrawListToolTip(i) : null;
                if (!string.IsNullOrEmpty(tip) && ToolTipUI.Instance != null)
                {
                    ToolTipUI.SetToolTip(row, tip);
                }
                // A left press selects the row and uses the event, so nothing under the list
                // reacts to it.
                if (e != null && e.type == EventType.MouseDown && e.button == 0)
                {
                    GUIUtility.hotControl = id;
                    e.Use();
                    if (onSelect != null)
                    {
                        onSelect(i);
                    }
                }
                else if (e != null && e.type == EventType.MouseUp && GUIUtility.hotControl == id)
                {
                    GUIUtility.hotControl = 0;
                    e.Use();
                    // clickCount above 1 on the release means a double click; unusable rows are
                    // never used.
                    if (e.clickCount > 1 && usable && onUse != null)
                    {
                        onUse(item);
                    }
                }
            }
            y += height;
        }
        // A release outside every row still clears the list's hotControl.
        if (e != null && e.type == EventType.MouseUp && GUIUtility.hotControl == id)
        {
            GUIUtility.hotControl = 0;
            e.Use();
        }

        // Ok uses the selected row only when the index is in range and the row is usable;
        // KeyPressed uses the key event.
        if (selectedItem >= 0 && selectedItem < count && onUse != null
            && (canUse == null || canUse(items[selectedItem])) && GameUI.KeyPressed(KeyCommand.Ok))
        {
            onUse(items[selectedItem]);
        }

        // Up is enabled while rows lie above, and down while rows lie below.
        bool up = firstItem > 0;
        bool down = last < count;
        // AutoHideScrollBar hides both buttons only when every row fits.
        if (up || down || (options & ListOptions.AutoHideScrollBar) == 0)
        {
            // The buttons sit in the 16-wide strip that ColumnRects leaves at the right edge.
            float x = rect.xMax - 2f - ScrollWidth;
            if (GameUI.Button(x, top, GameUI.ScrollUpButton, up))
            {
                firstItem--;
            }
            // The down button ends at the bottom of the row area, since the scroll icons are 10
            // high.
            if (GameUI.Button(x, bottom - ScrollHeight, GameUI.ScrollDownButton, down))
            {
                firstItem++;
            }
        }

        // Reset so that the next DrawList call starts from the defaults.
        DrawListToolTip = null;
        DrawListSelectedColor = SelectedColor;
        DrawListCacheOffsets = false;
        DrawListCachedHeights = null;
        DrawListCachedOffsets = null;
        DrawListStoreCache = null;
    }

    // The column under the mouse, -1 when none.
    public static int GetHeaderIndex(Rect rect, HeaderColumn[] columns, Vector2 mouse)
    {
        Rect[] cells = ColumnRects(rect, columns);
        for (int c = 0; c < cells.Length; c++)
        {
            // The cells span the rect's full height, so a mouse anywhere in the list, not only on
            // the header, selects a column.
            if (mouse.x >= cells[c].x && mouse.x < cells[c].xMax && mouse.y >= rect.y && mouse.y < rect.yMax)
            {
                return c;
            }
        }
        return -1;
    }

    // Columns side by side left of the scroll buttons; width 0 shares what the others leave.
    private static Rect[] ColumnRects(Rect rect, HeaderColumn[] columns)
    {
        // 2 units of margin on each side plus the scroll strip. In a 200-wide rect, 180 is left
        // for the columns.
        float width = rect.width - 4f - ScrollWidth;
        float fixedWidth = 0f;
        int shares = 0;
        foreach (HeaderColumn c in columns)
        {
            fixedWidth += c.Width;
            shares += c.Width > 0f ? 0 : 1;
        }
        // With 180 available and widths 60, 0 and 0, the two width-0 columns get 60 each. Fixed
        // widths above the available space leave width-0 columns at 0.
        float share = shares > 0 ? Mathf.Max(0f, width - fixedWidth) / shares : 0f;
        Rect[] cells = new Rect[columns.Length];
        float x = rect.x + 2f;
        for (int c = 0; c < columns.Length; c++)
        {
            float w = columns[c].Width > 0f ? columns[c].Width : share;
            cells[c] = new Rect(x, rect.y, w, rect.height);
            x += w;
        }
        return cells;
    }

    private static float MeasureRow<T>(HeaderColumn[] columns, Func<HeaderColumn, T, string> format, T item)
    {
        // Rows are at least 14 high; multi-line text makes them taller.
        float height = RowHeight;
        foreach (HeaderColumn c in columns)
        {
            height = Mathf.Max(height, GameUI.MeasureText(format(c, item)).y);
        }
        return height;
    }

    // A centred row of buttons; onClick gets the one clicked.
    public static bool ButtonStrip(Rect area, ButtonInfo[] buttons, Action<ButtonInfo> onClick)
    {
        // Two buttons in a 240-wide area use 2*32 + 2 = 66, so the strip starts 87 in from the
        // area's left.
        float x = area.x + (area.width - buttons.Length * GameUI.ButtonWidth - (buttons.Length - 1) * GameUI.ButtonSpacing) * 0.5f;
        // In a 32-high area, the 24-high buttons start 4 down.
        float y = area.y + (area.height - GameUI.ButtonHeight) * 0.5f;
        foreach (ButtonInfo b in buttons)
        {
            if (GameUI.Button(x, y, b))
            {
                // The strip stops at the first click, so the buttons after it are not drawn in
                // that pass.
                onClick(b);
                return true;
            }
            x += GameUI.ButtonWidth + GameUI.ButtonSpacing;
        }
        return false;
    }

    // "Gold: n" / "Crystal: n" / item names, one a line.
    public static string GetTreasureDescription(TownResources resources, List<Item> items = null, int xp = 0)
    {
        string s = string.Empty;
        // Zero values are left out, and every line, the last one included, ends with a newline.
        if (resources.Gold != 0)
        {
            s += "Gold: " + resources.Gold + "\n";
        }
        if (resources.Crystal != 0)
        {
            s += "Crystal: " + resources.Crystal + "\n";
        }
        if (xp != 0)
        {
            s += "XP: " + xp + "\n";
        }
        if (items != null)
        {
            foreach (Item item in items)
            {
                s += FormatItemName(item) + "\n";
            }
        }
        return s;
    }

    // The name, with the stack size; coloured by its magic bonus when color is set.
    public static string FormatItemName(Item item, bool color = true)
    {
        // StackCount 0 gives the plain name; StackCount 2 gives the name plus " x3".
        string name = item.StackCount > 0 ? item.Name + " x" + (item.StackCount + 1) : item.Name;
        // A Quality above 0 gets the light-green colour tag from FormatColor.
        return color && item.Quality > 0 ? GameUI.FormatColor(name, new Color(0.5f, 1f, 0.5f, 1f)) : name;
    }
}
