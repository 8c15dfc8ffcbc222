// Part of the stand-in for the Unity engine: level loads and opened URLs are recorded and logged.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        public static List<string> OpenedURLs = new List<string>();
        public static List<string> LoadedLevels = new List<string>();

        // the index of the level loaded last (the first level, 0, at the start)
        public static int loadedLevel { get; private set; }

        public static void LoadLevel(int index)
        {
            loadedLevel = index;
            LoadLevel(index.ToString());
        }

        public static void LoadLevel(string name)
        {
            LoadedLevels.Add(name);
            Debug.Log("LoadLevel " + name);
        }

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("OpenURL " + url);
        }

        internal static void ResetState()
        {
            OpenedURLs.Clear();
            LoadedLevels.Clear();
            loadedLevel = 0;
        }
    }
}
