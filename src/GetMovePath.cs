/*
 * Samples a curved path from startPos to endPos as a quadratic Bézier whose control point is
 * placed at random near the midpoint, dropping z from both ends. type picks the region for the
 * control point, and any other value falls back to the LeftUp behaviour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GetMovePath
{
    public static List<Vector3> GetDiamondMovePath(Vector3 startPos, Vector3 endPos, ParticleMoveType type = ParticleMoveType.LeftUp)
    {
        Vector3 p1 = new Vector3(startPos.x, startPos.y);
        Vector3 p2 = new Vector3(endPos.x, endPos.y);
        float dx = Vector3.Distance(p1, p2) / 2;
        float xx = (p1.x + p2.x) / 2;
        float yy = (p1.y + p2.y) / 2;
        float x = 0;
        float y = 0;
        switch (type)
        {
            case ParticleMoveType.LeftUp:
                // dx is half the start-to-end distance; LeftUp shifts the control point left by
                // dx/4 to dx and up by dx/4 to dx.
                x = xx + UnityEngine.Random.Range(-dx, -dx / 4);
                y = yy + UnityEngine.Random.Range(dx, dx / 4);
                break;
            case ParticleMoveType.Circle:
                x = xx + UnityEngine.Random.Range(-dx / 2, dx / 2);
                y = yy + UnityEngine.Random.Range(-dx / 2, dx / 2);
                break;
            default:
                x = xx + UnityEngine.Random.Range(-dx, -dx / 4);
                y = yy + UnityEngine.Random.Range(dx, dx / 4);
                break;
        }
        Vector2 p3 = new Vector2(x, y);
        List<Vector3> movePath = new List<Vector3>();
        // Vector3.Lerp clamps t to [0, 1], so once i exceeds offset (between 25 and 50) every
        // remaining point equals endPos; the list always holds 100 points.
        float offset = UnityEngine.Random.Range(25f, 50f);
        for (int i = 0; i < 100; i++)
        {
            Vector3 p12 = Vector3.Lerp(p1, p3, i / offset);
            Vector3 p23 = Vector3.Lerp(p3, p2, i / offset);
            Vector3 p = Vector3.Lerp(p12, p23, i / offset);
            movePath.Add(p);
        }
        for (int i = 1; i < movePath.Count; i++)
        {
            movePath[i - 1] = Vector3.Lerp(movePath[i - 1], movePath[i], 1.0f);
        }
        return movePath;
    }
}
