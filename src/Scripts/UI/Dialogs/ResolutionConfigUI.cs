/*
 * Lists the screen resolutions Unity reports and lets the player try and confirm one, with a
 * fullscreen toggle. Start records the current size and fullscreen mode so Cancel can restore
 * them. Using a list entry applies it at once, and OK applies the selection again with the
 * toggle's state before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ResolutionConfigUI : UIDialog {
    public Rect TitleRect;
    public Rect ListRect;
    public Rect ButtonRect;
    public HeaderColumn[] Columns;

    private Rect m_currentResolution;
    private bool m_currentFullscreen;
    private bool m_fullscreen;
    private List<Rect> m_resolutions;
    private int m_first;
    private int m_selected = -1;
    private string m_title;

    private void Start() {
        // Resolutions are stored as Rects at the origin, so IndexOf can match the current size by
        // width and height, e.g. 1280 x 720 against Rect(0, 0, 1280, 720).
        m_resolutions = Screen.resolutions.ToList()
            .ConvertAll(res => new Rect(0f, 0f, res.width, res.height));
        m_currentFullscreen = UnityEngine.Screen.fullScreen;
        // In fullscreen the reported current resolution is used; in a window, the window's own
        // size.
        if (m_currentFullscreen) {
            m_currentResolution = new Rect(0f, 0f, UnityEngine.Screen.currentResolution.width, UnityEngine.Screen.currentResolution.height);
        }
        else {
            m_currentResolution = new Rect(0f, 0f, UnityEngine.Screen.width, UnityEngine.Screen.height);
        }
        m_fullscreen = m_currentFullscreen;
        // -1 when the current size is not in the list; SetResolution then does nothing until a row
        // is picked.
        m_selected = m_resolutions.IndexOf(m_currentResolution);
        m_title = "Set Resolution ("
            + m_currentResolution.width + " x " + m_currentResolution.height
            + ")";
    }

    private void SetResolution() {
        if (m_selected < 0 || m_selected >= m_resolutions.Count) {
            return;
        }
        Screen.SetResolution((int)m_resolutions[m_selected].width, (int)m_resolutions[m_selected].height, m_fullscreen);
    }

    private void OnGUI() {
        GameUI.Setup();
        GUI.Box(TitleRect, string.Empty);
        GameUI.Label(TitleRect.x + TitleRect.width*0.5f, TitleRect.y + 2f, m_title, TextAlignment.Center);

        GameUIEx.DrawList(
            GameUIEx.ListOptions.Default,
            ListRect,
            Columns,
            (column, r) => r.width + " x " + r.height,
            null,
            m_resolutions,
            ref m_first,
            m_selected,
            null,
            selected => {m_selected = selected;},
            r => true,
            used => {
                SetResolution();
            });

        GUI.Box(ButtonRect, string.Empty);
        float x = ButtonRect.x + ButtonRect.width/2f;
        // x starts where a centred pair of buttons would begin, and each button is then shifted a
        // further 32 pixels right.
        x -= (2f * GameUI.ButtonWidth + GameUI.ButtonSpacing)/2f;
        float y = ButtonRect.y + (ButtonRect.height - GameUI.ButtonHeight)*0.5f;
        // The toggle only changes m_fullscreen; it takes effect on the next SetResolution.
        m_fullscreen = GUI.Toggle(new Rect(ButtonRect.x + 16f, y + 4f, 80f, 16f), m_fullscreen, "    Fullscreen");
        x += 32f;
        if (GameUI.Button(x, y, GameUI.CancelButton)) {
            // Restores the size and mode recorded in Start, undoing any resolution applied by
            // using a list entry.
            Screen.SetResolution((int)m_currentResolution.width, (int)m_currentResolution.height, m_currentFullscreen);
            if (OnCancel != null) {
                OnCancel();
            }
            GameObject.Destroy(gameObject);
            return;
        }
        x += GameUI.ButtonWidth + GameUI.ButtonSpacing + 32f;
        if (GameUI.Button(x, y, GameUI.OkButton)) {
            SetResolution();
            if (OnDone != null) {
                OnDone();
            }
            GameObject.Destroy(gameObject);
        }
    }
}
