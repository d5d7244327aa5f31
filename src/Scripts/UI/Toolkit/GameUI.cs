/*
 * Static IMGUI helpers that screens call from OnGUI. Setup scales the GUI matrix and clears a
 * stack of group offsets, which BeginGroup and EndGroup keep in step with GUI.BeginGroup so that
 * MousePosition and ToGame can convert between screen and group coordinates. Every Button overload
 * ends in the Rect-and-options version: it draws the button, posts a tooltip to ToolTipUI and can
 * also fire on the key that KeyBindings holds for the button's command. The static constructor
 * fills KeyBindings once from PlayerPrefs. The icon atlas and a 1x1 white texture are created on
 * first use and shared, and the profile helpers draw characters with HP and MP bars.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

// The game's IMGUI toolkit. Every screen is laid out on a virtual 320x240 screen (see Setup).
public static class GameUI
{
    /// <summary>
    /// A value's name, lowercased, is the entry name that FindIcon and FindIconIndex look up in the
    /// Icons atlas.
    /// </summary>
    public enum IconTypes
    {
        None,
        Ok,
        Cancel,
        Help,
        Map,
        World,
        Settings,
        Move,
        Hourglass,
        Buy,
        Dice,
        Swap,
        Equipment,
        Keyboard,
        Monitor,
        Load,
        Save,
        Bug,
        Quit,
        Star,
        Up,
        Down,
        Left,
        Right,
        LeftTurn,
        RightTurn,
        ScrollUp,
        ScrollDown,
        ScrollLeft,
        ScrollRight,
        Plus,
        Minus,
        PlusDisabled,
        MinusDisabled
    }

    [Flags]
    public enum ButtonOptions
    {
        Normal = 0,
        /// <summary>
        /// A disabled button also ignores its bound key.
        /// </summary>
        Disabled = 1,           // greyed, never fires
        Hidden = 2,             // not drawn
        Pulse = 4,              // flashes to draw attention
        FitIconWidth = 8,       // button as wide as its icon
        FitIconHeight = 16,     // button as high as its icon
        /// <summary>
        /// Both bits together make Button(x, y, ...) take the icon's full pixel size instead of
        /// 32x24.
        /// </summary>
        FitIcon = FitIconWidth | FitIconHeight,
        Repeat = 32,            // fires while the mouse is held
        /// <summary>
        /// Like Repeat, this draws a GUI.RepeatButton; in addition the bound key counts on every
        /// repaint while it is held.
        /// </summary>
        KeyHeld = 64,           // fires while the mouse or the key is held
        Silent = 128,           // no click sound
        ForceBackground = 256   // icon buttons get the button frame too
    }

    [Flags]
    public enum ProfileButtonMode
    {
        Normal = 0,             // portrait and name
        NoText = 1,
        Darkened = 2,
        /// <summary>
        /// Normal is 0, so this equals Darkened.
        /// </summary>
        NormalDark = Normal | Darkened,
        DarkenedFG = 4,         // only the portrait darkened
        Empty = 8,              // an empty slot shows EmptyHeroText
        Disabled = 16,          // darkened and not clickable
        /// <summary>
        /// This also hides the name and uses the shorter 36x32 rect instead of 36x44.
        /// </summary>
        ShowPortrait = 32,      // the portrait alone
        ShowLevelOnCharacter = 64,
        /// <summary>
        /// The level line is added only when the name is shown, so it has no effect with NoText or
        /// ShowPortrait.
        /// </summary>
        Both = 128              // name and level
    }

    /// <summary>
    /// The default button rect for Button(x, y, ...) and ButtonStrip; FitIcon options replace it.
    /// </summary>
    public const float ButtonWidth = 32f;
    public const float ButtonHeight = 24f;
    public const float ButtonSpacing = 2f;
    public const float ProfileWidth = 36f;
    public const float ProfileHeight = 44f;
    public const float ProfileImageWidth = 36f;
    /// <summary>
    /// The HP and MP bars of DrawProfile sit 6 pixels above the bottom of this height.
    /// </summary>
    public const float ProfileImageHeight = 32f;
    public const float ProfilePadding = 4f;
    public const float BattleProfileWidth = 80f;
    public const float BattleProfileHeight = 44f;
    public const float BattleProfileOffsetX = 2f;
    public const float BattleProfileOffsetY = 2f;

    /// <summary>
    /// DrawProfile puts this back to "Empty" right after drawing its button, so a caller must set
    /// it again before every call.
    /// </summary>
    public static string EmptyHeroText = "Empty";  // for the next DrawProfile only

    /// <summary>
    /// These are shared instances, so changing their Options affects every screen that uses them.
    /// </summary>
    public static ButtonInfo OkButton = CreateButtonInfo("Ok", IconTypes.Ok, KeyCommand.Ok);
    public static ButtonInfo CancelButton = CreateButtonInfo("Cancel", IconTypes.Cancel, KeyCommand.Cancel);
    public static ButtonInfo ScrollUpButton = CreateButtonInfo("Scroll Up", IconTypes.ScrollUp);
    public static ButtonInfo ScrollDownButton = CreateButtonInfo("Scroll Down", IconTypes.ScrollDown);

    // Key of each KeyCommand; PlayerPrefs "Key_<Command>" overrides the default.
    public static KeyCode[] KeyBindings;

    private static TextureAtlas s_icons;
    private static Texture2D s_white;
    /// <summary>
    /// The sum of the origins of the open groups, in virtual screen units.
    /// </summary>
    private static Vector2 s_groupOffset;
    /// <summary>
    /// Holds the offset that was current before each BeginGroup, so EndGroup can restore it.
    /// </summary>
    private static readonly Stack<Vector2> s_groups = new Stack<Vector2>();
    /// <summary>
    /// Matches rich-text tags so they can be removed before text is measured.
    /// </summary>
    private static readonly Regex s_tags = new Regex("</?(color|b|i|size)[^>]*>");

    static GameUI()
    {
        // The list's scroll buttons take the size of their icons instead of the 32x24 default.
        ScrollUpButton.Options = ButtonOptions.FitIcon;
        ScrollDownButton.Options = ButtonOptions.FitIcon;
        // Index i is the default key for (KeyCommand)i, so this order must follow KeyCommand's
        // values. Entry 0 stays KeyCode.None because the loop below starts at 1.
        KeyBindings = new KeyCode[]
        {
            KeyCode.None, KeyCode.Return, KeyCode.Escape, KeyCode.F5, KeyCode.F9, KeyCode.F10, KeyCode.F1,
            KeyCode.Q, KeyCode.M, KeyCode.M, KeyCode.G, KeyCode.Space, KeyCode.Tab, KeyCode.Tab, KeyCode.P,
            KeyCode.R, KeyCode.Space, KeyCode.Q, KeyCode.E, KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D,
            KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow
        };
        for (int i = 1; i < KeyBindings.Length; i++)
        {
            // The PlayerPrefs key is "Key_" plus the command's enum name. The stored int is cast
            // back to KeyCode, and the default is used when no value is stored.
            KeyBindings[i] = (KeyCode)PlayerPrefs.GetInt("Key_" + (KeyCommand)i, (int)KeyBindings[i]);
        }
    }

    public static TextureAtlas Icons
    {
        get
        {
            // Loaded on first access. If the load returns null, the field stays null and the load
            // is tried again on the next access.
            if (s_icons == null)
            {
                s_icons = (TextureAtlas)Resources.Load("UI/Icons", typeof(TextureAtlas));
            }
            return s_icons;
        }
    }

    public static Texture White
    {
        get
        {
            if (s_white == null)
            {
                // A 1x1 white pixel. Drawn under a GUI.color tint, it gives the solid bars, frames
                // and highlights.
                s_white = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                s_white.SetPixel(0, 0, Color.white);
                // Apply uploads the changed pixel; without it the texture would not show white.
                s_white.Apply();
            }
            return s_white;
        }
    }

    // Call first in every OnGUI: scales the 320x240 virtual screen to the real one.
    public static void Setup()
    {
        // On a 1280x960 screen both scale factors are 4, so Rect(110, 90, 100, 20) covers pixels
        // 440 to 840 across and 360 to 440 down. A screen with another aspect ratio is stretched
        // unevenly.
        GUI.matrix = Matrix4x4.Scale(new Vector3(Screen.width / 320f, Screen.height / 240f, 1f));
        // Resetting here keeps a group left open in an earlier pass from shifting this pass's
        // coordinates.
        s_groupOffset = Vector2.zero;
        s_groups.Clear();
    }

    /// <summary>
    /// Must be paired with EndGroup. Nested groups at (10, 20) and then (5, 5) give an offset of
    /// (15, 25).
    /// </summary>
    public static void BeginGroup(Rect r)
    {
        GUI.BeginGroup(r);
        s_groups.Push(s_groupOffset);
        s_groupOffset += new Vector2(r.x, r.y);
    }

    public static void EndGroup()
    {
        GUI.EndGroup();
        // An empty stack falls back to zero instead of throwing.
        s_groupOffset = s_groups.Count > 0 ? s_groups.Pop() : Vector2.zero;
    }

    // A rect of the current group in virtual screen coordinates.
    public static Rect ToGame(Rect r)
    {
        // Inside groups at (15, 25), Rect(0, 0, 40, 10) becomes Rect(15, 25, 40, 10).
        return new Rect(r.x + s_groupOffset.x, r.y + s_groupOffset.y, r.width, r.height);
    }

    // The mouse in the current group's coordinates; works in Update too.
    public static Vector2 MousePosition
    {
        get
        {
            Vector3 m = Input.mousePosition;
            // Input's origin is the bottom left, so y is flipped. On a 1280x960 screen, mouse
            // pixel (640, 120) becomes (160, 210) before the group offset is subtracted. Reading
            // Input instead of Event is why this also works in Update.
            return new Vector2(m.x * 320f / Screen.width, (Screen.height - m.y) * 240f / Screen.height) - s_groupOffset;
        }
    }

    // True for the frame's mouse-up not yet taken by a control.
    public static bool GetMouseButtonUp(int button)
    {
        Event e = Event.current;
        // Event.current is null outside OnGUI, so the polled Input state is used there.
        if (e == null)
        {
            return Input.GetMouseButtonUp(button);
        }
        // A control that uses the event changes its type to Used, so this turns false once the
        // mouse-up has been taken.
        return e.type == EventType.MouseUp && e.button == button;
    }

    public static float GetMouseWheel(Rect area)
    {
        // The wheel counts only while the mouse is over the area, so one list scrolls without the
        // others.
        return area.Contains(MousePosition) ? Input.GetAxis("Mouse ScrollWheel") : 0f;
    }

    // For OnGUI: the key went down this event; the event is used.
    public static bool KeyPressed(KeyCommand command)
    {
        // The command's int value indexes KeyBindings; a value outside the array throws.
        return KeyPressed(KeyBindings[(int)command]);
    }

    public static bool KeyPressed(KeyCode key)
    {
        Event e = Event.current;
        // Unbound commands, calls outside OnGUI and any other event or key all give false.
        if (key == KeyCode.None || e == null || e.type != EventType.KeyDown || e.keyCode != key)
        {
            return false;
        }
        // Using the event changes its type, so a second check of the same key in this pass returns
        // false and only the first caller acts.
        e.Use();
        return true;
    }

    // For Update: the key is held.
    public static bool KeyPressedUpdate(KeyCommand command)
    {
        KeyCode key = KeyBindings[(int)command];
        // Polled each frame, so this stays true for as long as the key is down, unlike the single
        // press of KeyPressed.
        return key != KeyCode.None && Input.GetKey(key);
    }

    public static Vector2 MeasureText(string text)
    {
        // Tags are removed so that only the visible text is measured, in the label style; null
        // measures as an empty string.
        return GUI.skin.label.CalcSize(new GUIContent(s_tags.Replace(text ?? string.Empty, string.Empty)));
    }

    public static string FormatColor(string text, Color c)
    {
        // Color(0.5, 1, 0.5, 1) gives the bytes 128, 255, 128, 255, so the text is wrapped in
        // "<color=#80ff80ff>" and "</color>".
        return string.Format("<color=#{0:x2}{1:x2}{2:x2}{3:x2}>{4}</color>",
            ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a), text);
    }

    private static int ToByte(float f)
    {
        // Clamping keeps out-of-range channels, such as 1.2, within two hex digits.
        return Mathf.Clamp(Mathf.RoundToInt(f * 255f), 0, 255);
    }

    // A rect of the given size centred on the virtual screen, or in an area at the origin.
    public static Rect CenterRect(float width, float height)
    {
        // CenterRect(100, 50) gives Rect(110, 95, 100, 50). Sizes larger than the area give a
        // negative origin.
        return CenterRect(width, height, 320f, 240f);
    }

    public static Rect CenterRect(float width, float height, float areaWidth, float areaHeight)
    {
        return new Rect((areaWidth - width) * 0.5f, (areaHeight - height) * 0.5f, width, height);
    }

    // x is the left, centre or right edge by the alignment.
    public static Rect Label(float x, float y, string text, TextAlignment align = TextAlignment.Left)
    {
        // A 40-wide text right-aligned at x 318 starts at 278.
        Vector2 size = MeasureText(text);
        if (align == TextAlignment.Center)
        {
            x -= size.x * 0.5f;
        }
        else if (align == TextAlignment.Right)
        {
            x -= size.x;
        }
        return Label(new Rect(x, y, size.x, size.y), text);
    }

    public static Rect Label(Rect r, string text)
    {
        GUI.Label(r, text);
        return r;
    }

    public static Rect CenteredLabel(float x, float y, string text)
    {
        Vector2 size = MeasureText(text);
        // The text is centred on (x, y) both across and down.
        return Label(new Rect(x - size.x * 0.5f, y - size.y * 0.5f, size.x, size.y), text);
    }

    public static void ShowWorldResources()
    {
        // With its right edge at 318 and its top at 1, this sits in the top-right corner of the
        // 320-wide screen.
        ShowWorldResources(Game.World.Resources, 318f, 1f);
    }

    // Right-aligned at x.
    public static void ShowWorldResources(TownResources res, float x, float y)
    {
        ShowWorldGold(res, x, y);
        // The crystal line goes 12 units under the gold line.
        Label(x, y + 12f, "Crystal: " + res.Crystal, TextAlignment.Right);
    }

    public static void ShowWorldGold(TownResources res, float x, float y)
    {
        Label(x, y, "Gold: " + res.Gold, TextAlignment.Right);
    }

    // A yes/no box; onChoice gets "Ok" or "Cancel".
    public static void ShowDialogYesNo(string title, string text, Action<string> onChoice)
    {
        // A new GameObject named after the title carries the dialog, which destroys that object
        // once a button is chosen.
        AdventureDialogUI dialog = new GameObject(title).AddComponent<AdventureDialogUI>();
        dialog.Title = title;
        dialog.Text = text;
        // ButtonStrip lays buttons out from left to right, so Cancel is on the left and Ok on the
        // right.
        dialog.Buttons = new ButtonInfo[] { CancelButton, OkButton };
        dialog.OnChoice = onChoice;
        UIManager.Open(dialog);
    }

    public static ButtonInfo CreateButtonInfo(string name, IconTypes icon, KeyCommand key = KeyCommand.None)
    {
        // The name doubles as the tooltip.
        return CreateButtonInfo(name, name, icon, key);
    }

    public static ButtonInfo CreateButtonInfo(string name, string toolInfo, IconTypes icon, KeyCommand key = KeyCommand.None)
    {
        // AtlasEntry is -1 here; the button is described by its IconType instead.
        return new ButtonInfo { Name = name, ToolInfo = toolInfo, IconType = icon, AtlasEntry = -1, Key = key };
    }

    public static ButtonInfo CreateButtonInfo(string name, string toolInfo, TextureAtlas atlas, int atlasEntry, KeyCommand key = KeyCommand.None)
    {
        return new ButtonInfo { Name = name, ToolInfo = toolInfo, Atlas = atlas, AtlasEntry = atlasEntry, Key = key };
    }

    // The text goes to ToolInfo; Name stays empty.
    public static ButtonInfo CreateButtonInfo(string toolInfo, TextureAtlas atlas, string entryName, KeyCommand key = KeyCommand.None)
    {
        return CreateButtonInfo(string.Empty, toolInfo, atlas, atlas.FindIndex(entryName), key);
    }

    public static ButtonInfo CreateButtonInfo(TextureAtlas atlas, int atlasEntry)
    {
        // With no name and no tooltip text, Button shows no tooltip for this button.
        return CreateButtonInfo(string.Empty, string.Empty, atlas, atlasEntry);
    }

    public static TextureAtlasEntry FindIcon(IconTypes icon)
    {
        // IconTypes.ScrollUp looks up "scrollup".
        return Icons.FindEntry(icon.ToString().ToLower());
    }

    public static int FindIconIndex(IconTypes icon)
    {
        return Icons.FindIndex(icon.ToString().ToLower());
    }

    public static bool TextButton(Rect r, string text, bool enabled = true)
    {
        return TextButton(r, text, string.Empty, enabled);
    }

    public static bool TextButton(Rect r, string text, string toolTip, bool enabled)
    {
        Color c = GUI.color;
        // A disabled text button is still drawn, darkened, and its click is masked below; its
        // tooltip still shows.
        if (!enabled)
        {
            GUI.color = Dark(c);
        }
        bool clicked = GUI.Button(r, new GUIContent(text, toolTip));
        // The caller's colour is restored so the darkening doesn't carry over to later controls.
        GUI.color = c;
        ToolTip(r, toolTip);
        return clicked && enabled;
    }

    public static bool Button(float x, float y, ButtonInfo b)
    {
        return Button(x, y, b, b.Options);
    }

    public static bool Button(float x, float y, ButtonInfo b, bool enabled)
    {
        // Disabled is added to a copy of the options, so b.Options itself is unchanged.
        return Button(x, y, b, enabled ? b.Options : b.Options | ButtonOptions.Disabled);
    }

    public static bool Button(float x, float y, ButtonInfo b, ButtonOptions options)
    {
        // A 16x10 icon with FitIcon gives a 16x10 rect at (x, y); without the flags the rect is
        // 32x24.
        Rect r = new Rect(x, y, ButtonWidth, ButtonHeight);
        TextureAtlasEntry icon = b.HasIcon ? b.TextureEntry : null;
        if (icon != null && (options & ButtonOptions.FitIconWidth) != 0)
        {
            r.width = icon.Rect.width;
        }
        if (icon != null && (options & ButtonOptions.FitIconHeight) != 0)
        {
            r.height = icon.Rect.height;
        }
        return Button(r, b, options);
    }

    public static bool Button(Rect r, ButtonInfo b)
    {
        return Button(r, b, b.Options);
    }

    // An icon button (or a text button without icon); clickable by the host by its ToolInfo (or Name).
    public static bool Button(Rect r, ButtonInfo b, ButtonOptions options)
    {
        // A hidden button returns before drawing anything, so its bound key is not checked either.
        if ((options & ButtonOptions.Hidden) != 0)
        {
            return false;
        }
        bool disabled = (options & ButtonOptions.Disabled) != 0;
        Color c = GUI.color;
        if (disabled)
        {
            GUI.color = Dark(c);
        }
        else if ((options & ButtonOptions.Pulse) != 0)
        {
            // k swings between 0.5 and 1.0 at 6 radians a second, about once a second. Only blue
            // is scaled, so the button flickers toward yellow.
            float k = 0.75f + 0.25f * Mathf.Sin(Time.time * 6f);
            GUI.color = new Color(c.r, c.g, c.b * k, c.a);
        }
        bool icon = b.HasIcon;
        // Icon buttons carry no text. The tooltip is ToolInfo, or Name when ToolInfo is empty.
        GUIContent content = new GUIContent(icon ? string.Empty : b.Name, string.IsNullOrEmpty(b.ToolInfo) ? b.Name : b.ToolInfo);
        // Icon buttons have no frame unless ForceBackground is set.
        GUIStyle style = !icon || (options & ButtonOptions.ForceBackground) != 0 ? GUI.skin.button : GUIStyle.none;
        bool clicked = (options & (ButtonOptions.Repeat | ButtonOptions.KeyHeld)) != 0
            ? GUI.RepeatButton(r, content, style) : GUI.Button(r, content, style);
        if (icon)
        {
            TextureAtlasEntry e = b.TextureEntry;
            if (e != null)
            {
                // Drawn after the button so that it shows on top, centred at its own pixel size
                // whatever the button's size.
                DrawEntry(b.AtlasTexture, e, new Rect(r.center.x - e.Rect.width * 0.5f, r.center.y - e.Rect.height * 0.5f, e.Rect.width, e.Rect.height));
            }
        }
        GUI.color = c;
        ToolTip(r, b.ToolInfo);
        // A disabled button always returns false. A button without a key returns only its clicks.
        if (disabled || b.Key == KeyCommand.None)
        {
            return clicked && !disabled;
        }
        // With KeyHeld the key fires on every repaint while it is down; otherwise it fires once
        // per press and uses that key event.
        return clicked || ((options & ButtonOptions.KeyHeld) != 0 ? KeyHeld(b.Key) : KeyPressed(b.Key));
    }

    private static bool KeyHeld(KeyCommand command)
    {
        Event e = Event.current;
        // Repaint comes once a frame, so a held key counts once a frame rather than once per
        // event.
        return KeyPressed(command) || (e != null && e.type == EventType.Repaint && KeyPressedUpdate(command));
    }

    private static Color Dark(Color c)
    {
        // RGB are halved and alpha is kept, so darkened controls stay as opaque as before.
        return new Color(c.r * 0.5f, c.g * 0.5f, c.b * 0.5f, c.a);
    }

    private static void ToolTip(Rect r, string tip)
    {
        // Tooltips are posted only while a ToolTipUI exists.
        if (!string.IsNullOrEmpty(tip) && ToolTipUI.Instance != null)
        {
            ToolTipUI.SetToolTip(r, tip);
        }
    }

    internal static void DrawEntry(TextureAtlas atlas, TextureAtlasEntry e, Rect r)
    {
        if (atlas != null && e != null)
        {
            // The UV rect selects the entry's region of the shared atlas texture; a null atlas or
            // entry draws nothing.
            GUI.DrawTextureWithTexCoords(r, atlas.Texture, e.UvRect);
        }
    }

    // x is the left, centre or right edge by the alignment; y the top.
    public static void DrawTexture(TextureAtlas atlas, TextureAtlasEntry entry, float x, float y, TextAlignment align)
    {
        // The entry must not be null, because its Rect is read here before DrawEntry's null check.
        Rect r = entry.Rect;
        if (align == TextAlignment.Center)
        {
            x -= r.width * 0.5f;
        }
        else if (align == TextAlignment.Right)
        {
            x -= r.width;
        }
        DrawEntry(atlas, entry, new Rect(x, y, r.width, r.height));
    }

    // Draws nothing for a missing entry (-1).
    public static void DrawTexture(TextureAtlas atlas, int entry, float x, float y)
    {
        DrawTextureScale(atlas, entry, x, y, 1f);
    }

    public static void DrawTextureScale(TextureAtlas atlas, int entry, float x, float y, float scale)
    {
        // Indices out of range, including -1 from a failed lookup, draw nothing.
        if (entry < 0 || entry >= atlas.Entries.Length)
        {
            return;
        }
        TextureAtlasEntry e = atlas.Entries[entry];
        // Scale multiplies the size only, so (x, y) stays the top left.
        DrawEntry(atlas, e, new Rect(x, y, e.Rect.width * scale, e.Rect.height * scale));
    }

    // A hero's portrait button; true when clicked. A null character is an empty slot.
    public static bool DrawProfile(Character c, float x, float y, ProfileButtonMode mode = ProfileButtonMode.Normal,
        bool enabled = true, TextureAtlasEntry background = null)
    {
        bool portraitOnly = (mode & ProfileButtonMode.ShowPortrait) != 0;
        Rect r = new Rect(x, y, portraitOnly ? ProfileImageWidth : ProfileWidth, portraitOnly ? ProfileImageHeight : ProfileHeight);
        // The Disabled mode and the enabled argument both turn clicks off.
        enabled &= (mode & ProfileButtonMode.Disabled) == 0;
        Color color = GUI.color;
        if (!enabled || (mode & ProfileButtonMode.Darkened) != 0)
        {
            GUI.color = Dark(color);
        }
        if (background != null)
        {
            // The background comes from the Icons atlas and is drawn under the button.
            DrawEntry(Icons, background, r);
        }
        // A null character gets text only with Empty. Otherwise the name is shown unless NoText or
        // ShowPortrait is set. With Both, a level-3 hero shows the name plus "\nLv 3".
        string text = string.Empty;
        if (c == null)
        {
            if ((mode & ProfileButtonMode.Empty) != 0)
            {
                text = EmptyHeroText;
            }
        }
        else if ((mode & (ProfileButtonMode.NoText | ProfileButtonMode.ShowPortrait)) == 0)
        {
            text = c.Name;
            if ((mode & ProfileButtonMode.Both) != 0)
            {
                text += "\nLv " + c.Level;
            }
        }
        // The tooltip is the name, or EmptyHeroText for an empty slot even when Empty is not set.
        bool clicked = GUI.Button(r, new GUIContent(text, c != null ? c.Name : EmptyHeroText));
        EmptyHeroText = "Empty";
        if (c != null)
        {
            // This darkens what is drawn after the button, the bars and the level label, on top of
            // any earlier darkening.
            if ((mode & ProfileButtonMode.DarkenedFG) != 0)
            {
                GUI.color = Dark(GUI.color);
            }
            // The bars are 4 high and inset 2 on each side; on a 44-high profile they run from
            // y+26 to y+30.
            DrawBars(c, new Rect(x + 2, y + ProfileImageHeight - 6, r.width - 4, 4));
            if ((mode & ProfileButtonMode.ShowLevelOnCharacter) != 0)
            {
                Label(x + 2, y + 2, "Lv " + c.Level);
            }
        }
        GUI.color = color;
        // A disabled profile still draws and shows its tooltip but reports no click.
        return clicked && enabled;
    }

    // A party member in the HUD: name, HP and MP; true when clicked.
    public static bool DrawBattleProfile(Character c, float x, float y, bool targetable, bool inBattle, bool enabled = true)
    {
        Rect r = new Rect(x, y, BattleProfileWidth, BattleProfileHeight);
        // An empty party slot is an empty box and never reports a click.
        if (c == null)
        {
            GUI.Box(r, string.Empty);
            return false;
        }
        Color color = GUI.color;
        if (!targetable || c.Status == CreatureStatus.Dead)
        {
            GUI.color = Dark(color);
        }
        if (c.Active)
        {
            // the selected (in battle: acting) hero is framed
            GUI.color = inBattle ? Color.yellow : Color.white;
            // The frame is the white texture, one pixel larger on every side and drawn before the
            // button, so only its border shows.
            GUI.DrawTexture(new Rect(x - 1, y - 1, r.width + 2, r.height + 2), White);
            // After the frame, the colour goes back to the same darkened or normal tint the test
            // above chose.
            GUI.color = targetable && c.Status != CreatureStatus.Dead ? color : Dark(color);
        }
        // The button has no text; the labels drawn over it show the name, HP and MP.
        bool clicked = GUI.Button(r, new GUIContent(string.Empty, c.Name));
        Label(x + 2, y + 1, c.Name);
        Label(x + 2, y + 15, "HP " + c.Stats.HP + "/" + c.Stats.MaxHP);
        Label(x + 2, y + 27, "MP " + c.Stats.MP + "/" + c.Stats.MaxMP);
        DrawBars(c, new Rect(x + 2, y + r.height - 5, r.width - 4, 4));
        GUI.color = color;
        // Dead or untargetable heroes are drawn but report no click.
        return clicked && targetable && enabled;
    }

    // HP (red) over MP (blue) in the given rect.
    private static void DrawBars(Character c, Rect r)
    {
        Color color = GUI.color;
        // Each bar gets half the height; 4 gives 2 pixels each.
        float h = r.height * 0.5f;
        GUI.color = new Color(0.8f, 0.1f, 0.1f, color.a);
        GUI.DrawTexture(new Rect(r.x, r.y, r.width * Fraction(c.Stats.HP, c.Stats.MaxHP), h), White);
        GUI.color = new Color(0.2f, 0.3f, 0.9f, color.a);
        GUI.DrawTexture(new Rect(r.x, r.y + h, r.width * Fraction(c.Stats.MP, c.Stats.MaxMP), h), White);
        GUI.color = color;
    }

    private static float Fraction(int value, int max)
    {
        // HP 30 of 40 gives 0.75, so a 76-wide bar is 57 wide. A max of 0 gives 0 rather than
        // dividing by zero; values below 0 or above max are clamped.
        return max > 0 ? Mathf.Clamp01((float)value / max) : 0f;
    }
}
