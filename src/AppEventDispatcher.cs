using System;
using System.Collections.Generic;

/// <summary>
/// Routes events by name. A listener gets an event only when the event's runtime type is its T, so
/// one registered with AppEvent gets every event of that name and one with AppEvent&lt;bool&gt; only
/// those carrying a bool. Removal compares method and target, so a new delegate for the same handler
/// removes it.
/// </summary>
public class AppEventDispatcher
{
    class Listener
    {
        public Delegate handler;
        public Action<AppEvent> invoke;
        public bool removed;
    }

    Dictionary<string, List<Listener>> listeners = new Dictionary<string, List<Listener>>();

    /// <summary>
    /// A listener added with once is removed when it first gets an event.
    /// </summary>
    public void AddEventListener<T>(string type, Action<T> listener, bool once = false) where T : AppEvent
    {
        // Adding the same handler again changes nothing, so it is still called once.
        if (listener == null || IndexOf(type, listener) >= 0)
            return;

        List<Listener> list;
        if (!listeners.TryGetValue(type, out list))
        {
            list = new List<Listener>();
            listeners.Add(type, list);
        }
        var entry = new Listener { handler = listener };
        entry.invoke = e =>
        {
            if (e is T)
            {
                if (once)
                    RemoveEventListener(type, listener);
                listener((T)e);
            }
        };
        list.Add(entry);
    }

    public void RemoveEventListener<T>(string type, Action<T> listener) where T : AppEvent
    {
        int index = IndexOf(type, listener);
        if (index >= 0)
        {
            var list = listeners[type];
            // Marked as well, so a dispatch already running skips it.
            list[index].removed = true;
            list.RemoveAt(index);
        }
    }

    int IndexOf(string type, Delegate listener)
    {
        List<Listener> list;
        if (listener == null || type == null || !listeners.TryGetValue(type, out list))
            return -1;
        return list.FindIndex(x => x.handler.Method == listener.Method && ReferenceEquals(x.handler.Target, listener.Target));
    }

    public void DispatchEvent(string type)
    {
        DispatchEvent(new AppEvent(type));
    }

    public void DispatchEvent<T>(T appEvent) where T : AppEvent
    {
        List<Listener> list;
        if (appEvent == null || appEvent.type == null || !listeners.TryGetValue(appEvent.type, out list))
            return;

        // Runs over a copy, so listeners may add or remove listeners meanwhile; one added now waits
        // for the next dispatch and one removed now is not called.
        foreach (var listener in list.ToArray())
        {
            if (!listener.removed)
                listener.invoke(appEvent);
        }
    }

    public void DispatchEventWith<T>(string type, T data)
    {
        DispatchEvent(new AppEvent<T>(type, data));
    }
}
