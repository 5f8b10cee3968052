/*
 * Rotates a RectTransform continuously about one chosen axis at speed degrees per second while
 * running. Run and Stop only toggle the flag that Update reads each frame. The target defaults to
 * this object's RectTransform.
 */
using System;
using UnityEngine;

public class RotateAnimate : MonoBehaviour
{
    [Serializable]
    public enum Axis
    {
        X=0,
        Y=1,
        Z=2
    }

    public RectTransform targetTransform;
    public Axis axis = Axis.Z;

    [SerializeField]
    private bool isRunning = false;
    public float speed = 45.0f;

    private void Awake()
    {
        if(null==targetTransform)
        {
            targetTransform = this.GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// Nothing resets the angle here, so rotation resumes from wherever it stopped.
    /// </summary>
    public void Run()
    {
        if(isRunning)
        {
            return;
        }
        isRunning = true;
    }

    public void Stop()
    {
        if(isRunning==false)
        {
            return;
        }
        isRunning = false;
    }


    private void Update()
    {
        if(isRunning)
        {
            // Only the selected axis turns; for example, speed 45 at 60 frames per second adds
            // 0.75 degrees per frame.
            switch(axis)
            {
                case Axis.X:
                    targetTransform.Rotate(speed*Time.deltaTime,0,0);
                    break;
                case Axis.Y:
                    targetTransform.Rotate(0,speed*Time.deltaTime,0);
                    break;
                case Axis.Z:
                    targetTransform.Rotate(0,0,speed*Time.deltaTime);
                    break;
            }
        }
    }
}
