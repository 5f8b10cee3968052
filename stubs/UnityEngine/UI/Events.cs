// Stand-in for UnityEngine.Events (no Unity on .NET): UnityEvent really calls its listeners, in the
// order they were added; a listener added or removed during Invoke takes effect from the next Invoke.
// A UnityEvent also keeps the persistent calls a view gives it (a method of a component, by name, with
// at most one constant argument written "Method(arg)"), which RemoveAllListeners leaves and
// Instantiate copies, as Unity does.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void RemoveAllListeners() { listeners.Clear(); }

        internal readonly List<KeyValuePair<Component, string>> persistent = new List<KeyValuePair<Component, string>>();

        public void Invoke()
        {
            foreach (KeyValuePair<Component, string> call in persistent.ToArray())
            {
                if (call.Key == null) continue;
                int open = call.Value.IndexOf('(');
                string name = open < 0 ? call.Value : call.Value.Substring(0, open);
                MethodInfo m = open < 0 ? GameObject.FindMessageMethod(call.Key.GetType(), name, null)
                    : call.Key.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 1);
                if (m == null) continue;
                m.Invoke(call.Key, open < 0 ? null : new[] { System.Convert.ChangeType(call.Value.Substring(open + 1).TrimEnd(')'), m.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) });
            }
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}
