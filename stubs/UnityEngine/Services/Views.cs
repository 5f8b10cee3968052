// Stand-in for Unity's prefabs (no Unity on .NET): builds a view — a small JSON file naming the
// objects, their components and serialized fields — into an asset GameObject that Instantiate copies
// into the scene. Serialized fields the view leaves unset get blank placeholders of their type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Views
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static List<Type> componentTypes;
        static int assemblyCount;

        sealed class Context
        {
            public GameObject root;
            public string label;
            public readonly List<KeyValuePair<Component, JObject>> components = new List<KeyValuePair<Component, JObject>>();
            // Fields the view sets to null on purpose stay null (a field left out gets a placeholder).
            public readonly HashSet<KeyValuePair<object, string>> setNull = new HashSet<KeyValuePair<object, string>>();
        }

        static Views() { EngineLoop.Resetting += assets.Clear; }

        public static GameObject Spawn(string resourcePath, Transform parent = null)
        {
            GameObject asset = Asset(resourcePath);
            if (asset == null)
            {
                Debug.LogError("No view at Resources/" + resourcePath + ".prefab.json");
                return null;
            }
            return (GameObject)Cloner.Clone(asset, parent, false, null, true);
        }

        public static GameObject Build(string json, Transform parent = null)
        {
            GameObject asset = BuildAsset(json, "view");
            var live = (GameObject)Cloner.Clone(asset, parent, false, null, true);
            Object.DestroyImmediate(asset);
            return live;
        }

        internal static GameObject Asset(string path)
        {
            if (assets.TryGetValue(path, out GameObject cached) && cached != null) return cached;
            string file = Path.Combine(Resources.Folder, path + ".prefab.json");
            if (!File.Exists(file)) return null;
            GameObject built = BuildAsset(File.ReadAllText(file), path);
            assets[path] = built;
            return built;
        }

        internal static Object BlankAsset(Type type)
        {
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type.IsAbstract) return null;
            try { return (Object)Activator.CreateInstance(type, true); }
            catch (Exception) { return null; }
        }

        static GameObject BuildAsset(string json, string label)
        {
            bool wasBuilding = EngineLoop.buildingAsset;
            EngineLoop.buildingAsset = true;
            try
            {
                var context = new Context { label = label };
                context.root = Node(JsonConvert.DeserializeObject<JObject>(json, UnityContract.Settings), null, context);
                foreach (KeyValuePair<Component, JObject> entry in context.components)
                {
                    if (entry.Value == null) continue;
                    foreach (JProperty p in entry.Value.Properties())
                    {
                        if (p.Value.Type == JTokenType.Null) context.setNull.Add(new KeyValuePair<object, string>(entry.Key, p.Name));
                        SetMember(entry.Key, p.Name, p.Value, context);
                    }
                }
                foreach (MonoBehaviour b in context.root.GetComponentsInChildren<MonoBehaviour>(true).ToList()) Fill(b, 0, context);
                return context.root;
            }
            finally { EngineLoop.buildingAsset = wasBuilding; }
        }

        static GameObject Node(JObject node, Transform parent, Context context)
        {
            var go = new GameObject((string)node["name"] ?? "GameObject");
            if (node["tag"] != null) go.tag = (string)node["tag"];
            if (node["active"] != null) go.activeSelfState = (bool)node["active"];
            go.transform.SetParent(parent, false);
            var listed = new List<Component>();
            foreach (JObject spec in (node["components"] as JArray ?? new JArray()).OfType<JObject>())
            {
                Type type = ComponentType((string)spec["type"]);
                if (type == null)
                {
                    Debug.LogError(context.label + ": unknown component type " + spec["type"]);
                    continue;
                }
                Component c = go.components.FirstOrDefault(x => x.GetType() == type && !listed.Contains(x)) ?? go.AddComponent(type);
                listed.Add(c);
                if (spec["enabled"] != null && c is Behaviour b) b.enabled = (bool)spec["enabled"];
                context.components.Add(new KeyValuePair<Component, JObject>(c, spec["fields"] as JObject));
            }
            foreach (JObject child in (node["children"] as JArray ?? new JArray()).OfType<JObject>()) Node(child, go.transform, context);
            return go;
        }

        static void SetMember(object target, string name, JToken value, Context context)
        {
            try
            {
                if (value is JArray calls && Member(target, name) is Events.UnityEvent onEvent)
                {
                    foreach (string call in calls.Values<string>()) Persistent(onEvent, call, context);
                    return;
                }
                for (Type t = target.GetType(); t != null; t = t.BaseType)
                {
                    FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                    if (f == null || f.IsStatic) continue;
                    f.SetValue(target, Convert(value, f.FieldType, context));
                    return;
                }
                PropertyInfo p = target.GetType().GetProperties(Members).FirstOrDefault(x => x.Name == name && x.CanWrite && x.GetIndexParameters().Length == 0);
                if (p != null) p.SetValue(target, Convert(value, p.PropertyType, context));
                else Debug.LogWarning(context.label + ": " + target.GetType().Name + " has no field " + name);
            }
            catch (Exception e)
            {
                Debug.LogError(context.label + ": cannot set " + target.GetType().Name + "." + name + ": " + (e.InnerException ?? e).Message);
            }
        }

        static object Member(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(target);
                PropertyInfo p = t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(target);
            }
            return null;
        }

        // A persistent call is written "path#Component.Method": the method of that component on the
        // object at that path of the view ("" for the root).
        static void Persistent(Events.UnityEvent onEvent, string call, Context context)
        {
            int hash = call.IndexOf('#'), dot = call.LastIndexOf('.');
            var target = (Component)Reference(call.Substring(0, hash), ComponentType(call.Substring(hash + 1, dot - hash - 1)), context);
            if (target != null) onEvent.persistent.Add(new KeyValuePair<Component, string>(target, call.Substring(dot + 1)));
        }

        static object Convert(JToken token, Type type, Context context)
        {
            if (token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) return Reference((string)token, type, context);
            Type element = UnityContract.ElementType(type);
            if (element != null && (token is JArray || token.Type == JTokenType.Integer))
            {
                var array = token as JArray;
                Array items = Array.CreateInstance(element, array?.Count ?? (int)token);
                for (int i = 0; array != null && i < array.Count; i++) items.SetValue(Convert(array[i], element, context), i);
                return type.IsArray ? items : Activator.CreateInstance(type, items);
            }
            if (token is JObject obj && type.Assembly != engine && !type.IsPrimitive && type != typeof(string))
            {
                object value = Activator.CreateInstance(type, true);
                foreach (JProperty p in obj.Properties()) SetMember(value, p.Name, p.Value, context);
                return value;
            }
            return token.ToObject(type, UnityContract.Serializer);
        }

        static Object Reference(string path, Type type, Context context)
        {
            bool sceneLink = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (path.StartsWith("@") || !sceneLink) return Resources.Load(path.TrimStart('@'), type);
            Transform t = path == "" || path == "." ? context.root.transform : context.root.transform.Find(path);
            Object found = t == null ? null : type == typeof(GameObject) ? t.gameObject : (Object)t.gameObject.GetComponent(type);
            if (found == null) Debug.LogWarning(context.label + ": no " + type.Name + " at " + path);
            return found;
        }

        static void Fill(object target, int depth, Context context)
        {
            if (target.GetType().Assembly == engine) return;
            GameObject owner = ((Component)target).gameObject;
            foreach (FieldInfo f in UnityContract.Fields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == engine || !UnityContract.IsSerializedField(f)) continue;
                if (context.setNull.Contains(new KeyValuePair<object, string>(target, f.Name))) continue;
                Type type = f.FieldType;
                object value = f.GetValue(target);
                Type element = UnityContract.ElementType(type);
                if (typeof(Object).IsAssignableFrom(type))
                {
                    if (ReferenceEquals(value, null)) f.SetValue(target, Placeholder(type, f.Name, owner, depth, context));
                }
                else if (element != null)
                {
                    if (value == null) f.SetValue(target, value = UnityContract.Blank(type));
                    var list = (IList)value;
                    if (typeof(Object).IsAssignableFrom(element))
                        for (int i = 0; i < list.Count; i++)
                            if (ReferenceEquals(list[i], null)) list[i] = Placeholder(element, f.Name + i, owner, depth, context);
                }
                else if (value == null && BlankByDefault(type)) f.SetValue(target, UnityContract.Blank(type));
            }
        }

        static bool BlankByDefault(Type type)
        {
            if (type == typeof(string)) return true;
            if (!type.IsClass || typeof(Delegate).IsAssignableFrom(type) || (type.Namespace ?? "").StartsWith("System")) return false;
            return type.Assembly == engine || type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>
        /// A missing GameObject or component reference becomes a new child object of the owner
        /// carrying that component, itself filled down to two nested levels, whereas Unity leaves
        /// such a reference null.
        /// </summary>
        static Object Placeholder(Type type, string name, GameObject owner, int depth, Context context)
        {
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                Object asset = BlankAsset(type);
                if (asset != null) asset.name = name;
                return asset;
            }
            if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            if (type == typeof(GameObject)) return go;
            if (type.IsInstanceOfType(go.transform)) return go.transform;
            Component c = go.AddComponent(type);
            if (depth < 2) Fill(c, depth + 1, context);
            return c;
        }

        static Type ComponentType(string name)
        {
            if (name == null) return null;
            if (types.TryGetValue(name, out Type found)) return found;
            found = FindType(name);
            while (found == null && LoadReferences()) found = FindType(name);
            if (found != null) types[name] = found;
            return found;
        }

        static Type FindType(string name)
        {
            Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
            if (componentTypes == null || loaded.Length != assemblyCount)
            {
                assemblyCount = loaded.Length;
                componentTypes = loaded.Where(UsesEngine).SelectMany(TypesOf).Where(t => typeof(Component).IsAssignableFrom(t)).ToList();
            }
            return componentTypes.FirstOrDefault(t => t.FullName == name)
                ?? componentTypes.Where(t => t.Name == name).OrderBy(Rank).FirstOrDefault();
        }

        static int Rank(Type t)
        {
            if (t.Assembly != engine) return 0;
            return (t.Namespace ?? "").StartsWith("UnityEngine") ? 1 : 2;
        }

        static bool UsesEngine(Assembly a)
        {
            return a == engine || a.GetReferencedAssemblies().Any(n => n.Name == engine.GetName().Name);
        }

        static IEnumerable<Type> TypesOf(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        static bool LoadReferences()
        {
            bool any = false;
            var names = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(UsesEngine).ToList())
                foreach (AssemblyName n in a.GetReferencedAssemblies())
                {
                    if (names.Contains(n.Name) || n.Name.StartsWith("System") || n.Name.StartsWith("Microsoft")) continue;
                    names.Add(n.Name);
                    try { Assembly.Load(n); any = true; }
                    catch (Exception) { }
                }
            return any;
        }
    }
}
