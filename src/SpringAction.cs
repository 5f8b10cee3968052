/*
 * Wraps a Spring as a component. Awake builds the spring from Origami tension and friction and
 * registers this object as its listener, FixedUpdate advances it each physics step, and the four
 * listener callbacks forward to optional delegates. The setters pass values straight to the
 * spring.
 */
using System;
using UnityEngine;


public class SpringAction : MonoBehaviour, SpringListener
{
    private Spring spring;

    /// <summary>
    /// Origami values are converted on use; the defaults 42 and 3 become tension 237.44 and
    /// friction 10.
    /// </summary>
    [SerializeField]
    protected float tension = 42;
    [SerializeField]
    protected float friction = 3;


    public System.Action<Spring> OnUpdate = null;
    public System.Action<Spring> OnAtRest = null;
    public System.Action<Spring> OnActivate = null;
    public System.Action<Spring> OnEndStateChange = null;

    
    protected virtual void Awake()
    {
        spring = new Spring(SpringConfig.FromOrigamiTensionAndFriction(tension, friction));
        spring.AddListener(this);
    }

    protected virtual void OnDestroy()
    {
        // Drops every listener, this one included, so the spring stops calling back into the
        // destroyed component.
        spring.RemoveAllListeners();
    }

    public void SetSpringConfig(float tension,float friction)
    {
        this.tension = tension;
        this.friction = friction;
        spring.SetSpringConfig(SpringConfig.FromOrigamiTensionAndFriction(tension, friction));
    }

    public void SetCurrentAndEndValue(float currentValue, float endValue,bool setAtRest=true)
    {
        spring.SetCurrentAndEndValue(currentValue,endValue,setAtRest);
    }

    public void SetAtRest()
    {
        spring.SetAtRest();
    }

    public void SetAtRestToEnd()
    {
        spring.SetAtRestToEnd();
    }


    protected virtual void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the spring steps at a
        // steady rate.
        spring.Advance(Time.deltaTime);
    }


    /// <summary>
    /// Virtual so subclasses can react; an override that skips the base call also suppresses the
    /// OnUpdate delegate.
    /// </summary>
    public virtual void OnSpringUpdate(Spring spring)
    {
        if(OnUpdate!=null)
        {
            OnUpdate(spring);
        }
    }

    public virtual void OnSpringAtRest(Spring spring)
    {
        if(OnAtRest!=null)
        {
            OnAtRest(spring);
        }
    }
    public virtual void OnSpringActivate(Spring spring)
    {
        if(OnActivate!=null)
        {
            OnActivate(spring);
        }
    }
    public virtual void OnSpringEndStateChange(Spring spring)
    {
        if(OnEndStateChange!=null)
        {
            OnEndStateChange(spring);
        }
    }
}
