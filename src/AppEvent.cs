/// <summary>
/// Event objects passed through the dispatcher: the base holds a type string, and subclasses add a
/// payload that is a single value, an array, a list or a pair.
/// </summary>
public class AppEvent {
    /// <summary>
    /// The setter is protected, so only constructors in this hierarchy assign the type.
    /// </summary>
    public string type { get; protected set; }

    public AppEvent(string type) {
        this.type = type;
    }
}

public class AppEvent<T> : AppEvent {
    public T data { get; protected set; }

    public AppEvent(string type, T data = default(T)) : base(type) {
        this.data = data;
    }
}

public class AppArrayEvent<T> : AppEvent
{
    public T[]  data {get; protected set;}

    public AppArrayEvent(string type, T[]  data = null):base(type)
    {
        this.data = data;
    }
}

public class AppListEvent<T> : AppEvent
{
    public System.Collections.Generic.List<T> data {get; protected set;}

    public AppListEvent(string type, System.Collections.Generic.List<T>  data = null):base(type)
    {
        this.data = data;
    }
}

public class AppEvent<T, U> : AppEvent {
    public T first { get; protected set; }

    public U second { get; protected set; }

    /// <summary>
    /// Either value may be omitted and then stays at its type's default.
    /// </summary>
    public AppEvent(string type, T first = default(T), U second = default(U)) : base(type) {
        this.first = first;
        this.second = second;
    }
}
