/*
 * Builds point arrays for motion paths. GenSlerpPath places sens points between two ends by
 * spherical interpolation around an origin. GetSmoothPoints turns a polyline into a Catmull-Rom
 * curve sampled at evenly spaced parameter values. The curve step first pads the path with one
 * control point at each end, and Interp evaluates the spline on that padded array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PathGenerator {

    // 球面插值变速运动
    public static Vector3[] GenSlerpPath(Vector3 start, Vector3 end, int sens, Vector3 origin = new Vector3()) {

        // Example: sens 3 gives percent 0.25 and five points: start, slerp at 0.25, 0.5 and 0.75,
        // then end. The ends are stored before the origin shift, so they stay exact.
        var percent = 1f / (sens + 1);
        var pos = new Vector3[sens + 2];
        pos[0] = start;
        pos[sens + 1] = end;
        start -= origin;
        end -= origin;
        for (var i = 1; i <= sens; i++)
        {
            var point = Vector3.Slerp(start, end, i * percent);
            pos[i] = point + origin;
        }
        return pos;
    }

    // 球面插值变速运动
    public static Vector2[] GenSlerpPath(Vector2 start, Vector2 end, int sens, Vector2 origin = new Vector2())
    {
        var percent = 1f / (sens + 1);
        var pos = new Vector2[sens + 2];
        pos[0] = start;
        pos[sens + 1] = end;
        start -= origin;
        end -= origin;
        for (var i = 1; i <= sens; i++)
        {
            // Vector2 values convert to Vector3 for Slerp, and the result converts back.
            Vector2 point = Vector3.Slerp(start, end, i * percent);
            pos[i] = point + origin;
        }
        return pos;
    }

    // 控制点位置生成器
    static Vector3[] PathControlPointGenerator(Vector3[] path) {

        Vector3[] path2;

        int offset = 2;
        path2 = new Vector3[path.Length + offset];
        Array.Copy(path, 0, path2, 1, path.Length);

        // Mirror the second point through the first. For (0,0,0),(1,0,0) the leading pad becomes
        // (-1,0,0), and the trailing pad works the same way.
        path2[0] = path2[1] + (path2[1] - path2[2]);
        path2[path2.Length - 1] = path2[path2.Length - 2] + (path2[path2.Length - 2] - path2[path2.Length - 3]);

        //起点和终点相同时重新运算曲线拐角点
        if (path2[1] == path2[path2.Length - 2])
        {
            Vector3[] tmpLoopSpline = new Vector3[path2.Length];
            Array.Copy(path2, tmpLoopSpline, path2.Length);
            // For a closed path, the pads are the points beside the seam, so the curve passes
            // smoothly through the shared start and end.
            tmpLoopSpline[0] = tmpLoopSpline[tmpLoopSpline.Length - 3];
            tmpLoopSpline[tmpLoopSpline.Length - 1] = tmpLoopSpline[2];
            path2 = new Vector3[tmpLoopSpline.Length];
            Array.Copy(tmpLoopSpline, path2, tmpLoopSpline.Length);
        }

        return (path2);
    }

    /// <summary>
    /// Identity selector, used to copy a single point into a list.
    /// </summary>
    static Func<Vector3, Vector3> tk = (x => x);

    public static List<Vector3> GetSmoothPoints(Vector3[] points, int smooth = 8)
    {
        if (points.Length == 1)
            return points.Select(tk).ToList();

        points = PathControlPointGenerator(points);

        // The smoothed points
        List<Vector3> pts = new List<Vector3>();    
        // Two input points pad to four, so smooth 8 gives 32 samples. Sampling starts at i=1, so
        // t=0 is skipped and the last sample lands on the final point.
        int SEGMENTS = points.Length * smooth;

        for (var i = 1; i <= SEGMENTS; i++)
        {
            var t = i * 1.0f / SEGMENTS;
            var pos = Interp(points, t);
            pts.Add(pos);
        }

        return pts;
    }

    // i*1.0f/segments
    static Vector3 Interp(Vector3[] pts, float t) {
        
        // numSections is the number of spans between original points. t picks a span and u is the
        // position inside it. Example: five padded points and t=0.75 give 1.5, so span 1 and
        // u=0.5. Min keeps t=1 in the last span with u=1.
        int numSections = pts.Length - 3;
        int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
        float u = t * numSections - currPt;

        Vector3 a = pts[currPt];
        Vector3 b = pts[currPt + 1];
        Vector3 c = pts[currPt + 2];
        Vector3 d = pts[currPt + 3];

        // Catmull-Rom polynomial: u=0 yields b and u=1 yields c, so the curve passes through every
        // original point.
        return .5f * (
            (-a + 3f * b - 3f * c + d) * (u * u * u)
            + (2f * a - 5f * b + 4f * c - d) * (u * u)
            + (-a + c) * u
            + 2f * b
        );
        
    }
}
