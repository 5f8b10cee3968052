/*
 * Base trigger action; every member is an empty virtual for subclasses to override.
 */
using System;
using UnityEngine;

public class TriggerBaseAction : IDisposable
{
    public virtual void Done(TriggerBaseContext ctx) { }

    public virtual void RemoveAll() { }

    public virtual void Dispose() { }
}
