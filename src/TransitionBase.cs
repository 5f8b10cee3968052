using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A full-screen transition. OnEnter covers the screen and then calls OnEnterCallback; OnExit
/// uncovers it and then calls OnExitCallback, which usually ends with DestroySelf. Initialize keeps
/// it through scene loads, so the exit still plays when the covered screen changes scene.
/// </summary>
public abstract class TransitionBase : MonoBehaviour
{
    public Action<TransitionBase> OnEnterCallback;
    public Action<TransitionBase> OnExitCallback;

    protected Sequence tweener;

    public virtual void Initialize()
    {
        DontDestroyOnLoad(gameObject);
    }

    public abstract void OnEnter();

    public abstract void OnExit();

    protected virtual void OnEnterComplete()
    {
        if (null != OnEnterCallback)
        {
            OnEnterCallback(this);
        }
    }

    protected virtual void OnExitComplete()
    {
        SetActive(false);
        if (null != OnExitCallback)
        {
            OnExitCallback(this);
        }
    }

    public void KillTween()
    {
        if (null != tweener)
        {
            tweener.Kill();
            tweener = null;
        }
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    public void DestroySelf()
    {
        KillTween();
        Destroy(gameObject);
    }

    protected virtual void OnDestroy()
    {
        KillTween();
    }
}
