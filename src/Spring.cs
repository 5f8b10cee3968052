using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A damped harmonic spring pulling its current value toward its end value: acceleration is
/// tension * (end - current) - friction * velocity. Advance integrates it with fixed 1 ms RK4 steps;
/// the spring rests once both its speed and its distance from the end are within 0.005, and then
/// sits exactly on the end value.
/// </summary>
public class Spring
{
    const double SOLVER_TIMESTEP = 0.001;
    // Longer frames are cut to this, so a stall does not make the spring jump.
    const double MAX_DELTA_TIME = 0.064;
    const double REST_SPEED_THRESHOLD = 0.005;
    const double REST_DISPLACEMENT_THRESHOLD = 0.005;

    private SpringConfig springConfig;
    private double currentValue;
    private double endValue;
    private double velocity;
    private double timeAccumulator;
    private bool wasAtRest = true;
    private List<SpringListener> listeners = new List<SpringListener>();

    public Spring(SpringConfig config)
    {
        SetSpringConfig(config);
    }

    public void SetSpringConfig(SpringConfig config)
    {
        springConfig = config ?? SpringConfig.DEFAULT;
    }

    public void AddListener(SpringListener listener)
    {
        if (null != listener && !listeners.Contains(listener))
        {
            listeners.Add(listener);
        }
    }

    public void RemoveAllListeners()
    {
        listeners.Clear();
    }

    public float GetCurrentValue()
    {
        return (float)currentValue;
    }

    /// <summary>
    /// Jumps to currentValue (at rest there when setAtRest) and then springs toward endValue.
    /// </summary>
    public void SetCurrentAndEndValue(float currentValue, float endValue, bool setAtRest = true)
    {
        SetCurrentValue(currentValue, setAtRest);
        SetEndValue(endValue);
    }

    public void SetCurrentValue(float value, bool setAtRest = true)
    {
        currentValue = value;
        timeAccumulator = 0;
        NotifyUpdate();
        if (setAtRest)
        {
            SetAtRest();
        }
    }

    public void SetEndValue(float value)
    {
        if (endValue == value && IsAtRest())
        {
            return;
        }
        endValue = value;
        foreach (var listener in listeners.ToArray())
        {
            listener.OnSpringEndStateChange(this);
        }
    }

    /// <summary>
    /// Stops where it is: the end value becomes the current value.
    /// </summary>
    public void SetAtRest()
    {
        endValue = currentValue;
        velocity = 0;
    }

    /// <summary>
    /// Stops on the end value at once.
    /// </summary>
    public void SetAtRestToEnd()
    {
        currentValue = endValue;
        velocity = 0;
        NotifyUpdate();
    }

    public bool IsAtRest()
    {
        return System.Math.Abs(velocity) <= REST_SPEED_THRESHOLD &&
            (System.Math.Abs(endValue - currentValue) <= REST_DISPLACEMENT_THRESHOLD || springConfig.tension == 0);
    }

    public void Advance(float deltaTime)
    {
        bool isAtRest = IsAtRest();
        if (isAtRest && wasAtRest)
        {
            return;
        }

        timeAccumulator += System.Math.Min(deltaTime, MAX_DELTA_TIME);
        double tension = springConfig.tension;
        double friction = springConfig.friction;
        double x = currentValue;
        double v = velocity;
        while (timeAccumulator >= SOLVER_TIMESTEP)
        {
            timeAccumulator -= SOLVER_TIMESTEP;
            double h = SOLVER_TIMESTEP;
            double av = v;
            double aa = tension * (endValue - x) - friction * v;
            double bv = v + aa * h * 0.5;
            double ba = tension * (endValue - (x + av * h * 0.5)) - friction * bv;
            double cv = v + ba * h * 0.5;
            double ca = tension * (endValue - (x + bv * h * 0.5)) - friction * cv;
            double dv = v + ca * h;
            double da = tension * (endValue - (x + cv * h)) - friction * dv;
            x += (av + 2 * (bv + cv) + dv) / 6 * h;
            v += (aa + 2 * (ba + ca) + da) / 6 * h;
        }
        currentValue = x;
        velocity = v;

        if (IsAtRest())
        {
            // With no tension nothing pulls it back, so it rests wherever it stopped.
            if (tension > 0)
            {
                currentValue = endValue;
            }
            else
            {
                endValue = currentValue;
            }
            velocity = 0;
            isAtRest = true;
        }

        bool notifyActivate = wasAtRest;
        wasAtRest = isAtRest;
        foreach (var listener in listeners.ToArray())
        {
            if (notifyActivate)
            {
                listener.OnSpringActivate(this);
            }
            listener.OnSpringUpdate(this);
            if (isAtRest)
            {
                listener.OnSpringAtRest(this);
            }
        }
    }

    private void NotifyUpdate()
    {
        foreach (var listener in listeners.ToArray())
        {
            listener.OnSpringUpdate(this);
        }
    }
}
