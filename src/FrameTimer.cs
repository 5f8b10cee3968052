/*
 * Fires a fixed-step callback every frameTime seconds of game time, plus a per-frame time
 * callback, while the timer is running, not paused and alive. Update feeds Time.deltaTime into the
 * virtual Advance, which subclasses may override. Leftover time carries between frames until Play
 * resets it.
 */
using UnityEngine;
using System;

public class FrameTimer : MonoBehaviour
{
    public Action<float> onFrameUpdated;  
    public Action<float, float> onTimeUpdated;

    private const float MinFrameTime = 0.01f;

    [SerializeField]
    protected bool isRunning = false;

    [SerializeField]
    protected bool isPaused = false;

    protected float elapsedTime = 0f;

    [SerializeField]
    protected float frameTime = 1f;

    /// <summary>
    /// Independent of running and paused, so SetAliveTo(false) freezes the timer without losing its
    /// play state.
    /// </summary>
    protected bool isAlive = true;

    public bool IsRunning
    {
        get
        {
            return isRunning;
        }
    }

    public bool IsPaused
    {
        get
        {
            return isPaused;
        }
    }

    public float FrameTime
    {
        get
        {
            return frameTime;
        }
    }

    protected virtual void OnDestroy()
    {
        onTimeUpdated = null;
        onFrameUpdated = null;
    }

    public void ChangeFrameTime(float frameTime)
    {
        this.frameTime = frameTime;
    }

    public void Play()
    {
        elapsedTime = 0f;
        isRunning = true;
        isPaused = false;
    }

    public void Stop()
    {
        isRunning = false;
        isPaused = false;
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void Resume()
    {
        isPaused = false;
    }

    public void SetAliveTo(bool isAlive)
    {
        this.isAlive = isAlive;
    }

    protected void Update()
    {
        Advance(Time.deltaTime);
    }
    
    protected virtual void Advance(float deltaTime)
    {
        if (!isAlive || !isRunning || isPaused || deltaTime <= 0f)
        {
            return;
        }

        elapsedTime += deltaTime;
        // Clamping to MinFrameTime keeps the loop finite when frameTime is zero or negative; with
        // frameTime 0.25 and 0.6 s elapsed, two steps fire and 0.1 s carries over.
        float actualTime = Mathf.Max(MinFrameTime, frameTime);

        while (elapsedTime >= actualTime)
        {
            elapsedTime -= actualTime;
            OnFrameUpdated();
        }

        OnTimeUpdated(deltaTime);
    }

    protected virtual void OnFrameUpdated()
    {
        if (onFrameUpdated != null)
        {
            // Passes the configured frameTime, not the clamped step.
            onFrameUpdated(frameTime);
        }
    }

    protected virtual void OnTimeUpdated(float deltaTime)
    {
        if (onTimeUpdated != null)
        {
            onTimeUpdated(deltaTime, frameTime);
        }
    }
}
