/*
 * Draws the topic list and, beside it, the text of the chosen topic. Texts is indexed by the same
 * position as Topics. m_selected starts at 0, so the first topic's text shows before any click.
 * The Ok button runs OnDone and destroys the dialog.
 */
using UnityEngine;

// The Encyclopedia: a list of topics and the text of the chosen one.
public class HelpUI : UIDialog
{
    public Rect TitleRect;
    public Rect ListRect;
    public Rect TextRect;
    public Rect ButtonRect;
    public HeaderColumn[] Columns;
    public string[] Topics;
    public string[] Texts;     // one a topic

    private int m_first;
    private int m_selected;

    private void OnGUI()
    {
        GameUI.Setup();
        // A lower GUI depth draws this dialog above other GUI.
        GUI.depth = -100;
        GUI.Box(TitleRect, string.Empty);
        GameUI.CenteredLabel(TitleRect.center.x, TitleRect.center.y, "Encyclopedia");
        GameUIEx.DrawList(GameUIEx.ListOptions.AutoHideScrollBar, ListRect, Columns, (c, t) => t,
            null, Topics, ref m_first, m_selected, null, i => m_selected = i, null, null);
        GUI.TextArea(TextRect, Texts[m_selected]);
        GUI.Box(ButtonRect, string.Empty);
        GameUIEx.ButtonStrip(ButtonRect, new ButtonInfo[] { GameUI.OkButton }, b =>
        {
            if (OnDone != null)
            {
                OnDone();
            }
            Destroy(gameObject);
        });
    }
}
