/*
 * Combines conditions and actions into a trigger for context type T. CheckForTrigger runs the
 * actions only when enabled and when at least one condition passes. The condition loop stops
 * evaluating once one passes, so later conditions are skipped. RemoveAll clears both lists and
 * keeps the object usable. Dispose nulls them, after which any method that iterates the lists
 * throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TriggerObject<T> : IDisposable where T : TriggerBaseContext
{
    protected List<TriggerBaseCondition> conditions;
    protected List<TriggerBaseAction> actions;

    protected bool isEnabled;

    public TriggerObject()
    {
        conditions = new List<TriggerBaseCondition>();
        actions = new List<TriggerBaseAction>();
        isEnabled = true;
    }

    //添加条件类
    public void AddConditions(params TriggerBaseCondition[] conditions)
    {
        this.conditions.AddRange(conditions);
    }

    //添加执行行为
    public void AddActions(params TriggerBaseAction[] actions)
    {
        this.actions.AddRange(actions);
    }

    public void SetEnabled(bool enabled)
    {
        this.isEnabled = enabled;
    }

    //检测
    public void CheckForTrigger(T context)
    {
        if (Detect(context))
        {
            Done(context);
        }
    }

    /// <summary>
    /// Returns true if any condition passes, or false when the list is empty; unlike Detect it
    /// ignores isEnabled and does not check the list for null.
    /// </summary>
    public bool DetectAllConditions(T context)
    {
        bool ret = false;
        
        foreach (var condition in conditions)
        {
            ret = ret || condition.Detect(context);
        }

        return ret;
    }

    /// <summary>
    /// Runs every action regardless of isEnabled or any condition.
    /// </summary>
    public void DoAllActions(T context)
    {
        foreach (var action in actions)
        {
            action.Done(context);
        }
    }
    
    protected virtual bool Detect(T context)
    {
        if (!isEnabled)
            return false;

        bool ret = false;
        // Conditions is null after Dispose; this returns false instead of throwing.
        if (conditions == null)
        {
            return ret;
        }
        //条件之间满足或的逻辑
        foreach (var condition in conditions)
        {
            ret = ret || condition.Detect(context);
        }

        return ret;
    }

    protected virtual void Done(T context)
    {
        // Rechecked here so subclasses overriding Detect still cannot run actions while disabled.
        if (!isEnabled) { return; }

        foreach (var action in actions)
        {
            action.Done(context);
        }
    }

    /// <summary>
    /// Each item clears its own state before the lists are emptied, and conditions are cleared
    /// before actions.
    /// </summary>
    public virtual void RemoveAll()
    {
        foreach (var condition in conditions)
        {
            condition.RemoveAll();
        }

        conditions.Clear();

        foreach (var action in actions)
        {
            action.RemoveAll();
        }

        actions.Clear();
    }

    public virtual void Dispose()
    {
        foreach (var condition in conditions)
        {
            condition.Dispose();
        }

        conditions = null;

        foreach (var action in actions)
        {
            action.Dispose();
        }

        actions = null;
    }
}
