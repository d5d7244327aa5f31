// The host example: does the Unity player's part. Loads scene "Main", then runs one command a line
// (from the script file given, or standard input) at 30 frames a simulated second, printing what the last frame shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        // Scene names given to Player.LoadScene are the ones Scenes.Load knows, such as "Main".
        Player.SceneLoader = Scenes.Load;
        Player.Reset();
        Player.LoadScene("Main");
        // One frame runs before any command, so the first command and the first print see a drawn
        // frame.
        Player.RunFrame();
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        string line;
        // Reading stops at the end of input, or as soon as the player asks to quit, even if lines
        // are left.
        while (!Player.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines that start with '#' are skipped and not echoed.
            if (line.Length == 0 || line[0] == '#') continue;
            Console.WriteLine("> " + line);
            try
            {
                Run(line);
                // After each command the frame is printed: "screen" lists every control, and any
                // other command lists only the controls that show text.
                Print(line == "screen");
            }
            catch (Exception e)
            {
                // A failing command prints its message, and the loop goes on with the next line.
                // Failures include an unknown name, a bad number or a control that isn't found.
                Console.WriteLine("! " + e.Message);
            }
        }
        return 0;
    }

    static void Run(string line)
    {
        // The line is trimmed and not empty, so w holds at least the command word.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // rest is everything after the command word, trimmed: "click Save Game 2" gives "Save Game
        // 2".
        string rest = line.Substring(w[0].Length).Trim();
        switch (w[0])
        {
            case "click":
                int n = 1;
                // A trailing integer picks the nth match, but only when there are two or more
                // words after the command. "click Save Game 2" gives n 2 and rest "Save Game",
                // while "click 2" looks for a control named "2". The else branch is needed because
                // a failed TryParse sets n to 0.
                if (w.Length > 2 && int.TryParse(w[w.Length - 1], out n)) rest = rest.Substring(0, rest.LastIndexOf(' '));
                else n = 1;
                Player.ClickControl(Player.Find(rest, n) ?? throw new ArgumentException("No control " + rest));
                break;
            case "clickat": Player.Click(At(w)); break;
            case "rclickat": Player.Click(At(w), 1); break;
            case "dclickat": Player.DoubleClick(At(w)); break;
            case "hover": Player.Hover(At(w)); break;
            // Key names match KeyCode members case-insensitively, so "key escape" works.
            case "key": Player.Key(Enum.Parse<KeyCode>(w[1], true)); break;
            case "type": Player.Type(rest); break;
            case "slider": Player.SetSlider(int.Parse(w[1]), F(w[2])); break;
            case "wait": Player.RunFor(F(w[1])); break;
            case "screen": break;
            default: throw new ArgumentException("Unknown command " + w[0]);
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    static Vector2 At(string[] w) { return new Vector2(F(w[1]), F(w[2])); }

    static TextureAtlas[] s_atlases;

    // The atlas entry a drawn sprite shows: the game's atlases (Resources files whose root is an atlas type) by texture and uv.
    static string Sprite(GUIControl c)
    {
        // The atlas scan runs once, on the first sprite lookup, and its result is kept in
        // s_atlases.
        if (s_atlases == null)
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            s_atlases = Directory.GetFiles(root, "*.xml", SearchOption.AllDirectories).Where(f =>
            {
                using XmlReader r = XmlReader.Create(f);
                // Only XML files whose root element name ends in "TextureAtlas" are kept. Each is
                // loaded by its path under Resources with no extension and with forward slashes,
                // so Resources/UI/Icons.xml becomes "UI/Icons".
                return r.MoveToContent() == XmlNodeType.Element && r.LocalName.EndsWith("TextureAtlas");
            }).Select(f => Resources.Load<TextureAtlas>(Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/'))).ToArray();
        }
        // An entry must match both the texture name and the exact uv rect, and the first match
        // wins. With no match the result is null, and Print falls back to the texture name and uv.
        return s_atlases.Where(a => a != null && a.Texture != null && a.Texture.name == c.TextureName && a.Entries != null)
            .SelectMany(a => a.Entries).FirstOrDefault(e => e.UvRect == c.UV)?.Name;
    }

    // The texts of the last frame, one a line with its rect; with all, every control.
    static void Print(bool all)
    {
        foreach (GUIControl c in Player.Controls)
        {
            bool text = !string.IsNullOrEmpty(c.Text) || !string.IsNullOrEmpty(c.Tooltip);
            // Without all, a control is skipped if it has neither text nor tooltip, or if its kind
            // is HorizontalSlider or any kind after it in the enum.
            if (!all && (!text || c.Kind >= GUIControlKind.HorizontalSlider)) continue;
            Rect r = c.Rect;
            string s = string.Format(CultureInfo.InvariantCulture, "  {0,-12} [{1} {2} {3} {4}] {5}", c.Kind, r.x, r.y, r.width, r.height, c.Text?.Replace("\n", "\\n"));
            if (!string.IsNullOrEmpty(c.Tooltip)) s += " (" + c.Tooltip + ")";
            if (all && c.TextureName != null) s += Sprite(c) is string e ? " sprite " + e : string.Format(CultureInfo.InvariantCulture, " texture {0} uv [{1} {2} {3} {4}]", c.TextureName, c.UV.x, c.UV.y, c.UV.width, c.UV.height);
            // A value is shown for toggles and for the kinds from HorizontalSlider to
            // HorizontalScrollbar in enum order.
            if (all && (c.Kind == GUIControlKind.Toggle || c.Kind >= GUIControlKind.HorizontalSlider && c.Kind <= GUIControlKind.HorizontalScrollbar)) s += " = " + c.Value.ToString(CultureInfo.InvariantCulture);
            Console.WriteLine(s);
        }
    }
}
