/*
 * Builds one ModifiedAttribute row for each Attribute value below _End, taking Base from the
 * character's base attributes, and draws the rows through GameUIEx.DrawList. The "Value" column
 * shows the character's current attribute, the "+" and "-" columns are blank cells, and any other
 * column shows the short name. Clicking a row finds the column under the mouse and calls
 * OnIncrementAttribute or OnDecrementAttribute with that row. Any change to the character is left
 * to those callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists a character's attributes; a click in the "+" or "-" column raises or lowers one
/// </summary>
public class PlayerAttributeList
{
    public List<ModifiedAttribute> Attributes = new List<ModifiedAttribute>();
    public Character m_player;
    private int m_firstItem;
    private HeaderColumn[] m_columns;

    public Action<ModifiedAttribute> OnIncrementAttribute;
    public Action<ModifiedAttribute> OnDecrementAttribute;
    public Func<HeaderColumn, ModifiedAttribute, TextureAtlasEntry> IconFormatter;

    public PlayerAttributeList(Character player, HeaderColumn[] columns)
    {
        m_player = player;
        m_columns = columns;
        // Each attribute from 0 up to _End gets one row, in enum order. Base is read once here and
        // not refreshed later.
        for (int i = 0; i < (int)Attribute._End; i++)
        {
            Attribute attr = (Attribute)i;
            Attributes.Add(new ModifiedAttribute { Attribute = attr, Base = player.BaseAttributes.GetAttribute(attr) });
        }
    }

    public void Show(Rect rect)
    {
        GameUIEx.DrawList(GameUIEx.ListOptions.Default, rect, m_columns
                          , (column, attr) =>
                          {
                              switch (column.Name)
                              {
                                  case "+":
                                  case "-":
                                      return string.Empty;
                                  case "Value":
                                      return m_player.Attributes.GetAttribute(attr.Attribute).ToString();
                                  default:
                                      return PlayerInventoryHud.GetAttributeNameShort(attr.Attribute);
                              }
                          }
                          , IconFormatter, Attributes, ref m_firstItem, -1, null, item =>
                          {
                              // The row click reports only the row, so the column comes from the
                              // mouse position. For example, a click under the "+" header raises
                              // that row's attribute.
                              int index = GameUIEx.GetHeaderIndex(rect, m_columns, GameUI.MousePosition);
                              // An index outside the column array gives no name and so no action.
                              string name = index >= 0 && index < m_columns.Length ? m_columns[index].Name : null;
                              Action<ModifiedAttribute> action = name == "+" ? OnIncrementAttribute : name == "-" ? OnDecrementAttribute : null;
                              if (action != null)
                                  action(Attributes[item]);
                          }, item => true, null);
    }
}
