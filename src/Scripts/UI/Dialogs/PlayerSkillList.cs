/*
 * Lists a character's skills through GameUIEx.DrawList and can show the selected skill's full
 * description in a text area underneath. Selection flows from DrawList into SelectItem, which
 * stores the row index and notifies OnSelected. The stored index also picks which description Show
 * displays. CanSelect decides which rows can be selected, and a null CanSelect lets every row be
 * selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerSkillList
{
    private int m_selectedItem = -1;
    public List<Skill> Skills;
    private int m_firstItem;
    private HeaderColumn[] m_columns;
    private Character m_player;

    public Action<Skill> OnUsed;
    public Action<int> OnSelected;

    public Func<Skill, bool> CanSelect;

    public PlayerSkillList(Character player, HeaderColumn[] columns)
    {
        m_player = player;
        Skills = new List<Skill>(player.Skills);
        // Working on a new list leaves the character's own skill list unchanged. Status skills are
        // hidden except the one named "Bezerk".
        Skills.RemoveAll(s => s.IsStatus && s.name != "Bezerk");
        m_columns = columns;
    }

    public void ClearSelection()
    {
        m_selectedItem = -1;
    }

    public void Show(Rect rect, Rect textRect)
    {
        Show(rect, textRect, true);
    }

    public void Show(Rect rect, Rect textRect, bool showText)
    {
        GameUIEx.DrawList(GameUIEx.ListOptions.Default, rect, m_columns
                          , (column, skill) =>
                          {
                              if (column.Name == "Index")
                                  return (Skills.IndexOf(skill) - m_firstItem + 1).ToString();
                              return skill.Name;
                          }
                          , null, Skills, ref m_firstItem, m_selectedItem, null, SelectItem, item => CanSelect != null ? CanSelect(item) : true, OnUsed);

        if (showText)
            GUI.TextArea(
                textRect, m_selectedItem == -1 ? string.Empty : Skills[m_selectedItem].GetFullDescription(m_player)
            );
    }

    private void SelectItem(int item)
    {
        m_selectedItem = item;
        if (OnSelected != null)
            OnSelected(m_selectedItem);
    }
}
