// Stands in for Unity: Application (levels through the host's scene loader, Quit, OpenURL) and RenderSettings.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static string persistentDataPath { get { return Player.s_dataPath; } }

        // Loads at the end of the frame, as Unity does.
        public static void LoadLevel(string name) { Player.s_pendingLevel = name; }
        public static void Quit() { Player.QuitRequested = true; }
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color ambientLight = Color.gray;
    }
}
