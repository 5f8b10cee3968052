using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action once after delay seconds of game time, on a hidden runner that outlives scene
/// loads. The action is dropped when its owner has been destroyed by then; with no owner it always
/// runs.
/// </summary>
public class Timer : MonoBehaviour
{
    private static Timer runner;

    public static void Schedule(float delay, Action action, MonoBehaviour owner = null)
    {
        if (runner == null)
        {
            var go = new GameObject("Timer");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<Timer>();
        }
        runner.StartCoroutine(Run(delay, action, owner, !ReferenceEquals(owner, null)));
    }

    private static IEnumerator Run(float delay, Action action, MonoBehaviour owner, bool hasOwner)
    {
        yield return new WaitForSeconds(delay);
        if (null != action && (!hasOwner || owner != null))
        {
            action();
        }
    }
}
