/*
 * Shows the dungeon message history as a scrollable list, newest first, and closes itself on a
 * click outside MouseRect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MessageLogUI : UIDialog
{
    public int GUIDepth;
    public Rect LogRect;
    public Rect MouseRect;
    public HeaderColumn[] Columns;
    List<string> m_log;
    int m_first;

    float[] m_cachedHeights;
    float[] m_cachedOffsets;

    // Use this for initialization
    void Start()
    {
        // History is copied and reversed so index 0 is the newest message; new messages are
        // inserted at 0 to keep that order.
        m_log = Dungeon.Instance.History.Messages.ConvertAll<string>((LogMessage l) => { return l.Text; });
        m_log.Reverse();
        MessageLog.Instance.OnNewMessage += (LogMessage msg) => { m_log.Insert(0, msg.Text); };
    }

    int m_selected = -1;

    void OnGUI()
    {
        GUI.depth = GUIDepth;

        GameUI.Setup();
        GameUIEx.DrawListCacheOffsets = true;
        // Passes the previous frame's row heights and offsets to DrawList, and stores whatever it
        // reports back.
        GameUIEx.DrawListCachedHeights = m_cachedHeights;
        GameUIEx.DrawListCachedOffsets = m_cachedOffsets;
        GameUIEx.DrawListStoreCache = (float[] heights, float[] offsets) =>
        {
            m_cachedHeights = heights;
            m_cachedOffsets = offsets;
        };

        GameUIEx.DrawList<string>(
            GameUIEx.ListOptions.Default, LogRect, Columns, (HeaderColumn h, string s) => s,
            null, m_log, ref m_first, m_selected, null, (int i) => { m_selected = i; }, (string s) => true, null);

        // Any mouse release outside MouseRect calls OnDone and then destroys the dialog object.
        if (!(MouseRect.Contains(GameUI.MousePosition)) && GameUI.GetMouseButtonUp(0))
        {
            if (OnDone != null)
                OnDone();

            Destroy(this.gameObject);
        }
    }
}
