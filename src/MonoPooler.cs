/*
 * Keeps a stack of inactive clones of a prefab's T component and hands them out. When the stack is
 * empty it adds increaseSize more clones. Each new clone goes through OnInit and then
 * AddObjectToPool, so it is killed before it can be popped and revived. Dispose reaches only
 * objects still in the stack; objects already handed out are left alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonoPooler<T> : IDisposable where T : MonoPoolObject
{
    protected Stack<T> availableObjStack;
    protected int increaseSize;
    protected T objPrefab;

    public MonoPooler(GameObject go, int initialCount = 4, int increaseSize = 4)
    {
        objPrefab = go.GetComponent<T>();

        this.increaseSize = increaseSize;
        availableObjStack = new Stack<T>();

        // At least one clone is made, even when initialCount is zero or negative.
        PopulateObject(Mathf.Max(initialCount, 1));
    }

    public virtual void AddObjectToPool(T obj)
    {
        obj.OnKill();
        availableObjStack.Push(obj);
    }

    public virtual T NextAvailableObject(bool autoActive = true)
    {
        if (availableObjStack.Count == 0) {
            PopulateObject(increaseSize);
        }

        T obj = availableObjStack.Pop();
        obj.OnRevive(autoActive);

        return obj;
    }

    protected void PopulateObject(int count)
    {
        for (int i = 0; i < count; i++) {
            var obj = UnityEngine.Object.Instantiate<T>(objPrefab);
            obj.OnInit();
            AddObjectToPool(obj);
        }
    }

    public virtual void Dispose()
    {
        foreach (var obj in availableObjStack.ToArray()) {
            obj.OnDispose();
        }

        availableObjStack.Clear();
        availableObjStack = null;
        objPrefab = null;
    }
}
