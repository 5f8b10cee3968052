/*
 * Drives uniform X and Y scale from an AnimationCurve sampled at elapsed time and multiplied by
 * scale, with Z held at 1. Run restarts time at startTime.
 */
using UnityEngine;

public class ScaleAnimate2D : MonoBehaviour
{

    public RectTransform targetTransform;
    public AnimationCurve animationCurve;
    public float scale = 1;


    [SerializeField]
    private bool isRunning = false;

    [SerializeField]
    private float startTime = 0;

    private float time = 0;

    private void Awake()
    {
        if(null==targetTransform)
        {
            targetTransform = this.GetComponent<RectTransform>();
        }
    }

    public void Run()
    {
        if(isRunning)
        {
            return;
        }
        isRunning = true;
        time = startTime;
    }

    public void Stop()
    {
        if(!isRunning)
        {
            return;
        }
        isRunning = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(isRunning)
        {
            time += Time.deltaTime;
            // Time keeps growing, so what happens past the last key depends on the curve's wrap
            // mode; for example, a curve value of 0.5 with scale 2 gives 1.
            float currentScale = scale * animationCurve.Evaluate(time);
            targetTransform.localScale = new Vector3(currentScale, currentScale, 1);
        }
    }
}
