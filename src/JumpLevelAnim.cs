/*
 * Moves the object along a list of points in local space over time. SetPositions hands the points
 * to a PathCalculator, which is created once and reset on later calls, and StartPlay rewinds the
 * clock. Update then advances the clock each frame until the calculator reports the path finished.
 * Each frame the partial path up to the current time is smoothed, and the object is placed at its
 * last point.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class JumpLevelAnim : MonoBehaviour
{
    public bool IsPlaying { get; protected set; }
    public System.Action<int> OnWayPoint = null;

    private PathCalculator pathCalculator = null;
    private float moveTime = 0.0f;
    private float speed = 0.02f;

    public void SetPositions(Vector3[] positions, bool autoPlay = true)
    {
        PathGenerator.GetSmoothPoints(positions);

        if (pathCalculator == null)
        {
            pathCalculator = new PathCalculator(speed, positions);
        }
        else
        {
            pathCalculator.Reset(speed, positions);
        }

        if (autoPlay)
        {
            this.StartPlay();
        }
    }


    void Update()
    {
        if (IsPlaying)
        {
            // The finished check runs before time advances, so the frame that crosses the end
            // still updates the position once more.
            if (pathCalculator.isFinished(moveTime))
            {
                IsPlaying = false;
                return;
            }

            moveTime += Time.deltaTime;

            UpdatePath();
        }
    }


    public void StartPlay()
    {
        IsPlaying = true;
        moveTime = 0.0f;
        if (OnWayPoint != null)
        {
            // Waypoint 0 is reported here at the start; later indices reach the same callback
            // through CalculatePath.
            OnWayPoint(0);
        }
    }

    protected virtual void UpdatePath()
    {
        List<Vector3> path = pathCalculator.CalculatePath(moveTime, OnWayPoint);
        List<Vector3> smoothPath = PathGenerator.GetSmoothPoints(path.ToArray());
        this.transform.localPosition = smoothPath.Last();
    }
}
