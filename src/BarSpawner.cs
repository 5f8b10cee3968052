/*
 * Hands out and takes back Bar instances through a MonoPooler built from a prefab. Initialize must
 * run before any Spawn or Return call, and again after Deinitialize, which disposes the pooler and
 * drops both it and the parent. Each spawned bar is re-parented under the current parentTransform.
 */
using UnityEngine;

public class BarSpawner : MonoBehaviour
{
    [SerializeField]
    protected GameObject barPrefab;

    public RectTransform parentTransform;

    protected MonoPooler<Bar> barsPooler;

    public void Initialize()
    {
        barsPooler = new MonoPooler<Bar>(barPrefab, 4, 4);
    }

    public void Deinitialize()
    {
        barsPooler.Dispose();
        barsPooler = null;
        parentTransform = null;
    }

    public void SetParent(RectTransform transform)
    {
        this.parentTransform = transform;
    }

    /// <summary>
    /// The parent is read at spawn time, so SetParent affects only bars spawned after it.
    /// </summary>
    public Bar Spawn()
    {
        Bar bar = barsPooler.NextAvailableObject(true);
        bar.SetParent(parentTransform);
        return bar;
    }

    public Bar[] Spawn(int count)
    {
        // A count of zero returns an empty array; a negative count makes the array allocation
        // throw.
        Bar[] bars = new Bar[count];
        for (int i = 0; i < count; i++)
        {
            bars[i] = Spawn();
        }
        return bars;
    }

    /// <summary>
    /// All three Return overloads hand each bar back with AddObjectToPool.
    /// </summary>
    public void Return(Bar bar)
    {
        barsPooler.AddObjectToPool(bar);
    }

    public void Return(Bar[] bars)
    {
        foreach (Bar bar in bars)
        {
            barsPooler.AddObjectToPool(bar);
        }
    }

    public void Return(System.Collections.Generic.List<Bar> bars)
    {
        foreach (Bar bar in bars)
        {
            barsPooler.AddObjectToPool(bar);
        }
    }
}
