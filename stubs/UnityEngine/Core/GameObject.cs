// Stand-in for UnityEngine.GameObject (no Unity on .NET): the object model of a scene — components,
// active state, Find by name or path, and SendMessage/BroadcastMessage by method name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfState = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;
        Transform transformComponent;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = EngineLoop.buildingAsset;
            live.Add(this);
            // Every object starts with a RectTransform here, so a test for one succeeds on any
            // object, while Unity gives a new object a plain Transform.
            transformComponent = new RectTransform();
            Attach(transformComponent);
            foreach (Type t in components) AddComponent(t);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return live.Where(g => !g.isDestroyed && !g.isAsset).ToList();
        }

        internal static IEnumerable<GameObject> SceneRoots()
        {
            return SceneObjects().Where(g => g.transform.parent == null);
        }

        internal static void Forget(GameObject go) { live.Remove(go); }

        internal static void ForgetAll() { live.Clear(); }

        public Transform transform { get { return transformComponent; } }

        public GameObject gameObject { get { return this; } }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf { get { return activeSelfState; } }

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || !activeSelfState) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// As in Component, any string is compared as it stands, while Unity reports an error for
        /// an undefined tag.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (activeSelfState == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfState = value;
            if (activeInHierarchy != wasActive) EngineLoop.ActiveChanged(this, !wasActive);
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            if (c is Transform t)
            {
                if (transformComponent != null && transformComponent != t)
                {
                    t.CopyFrom(transformComponent);
                    components.Remove(transformComponent);
                }
                transformComponent = t;
                components.Insert(0, t);
                return;
            }
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(transformComponent)) return transformComponent;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            EngineLoop.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => !c.isDestroyed && c.GetType().Name == type);
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.isDestroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public Component GetComponentInChildren(Type type)
        {
            return Walk(this, false).SelectMany(g => g.components).FirstOrDefault(c => !c.isDestroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Walk(this, includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too, while Unity's overload without includeInactive
            // matches only components on active objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>()
        {
            var found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.isAsset) yield break;
            if (!includeInactive && go.isAsset && !go.activeSelf) yield break;
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject g in Walk(child.gameObject, includeInactive))
                    yield return g;
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string rootName = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject root in SceneRoots())
            {
                if (slash < 0)
                {
                    // This compares the name as given, so "/Hand" with no later slash finds
                    // nothing here, while Unity finds the root object named Hand.
                    GameObject hit = Walk(root, false).FirstOrDefault(g => g.name == name);
                    if (hit != null) return hit;
                }
                else if (root.name == rootName && root.activeInHierarchy)
                {
                    Transform t = root.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (GameObject go in Walk(this, false).ToList()) any |= Deliver(go, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        static bool Deliver(GameObject go, string methodName, object value)
        {
            bool any = false;
            foreach (Component c in go.components.ToList())
            {
                if (c.isDestroyed || !(c is MonoBehaviour)) continue;
                MethodInfo m = FindMessageMethod(c.GetType(), methodName, value);
                if (m == null) continue;
                any = true;
                object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
                if (result is System.Collections.IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
            }
            return any;
        }

        internal static MethodInfo FindMessageMethod(Type type, string methodName, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != methodName) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) return m;
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        return m;
                }
            }
            return null;
        }
    }
}
