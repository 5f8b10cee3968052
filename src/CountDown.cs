/*
 * Counts down whole seconds on a MonoBehaviour driven by Update. Elapsed frame time accumulates,
 * and every full second lowers Remainingime by one and raises OnTick with the new value.
 * StartCountDown(time) resets all state and ticks at once with the starting value. Pause, resume,
 * stop and AppendTime only change flags or the remaining time between frames.
 */
using UnityEngine;
using System;

public class CountDown : MonoBehaviour
{
    public Action<double> OnTick;

    private double elapsedTime;

    public bool IsRunning
    {
        get;
        protected set;
    }

    public bool IsPaused
    {
        get;
        protected set;
    }

    public double Remainingime
    {
        get;
        protected set;
    }

    void OnDestroy()
    {
        OnTick = null;
    }

    public void StartCountDown(double time, bool autoRun = true)
    {
        Remainingime = time;
        elapsedTime = 0;
        IsRunning = autoRun;
        IsPaused = false;

        Callback();
    }

    public void StartCountDown()
    {
        IsPaused = false;
        if (!IsRunning)
        {
            IsRunning = true;
            Callback();
        }
    }

    public void StopCountDown()
    {
        IsRunning = false;
        IsPaused = false;
        // Keeps Remainingime, so the parameterless StartCountDown continues from where it stopped.
        elapsedTime = 0;
    }

    public void ResumeCountDown()
    {
        if (!IsPaused)
            return;

        IsPaused = false;
    }

    public void PauseCountDown()
    {
        if (IsPaused)
            return;

        IsPaused = true;
    }

    public void AppendTime(double time)
    {
        // If the count has reached zero while IsRunning is still true, adding time makes Update
        // resume ticking.
        Remainingime += time;
    }

    void Update()
    {
        if (IsRunning && !IsPaused && Remainingime > 0)
        {
            elapsedTime += Time.deltaTime;
            //count from seconds, the elapsedTime is in seconds
            while (elapsedTime >= 1)
            {
                elapsedTime -= 1;
                Remainingime -= 1;
                if (Remainingime < 0)
                {
                    Remainingime = 0;
                }

                Callback();
                if (Remainingime <= 0)
                {
                    break;
                }
            }
        }
    }

    private void Callback()
    {
        if (OnTick != null)
        {
            OnTick(Remainingime);
        }
    }
}
