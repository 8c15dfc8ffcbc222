// Part of the stand-in for the Unity engine: screen state the host sets (SetResolutions is stand-in only).
namespace UnityEngine
{
    public static class Screen
    {
        static Resolution current;
        static Resolution[] list;

        static Screen() => ResetState();

        public static int width => current.width;
        public static int height => current.height;
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution => current;
        public static Resolution[] resolutions => list;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Takes effect at once and keeps the refresh rate, while Unity applies a resolution
            // change only after the current frame ends.
            current = new Resolution { width = width, height = height, refreshRate = current.refreshRate };
            fullScreen = fullscreen;
        }

        public static void SetResolutions(Resolution[] resolutions) => list = resolutions;

        internal static void ResetState()
        {
            current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
            list = new[] { current };
            fullScreen = true;
        }
    }
}
