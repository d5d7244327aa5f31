/*
 * Shows a world object type's name and description in a tab, and draws the object's current icon,
 * animated, at double size.
 */
using System;
using UnityEngine;

/// <summary>
/// Shows the description and icon of a world object
/// </summary>
public class WorldInfoTab : BuildingTab
{
    private WorldObjectType m_type;
    private AnimatedTextureAtlas m_iconAtlas;
    public Rect IconRect;

    void Start()
    {
        TabbedWorldUI tabbedUI = transform.parent.GetComponent<TabbedWorldUI>();

        m_type = tabbedUI.WorldObjectType;
        m_iconAtlas = FlowController.Instance.WorldTextures;
    }

    void OnGUI()
    {
        GameUI.Setup();
        //Draw The Title Bar
        GUI.Box(TitleRect, string.Empty);
        GameUI.Label(TitleRect.x + TitleRect.width * 0.5f, TitleRect.y + 2.0f, Title == string.Empty?m_type.Name:Title, TextAlignment.Center);

        //The Tab
        GUI.TextArea(TabRegion, m_type.Description);

        //Draw the icon at 2x
            WorldObject wo = WorldObject;
            AnimatedTextureAtlas atlas = m_iconAtlas;
            TextureAnimationEntry entry = atlas.Animations[ wo.Type.IconAnimations[wo.Icon] ];
            // Frames advance once per FrameRate seconds, offset by X + Y so neighbouring objects
            // animate out of step. At position (3,4) with FrameRate 0.25 and time 1.1 this gives
            // (7 + 4) % 4 = 3 for four frames.
            int entryFrame = (wo.Position.X + wo.Position.Y + Mathf.FloorToInt(Time.time / entry.FrameRate)) % entry.NumFrames;
            Rect source = atlas.Entries[entry.Frames[entryFrame]].Rect;
            float scale = 2.0f;
            // IconRect's point is the icon's bottom centre: the scaled image is shifted left by
            // half its width and up by its full height.
            GameUI.DrawTextureScale(atlas, entry.Frames[entryFrame],
                IconRect.x - scale * source.width / 2.0f,
                IconRect.y - scale * source.height, scale);

    }
}
