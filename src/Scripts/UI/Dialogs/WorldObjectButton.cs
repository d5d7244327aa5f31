/*
 * Keeps a cursor over a list of world objects and draws the current one as an icon button, with
 * scroll-left and scroll-right buttons beside it. Scrolling moves the cursor with wraparound and
 * refreshes the icon and tooltip through SetButtonImage. OnGUI reports whether the cursor changed,
 * the icon was clicked, or nothing happened.
 */
using UnityEngine;
using System.Collections.Generic;

internal class WorldObjectButton
{
    public enum ButtonState
    {
        Nothing,
        Changed,
        Selected
    }

    private ButtonInfo m_button;
    private ButtonInfo m_scrollLeft;
    private ButtonInfo m_scrollRight;
    private int m_current;
    private List<WorldObject> m_objects;

    public WorldObjectButton(List<WorldObject> objects)
    {
        AnimatedTextureAtlas atlas = FlowController.Instance.WorldTextures;
        m_button = GameUI.CreateButtonInfo(atlas, 0);

        m_objects = objects;

        // -1 marks an empty list. Selected then returns null and the button keeps atlas entry 0.
        m_current = -1;
        if (objects.Count > 0)
        {
            m_current = 0;
            SetButtonImage();
        }

        m_scrollLeft = GameUI.CreateButtonInfo("Scroll Left", IconTypes.ScrollLeft);
        m_scrollLeft.Options |= GameUI.ButtonOptions.FitIcon;
        m_scrollRight = GameUI.CreateButtonInfo("Scroll Right", IconTypes.ScrollRight);
        m_scrollRight.Options |= GameUI.ButtonOptions.FitIcon;
    }

    void SetButtonImage()
    {
        WorldObject wo = Selected;
        AnimatedTextureAtlas atlas = FlowController.Instance.WorldTextures;
        TextureAnimationEntry entry = atlas.Animations[wo.Type.IconAnimations[wo.Icon]];
        // Only the first frame of the icon animation is shown.
        m_button.AtlasEntry = entry.Frames[0];
        m_button.ToolInfo = Selected.Name;
        // Dungeon objects add their own tooltip text after the name.
        if (wo is DungeonWorldObject)
        {
			var dungeonInfo = wo as DungeonWorldObject;
            m_button.ToolInfo += dungeonInfo.ToolTipInfo();
        }
    }

    public void Next()
    {
        m_current = (m_current + 1) % m_objects.Count;
        SetButtonImage();
    }

    public void Previous()
    {
        // Adding Count keeps the left operand non-negative: from 0 with three objects this gives
        // 2.
        m_current = (m_current - 1 + m_objects.Count) % m_objects.Count;
        SetButtonImage();
    }

    public ButtonState OnGUI(float x, float y)
    {
        // The scroll buttons are active only when there are two or more objects.
        bool active = m_objects.Count > 1;
        if (GameUI.Button(x - 16.0f, y + GameUI.ButtonHeight, m_scrollLeft, active))
        {
            Previous();
            return ButtonState.Changed;
        }

        if (GameUI.Button(x + 4.0f, y + GameUI.ButtonHeight, m_scrollRight, active))
        {
            Next();
            return ButtonState.Changed;
        }

        // The main button is centred on x using the width of its current atlas entry. The scroll
        // clicks are checked first, so each pass returns only one state.
        TextureAtlasEntry entry = m_button.AtlasTexture.Entries[m_button.AtlasEntry];
        if (GameUI.Button(x - entry.Rect.width / 2.0f, y, m_button))
        {
            return ButtonState.Selected;
        }

        return ButtonState.Nothing;
    }

    public WorldObject Selected
    {
        get
        {
            if (m_current == -1)
            {
                return null;
            }
            return m_objects[m_current];
        }
    }
}
