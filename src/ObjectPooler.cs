/*
 * Generic pool for plain classes that hands creation and cleanup to an IObjectBuilder. Get pops a
 * stored item or builds a new one, then resets it. Put recycles an item before storing it. Clear
 * drops stored items without calling the builder.
 */
using System;
using System.Collections.Generic;

public interface IObjectBuilder <T>
{
    T BuildItem();
    void ResetItem(T item);
    void RecycleItem(T item);
}

public class ObjectPooler<T> : IDisposable where T : class
{
    protected IObjectBuilder<T> builder;
    protected Stack<T> pooler = new Stack<T>();

    public ObjectPooler(IObjectBuilder<T> builder)
    {
        this.builder = builder;
    }

    public virtual T Get()
    {
        T t = null;

        if (pooler.Count > 0) {
            t = pooler.Pop();
        }
        else
        {
            t = builder.BuildItem();
        }

        // Reset runs on both reused and newly built items.
        builder.ResetItem(t);
        return t;
    }

    public virtual void Put(T item)
    {
        builder.RecycleItem(item);
        pooler.Push(item);
    }

    public virtual void Clear()
    {
        pooler.Clear();
    }

    public virtual void Dispose()
    {
        Clear();

        pooler = null;
        builder = null;
    }
}
