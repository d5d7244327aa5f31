// Stands in for Unity: Screen, a 320x240 window unless the game sets another resolution.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        static int s_width = 320, s_height = 240;

        public static int width { get { return s_width; } }
        public static int height { get { return s_height; } }
        public static bool fullScreen { get; set; }
        // In a window: the desktop's resolution (the largest of resolutions), as in Unity.
        public static Resolution currentResolution { get { return fullScreen ? new Resolution { width = s_width, height = s_height, refreshRate = 60 } : resolutions[3]; } }
        public static Resolution[] resolutions
        {
            get
            {
                int[] sizes = { 320, 240, 640, 480, 960, 720, 1280, 960 };
                var r = new Resolution[sizes.Length / 2];
                for (int i = 0; i < r.Length; ++i) r[i] = new Resolution { width = sizes[2 * i], height = sizes[2 * i + 1], refreshRate = 60 };
                return r;
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_width = width;
            s_height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset() { SetResolution(320, 240, false); }
    }
}
