/*
 * Dialog describing one world object: OnGUI draws its name, description and optional animated
 * icon, then ShowOptions offers either caller-drawn options or a button strip. Choosing reports
 * the button name through OnChoice, fires the object's OnEndInteraction and destroys the dialog.
 * WorldObject must be set before the first GUI pass.
 */
using System;
using UnityEngine;

public class WorldObjectUI : UIDialog
{

    // options are optional and can be null
    public Action<string> OnChoice;   // notifies which button caused the choice
    public Func<Rect, bool> OnCustomOptions;    // return true to force close
    public AnimatedTextureAtlas WorldObjectTexture;
    public WorldObject WorldObject;
    public ButtonInfo[] Buttons { get; set; }
    public Rect TitleRect;
    public Rect TextRect;
    public Rect IconRect;
    public Rect ButtonRect;

    public bool ShowIcon = true;

    /// <summary>
    /// Custom options win over Buttons; a true return closes as if Ok was chosen. Without either,
    /// Buttons defaults to a lone OK button.
    /// </summary>
    private void ShowOptions()
    {
        if (OnCustomOptions != null)
        {
            if (OnCustomOptions(ButtonRect))
            {
                if (OnChoice != null)
                {
                    OnChoice("Ok");
                }
                Destroy(gameObject);
                if (WorldObject.OnEndInteraction != null) WorldObject.OnEndInteraction();
            }
        }
        else
        {
            if (Buttons == null)
            {
                Buttons = new ButtonInfo[] { GameUI.OkButton };
            }
            GameUIEx.ButtonStrip(ButtonRect, Buttons, 
                btn =>
                {
                    if (OnChoice != null)
                    {
                        OnChoice(btn.Name);
                    }
                    if (WorldObject.OnEndInteraction != null) WorldObject.OnEndInteraction();
                    Destroy(gameObject);
                });
        }
    }

    void OnGUI()
    {
        GameUI.Setup();

        GUI.Box(TitleRect, string.Empty);
        GameUI.CenteredLabel(TitleRect.x + TitleRect.width * 0.5f, TitleRect.y + TitleRect.height * 0.5f, WorldObject.Name);
        GUI.TextArea(TextRect, WorldObject.Description);
        if (ShowIcon)
        {
            var wo = WorldObject;
            var tex = WorldObjectTexture;
            var animation = tex.Animations[wo.Type.IconAnimations[wo.Icon]];
            // Frames advance every FrameRate seconds, offset by tile position so neighbors animate
            // out of step; e.g. position (3,4), FrameRate 0.25, time 1.1, 4 frames gives (7 + 4) %
            // 4 = 3.
            int frame = (wo.Position.X + wo.Position.Y + Mathf.FloorToInt(Time.time / animation.FrameRate)) % animation.NumFrames;
            Rect r = tex.Entries[animation.Frames[frame]].Rect;
            float k = 2.0f;
            // Drawn at double size, with IconRect's point as the icon's bottom-center.
            GameUI.DrawTextureScale(tex, animation.Frames[frame], IconRect.x - k * r.width / 2, IconRect.y - k * r.height, k);
        }
        ShowOptions();
    }
}
