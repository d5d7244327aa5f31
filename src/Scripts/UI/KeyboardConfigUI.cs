/*
 * Lists every KeyCommand except the first, each with its bound key. Clicking a row holds it in
 * m_selected. The next key-down with a real key code rebinds that command in GameUI.KeyBindings,
 * saves the binding to PlayerPrefs and releases the row. The Ok button runs OnDone and closes the
 * dialog.
 */
using System;
using System.Linq;
using UnityEngine;

// Settings > Keyboard: choose a command, then press its new key (kept in PlayerPrefs "Key_<Command>").
public class KeyboardConfigUI : UIDialog
{
    public Rect TitleRect;
    public Rect ListRect;
    public Rect ButtonRect;
    public HeaderColumn[] Columns;

    /// <summary>
    /// Skip(1) leaves out the first enum value. List rows index this array, while KeyBindings is
    /// indexed by each command's own value.
    /// </summary>
    private KeyCommand[] m_commands = Enum.GetValues<KeyCommand>().Skip(1).ToArray();
    private int m_first;
    private int m_selected = -1;

    private void OnGUI()
    {
        GameUI.Setup();
        GUI.depth = -1000;
        Event e = Event.current;
        // The key event is handled before anything is drawn and consumed with Use, so the same
        // press doesn't reach the controls below.
        if (m_selected >= 0 && e.type == EventType.KeyDown && e.keyCode != KeyCode.None)
        {
            KeyCommand command = m_commands[m_selected];
            GameUI.KeyBindings[(int)command] = e.keyCode;
            PlayerPrefs.SetInt("Key_" + command, (int)e.keyCode);
            m_selected = -1;
            e.Use();
        }
        // the button first: a player's "Ok" is the button, not the command's row
        GUI.Box(ButtonRect, string.Empty);
        GameUIEx.ButtonStrip(ButtonRect, new ButtonInfo[] { GameUI.OkButton }, b =>
        {
            if (OnDone != null)
            {
                OnDone();
            }
            Destroy(gameObject);
        });
        GUI.Box(TitleRect, string.Empty);
        // The title prompts for a key while a row is held.
        GameUI.CenteredLabel(TitleRect.center.x, TitleRect.center.y, m_selected < 0 ? "Keyboard" : "Press a key");
        GameUIEx.DrawList(GameUIEx.ListOptions.Default, ListRect, Columns,
            (c, k) => c == Columns[0] ? k.ToString().CamelToSpace() : GameUI.KeyBindings[(int)k].ToString(),
            null, m_commands, ref m_first, m_selected, null, i => m_selected = i, null, null);
    }
}
