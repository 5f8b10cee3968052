/*
 * Stores the total distance and arrival time at each point of a polyline traversed at constant
 * speed. CalculatePath can then return the part covered by a given time without measuring
 * distances again. Reset must run, directly or through the parameterized constructor, before
 * CalculatePath or isFinished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * 路径计算器
 * */
public class PathCalculator
{
    protected Vector3[] positions;
    protected float[] pathLengths;
    protected float[] costTime;

    protected int positionCount;
    protected float speed;
    protected float duration;

    public PathCalculator(float speed, params Vector3[] positions)
    {
        Reset(speed, positions);
    }

    public PathCalculator()
    {
        this.positions = null;
        this.pathLengths = null;
        this.costTime = null;
    }

    public void Reset(float speed, params Vector3[] positions)
    {
        this.speed = speed;
        this.positions = positions;
        this.positionCount = positions.Length;
        this.pathLengths = new float[positionCount];
        this.costTime = new float[positionCount];

        for (int i = 1; i < positionCount; i++)
        {
            // 只计算固定形状的路径长度，不然会在移动中消耗资源计算距离
            this.pathLengths[i] = this.pathLengths[i - 1] + Vector3.Distance(this.positions[i], this.positions[i - 1]);
            // Example: points (0,0,0), (3,0,0), (3,4,0) at speed 2 give lengths 0, 3, 7 and times
            // 0, 1.5, 3.5.
            this.costTime[i] = this.pathLengths[i] / speed;
        }

        // Total travel time; with a single point it is 0.
        this.duration = this.costTime[positionCount - 1];
    }

    public List<Vector3> CalculatePath(float time, Action<int> callback = null)
    {
        int index = 0;
        List<Vector3> list = new List<Vector3>() { positions[0] };
        for (int i = 1; i < positionCount; i++)
        {
            if (time <= costTime[i])
            {
                // With the times above, time 2.5 falls in the second segment: percent =
                // (2.5-1.5)/2 = 0.5, which adds (3,2,0).
                float percent = (time - costTime[i - 1]) / (costTime[i] - costTime[i - 1]);
                list.Add(Vector3.Lerp(this.positions[i - 1], this.positions[i], percent));
                break;
            }

            list.Add(this.positions[i]);
            // index counts points fully passed. The callback gets i-1 for the segment reached, or
            // positionCount-1 when time exceeds the duration and the whole path is returned.
            index++;
        }

        if (callback != null)
            callback(index);

        return list;
    }

    public bool isFinished(float time)
    {
        return time >= costTime[positionCount - 1];
    }
}
