/*
 * Moves the object in world space along a point list and draws the route as it goes. SetPositions
 * loads or resets a PathCalculator, StartPlay rewinds the clock, and Update advances it each frame
 * until the calculator reports the path finished.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapMove : MonoBehaviour
{
    public bool IsPlaying { get; protected set; }
    public System.Action<int> OnWayPoint=null;

    private PathCalculator pathCalculator = null;
    private float moveTime = 0.0f;
    private float speed = 10.0f;

    public void SetPositions(Vector3[] positions, bool autoPlay=true)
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
            if (pathCalculator.isFinished(moveTime))
            {
                IsPlaying = false;
                return;
            }

            moveTime += Time.deltaTime;

            UpdatePath();
        }
    }


    /// <summary>
    /// Can be called after SetPositions with autoPlay false, or again later to replay; it restarts
    /// at time zero and reports waypoint 0.
    /// </summary>
    public void StartPlay()
    {
        IsPlaying = true;
        moveTime = 0.0f;
        if (OnWayPoint != null)
        {
            OnWayPoint(0);
        }
    }

    protected virtual void UpdatePath()
    {
        // Each frame the path travelled so far is smoothed and drawn through the shared LineDrawer
        // instance. Its last point becomes the world position, so the drawn line ends at the
        // object.
        List<Vector3> path= pathCalculator.CalculatePath(moveTime, OnWayPoint);
        List<Vector3> smoothPath = PathGenerator.GetSmoothPoints(path.ToArray());
        LineDrawer.instance.Draw(smoothPath.ToArray());
        this.transform.position = smoothPath.Last();
    }
}
