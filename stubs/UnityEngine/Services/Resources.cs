// Stand-in for UnityEngine.Resources (no Unity on .NET): reads the resources folder (beside the build
// output, or GAME_RESOURCES_PATH). A TextAsset is a file, a sprite, texture or clip is a blank
// placeholder named after its path (the art is missing), and a GameObject or component is built from
// the view file <path>.prefab.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> blanks = new Dictionary<string, Object>();

        internal static string Folder
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_RESOURCES_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Resources") : path;
            }
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest { asset = Load<T>(path), isDone = true };
        }

        internal static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject view = Views.Asset(path);
                if (view == null || type == typeof(GameObject)) return view;
                return view.GetComponent(type);
            }
            if (type == typeof(TextAsset)) return LoadText(path);
            string key = type.Name + ":" + path;
            if (blanks.TryGetValue(key, out Object known) && known != null) return known;
            Object blank = Views.BlankAsset(type);
            if (blank != null) blank.name = Path.GetFileName(path);
            blanks[key] = blank;
            return blank;
        }

        static TextAsset LoadText(string path)
        {
            string full = Path.Combine(Folder, path);
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full) + ".";
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir)
                .Where(f => Path.GetFileName(f).StartsWith(stem, StringComparison.Ordinal) && !f.EndsWith(".prefab.json", StringComparison.Ordinal))
                .OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault();
            if (file == null) return null;
            return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
