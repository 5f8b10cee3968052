// Stand-in for UnityEngine.SceneManagement (no Unity on .NET): scenes are not files here; the host
// registers each scene's builder by name. Loading one destroys the scene's root objects (those marked
// DontDestroyOnLoad stay) and runs the builder; loadedScenes lists every scene loaded since the reset.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active = "";
        public static readonly List<string> loadedScenes = new List<string>();

        static SceneManager()
        {
            EngineLoop.Resetting += () =>
            {
                active = "";
                loadedScenes.Clear();
            };
        }

        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        public static Scene GetActiveScene() { return new Scene { name = active }; }

        public static void LoadScene(string sceneName)
        {
            if (!Known(sceneName)) return;
            foreach (GameObject root in GameObject.SceneRoots().Where(g => !g.dontDestroyOnLoad).ToList()) Object.DestroyImmediate(root);
            active = sceneName;
            loadedScenes.Add(sceneName);
            builders[sceneName]();
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Known(sceneName)) return null;
            var operation = new AsyncOperation();
            EngineLoop.Later(() =>
            {
                try { LoadScene(sceneName); }
                finally { operation.isDone = true; }
            });
            return operation;
        }

        static bool Known(string sceneName)
        {
            if (sceneName != null && builders.ContainsKey(sceneName)) return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered by the host");
            return false;
        }
    }
}
