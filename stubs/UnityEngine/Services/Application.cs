// Stand-in for UnityEngine's Application, Screen and Handheld (no Unity on .NET): the game runs as on
// an Android phone; the save folder comes from GAME_DATA_PATH; OpenURL, Quit and Vibrate are recorded.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static readonly List<string> openedUrls = new List<string>();
        public static bool quitRequested;

        static Application()
        {
            EngineLoop.Resetting += () =>
            {
                openedUrls.Clear();
                quitRequested = false;
                internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            };
        }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>
        /// Fixed here; Unity returns the version set in the player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "save");
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url) { openedUrls.Add(url); }

        public static void Quit() { quitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here; Unity's Screen.width and height are read-only and report the display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Handheld
    {
        public static int vibrations;

        static Handheld() { EngineLoop.Resetting += () => vibrations = 0; }

        public static void Vibrate() { vibrations++; }
    }
}
