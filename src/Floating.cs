/*
 * While running, moves the object vertically around its starting world position by scale times an
 * animation curve sampled at accumulated time.
 */
using DG.Tweening;
using UnityEngine;

public class Floating : MonoBehaviour
{
    public AnimationCurve animationCurve;
    public float scale = 1f;

    [SerializeField]
    private bool isRunning;
    [SerializeField]
    private float startTime;

    private float time;

    private Vector3 originPosition;

    private void Start()
    {
        // The origin is read once in Start, so any later move of the object is overwritten while
        // running.
        originPosition = transform.position;
        time = startTime;
    }

    public void Run()
    {
        if (isRunning)
        {
            return;
        }
        isRunning = true;
        // Each Run restarts the curve from startTime.
        time = startTime;
    }

    public void Stop()
    {
        if (!isRunning)
        {
            return;
        }
        isRunning = false;
    }

    private void FixedUpdate()
    {
        if (isRunning)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed timestep, so time advances by one
            // step per physics tick.
            time += Time.deltaTime;
            transform.position = originPosition + new Vector3(0, scale * animationCurve.Evaluate(time), 0);
        }
    }
}
