/*
 * Shows a character's info entries as rows in a list drawn by GameUIEx.DrawList. The row keys are
 * captured once at construction, but each value is read from the player every time it is drawn.
 * The chosen row index is stored and passed on to OnSelected, and OnUsed is handed to DrawList
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerInfoList
{
    private int m_selectedItem = -1;
    public List<string> Info;
    private int m_firstItem;
    private HeaderColumn[] m_columns;
    private Character m_player;

    public Action<string> OnUsed;
    public Action<int> OnSelected;

    public PlayerInfoList(Character player, HeaderColumn[] columns)
    {
        m_player = player;
        // Keys added to the player's info after construction will not appear until a new list is
        // built.
        Info = player.Info.State.Keys.ToList();
        m_columns = columns;
    }

    public void ClearSelection()
    {
        m_selectedItem = -1;
    }

    public void Show(Rect rect)
    {
        GameUIEx.DrawList(GameUIEx.ListOptions.Default, rect, m_columns
                          , (column, key) =>
                          {
                              // The "Value" column shows the key's current value; any other column
                              // shows the key converted with CamelToSpace.
                              if (column.Name == "Value")
                                  return m_player.Info.GetValue(key).ToString();
                              return key.CamelToSpace();
                          }
                          , null, Info, ref m_firstItem, m_selectedItem, null, item =>
                          {
                              m_selectedItem = item;
                              if (OnSelected != null)
                                  OnSelected(m_selectedItem);
                          }, item => true, OnUsed);
    }
}
