/*
 * Pulses a RectTransform's X and Y scale independently between per-axis bounds while running,
 * keeping Z unchanged. Run and Stop only toggle the flag that Update checks.
 */
using UnityEngine;

public class ScaleAnimate : MonoBehaviour
{
    public RectTransform targetTransform;

    [SerializeField]
    private bool isRunning = false;

    public float maxScaleX = 1;
    public float minScaleX = 0;
    /// <summary>
    /// The sign of each speed is the current direction; Update flips it at each bound, so the
    /// direction carries over across Stop and Run.
    /// </summary>
    public float scaleSpeedX = 0.3f;

    public float maxScaleY = 1;
    public float minScaleY = 0;
    public float scaleSpeedY = 0.3f;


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
        if (isRunning)
        {
            // Steps from the current localScale, so outside changes are picked up; for example,
            // 0.9 + 0.3 × 0.5 s gives 1.05, which is clamped to 1 and reversed.
            float scaleX = targetTransform.localScale.x + Time.deltaTime * scaleSpeedX;
            if (scaleX >= maxScaleX)
            {
                scaleX = maxScaleX;
                // Abs sets the direction outright rather than negating it, so even a speed given
                // as negative turns back into the range.
                scaleSpeedX = -Mathf.Abs(scaleSpeedX);
            }
            else if (scaleX <= minScaleX)
            {
                scaleX = minScaleX;
                scaleSpeedX = Mathf.Abs(scaleSpeedX);
            }

            float scaleY = targetTransform.localScale.y + Time.deltaTime * scaleSpeedY;
            if (scaleY >= maxScaleY)
            {
                scaleY = maxScaleY;
                scaleSpeedY = -Mathf.Abs(scaleSpeedY);
            }
            else if (scaleY <= minScaleY)
            {
                scaleY = minScaleY;
                scaleSpeedY = Mathf.Abs(scaleSpeedY);
            }

            targetTransform.localScale = new Vector3(scaleX, scaleY, targetTransform.localScale.z);
        }
    }
}
