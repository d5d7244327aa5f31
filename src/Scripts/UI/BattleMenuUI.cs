/*
 * Base for battle list menus over items of type T: OnGUI draws m_items through GameUIEx.DrawList,
 * passing the virtual hooks so subclasses decide text, icons, selectability and what happens on
 * select or use. m_firstItem is the scroll position updated by reference, and m_selectedItem is -1
 * when nothing is selected; Start resets both.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleMenuUI<T> : UIDialog
{
    public Rect SelectionWindow;
    public bool HideCancelButton;
    public Vector2 CancelLocation;

    public HeaderColumn[] Columns;

    public Character Executor;

    protected int m_firstItem;
    protected List<T> m_items;
    protected int m_selectedItem = -1;

    protected int SelectedItem {
        get { return m_selectedItem; }
    }
    public event Action<T> OnUsed;

    protected void Start()
    {
        m_firstItem = 0;
        m_selectedItem = -1;
    }

    protected virtual void ItemUsed(T item)
    {
        OnUsed( item );
    }

    protected virtual string FormatColumn(HeaderColumn column, T item)
    {
        return string.Empty;
    }

    protected virtual TextureAtlasEntry GetIcon(HeaderColumn column, T item)
    {
        return null;
    }

    protected virtual void OnColumnSelected(HeaderColumn column)
    {
    }

    protected virtual bool CanSelect(T item)
    {
        // By default no item is selectable until a subclass overrides this.
        return false;
    }

    protected virtual string GetToolTip( int iItem )
    {
        return String.Empty;
    }

    /// <summary>
    /// Maps list position to a hotkey: positions 0 to 8 give keys 1 to 9, 9 gives 0, and 10 to 35
    /// give A to Z, so position 12 gives C; later positions get none.
    /// </summary>
    protected KeyCode GetKey(T item)
    {
        int i = m_items.IndexOf(item);
        if (i < 9) {
            return KeyCode.Alpha1 + i;
        }
        else if (i == 9) {
            return KeyCode.Alpha0;
        }
        else if (i > 9 && i < 36) {
            return KeyCode.A + (i - 10);
        }
        else {
            return KeyCode.None;
        }
    }

    protected char GetAsciiKey(T item)
    {
        int i = m_items.IndexOf(item);
        if (i < 9) {
            // 49 is the character '1', so position 0 gives '1'; the 65 below is 'A'.
            return ((char)( 49 + i ));
        }
        else if ( i == 9 ) {
            return '0';
        }
        else if (i > 9 && i < 36) {
            return (char)( 65 + (i - 10) );
        }
        else {
            return '\0';
        }
    }

    protected virtual void SelectItem(int item)
    {
        m_selectedItem = item;
    }

    protected virtual void OnGUI()
    {
        GameUI.Setup();

        GameUIEx.DrawListToolTip = GetToolTip;
        GameUIEx.DrawList(GameUIEx.ListOptions.Default, SelectionWindow, Columns,
            FormatColumn, GetIcon, m_items, ref m_firstItem, m_selectedItem, OnColumnSelected, SelectItem, CanSelect, ItemUsed);

        if (GameUI.KeyPressed(KeyCommand.Cancel)) {
            OnCancel();
        }
    }
}
