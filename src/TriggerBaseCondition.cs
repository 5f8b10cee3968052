/*
 * Base trigger condition; Detect returns true by default and the cleanup members do nothing.
 */
using System;

public class TriggerBaseCondition : IDisposable
{
    public virtual bool Detect (TriggerBaseContext ctx)
    {
        return true;
    }

    public virtual void RemoveAll() { }

    public virtual void Dispose() { }
}
