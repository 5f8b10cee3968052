/*
 * Wraps a LineRenderer reached through a static instance set by the latest Awake. Begin resets the
 * line to white and clears it, Draw sets the points, and End recolors the line and fades the
 * material alpha before clearing.
 */
using System.Collections;
using UnityEngine;

public class LineDrawer : MonoBehaviour {
    public static LineDrawer instance;
    
    public LineRenderer line;
    
    private IEnumerator fading;

    private void Awake() {
        instance = this;
        line = GetComponent<LineRenderer>();
    }

    void OnDestroy() {
        instance = null;
    }
    
    public void Begin() {
        line.startColor = Color.white;
        line.endColor = Color.white;
        line.material.color = Color.white;
        Clear();
    }
    
    public void End(Color color) {
        fading = StartFading(color);
        StartCoroutine(fading);
    }

    private IEnumerator StartFading(Color color) {
        line.startColor = color;
        line.endColor = color;
        
        float alpha = 1.0f;

        // Alpha drops by 2 per second from 1.0. At 60 fps it falls by about 0.033 a frame, so the
        // fade lasts about 30 frames, roughly half a second.
        while (alpha >= 0) {
            line.material.color = new Color(1f, 1f, 1f, alpha);
            alpha -= Time.deltaTime * 2;
            yield return null;
        }
        
        Clear();
    }

    public void Clear() {
        // Stopping the fade first keeps a pending fade from clearing a line drawn afterwards;
        // Begin relies on this.
        StopFading();
        line.positionCount = 0;
    }
    
    private void StopFading() {
        if (fading != null) {
            StopCoroutine(fading);
            this.fading = null;
        }
    }

    public void Draw(Vector3[] positions) {
        line.positionCount = positions.Length;
        line.SetPositions(positions);
    }
}
