/*
 * Bounces an alpha value between minAlpha and maxAlpha every frame while running, and subclasses
 * decide where that alpha is read from and written to. Run and Stop only flip the flag that Update
 * checks.
 */
using UnityEngine;
using DG.Tweening;

public abstract class AlphaAnimate : MonoBehaviour
{
    public float minAlpha;
    public float maxAlpha = 1f;
    public float speed = 1f;
    [SerializeField]
    private bool isRunning;

    protected abstract float GetAlphaValue();

    protected abstract void SetAlphaValue(float alpha);

    public void Run()
    {
        if (isRunning)
        {
            return;
        }
        isRunning = true;
    }

    public void Stop()
    {
        if (!isRunning)
        {
            return;
        }
        isRunning = false;
    }

    private void Update()
    {
        if (isRunning)
        {
            // The step scales with frame time. For example, speed 1 at 60 fps adds about 0.0167
            // per frame, so a sweep from 0 to 1 takes about one second.
            float alpha = GetAlphaValue() + Time.deltaTime * speed;
            if (alpha >= maxAlpha)
            {
                alpha = maxAlpha;
                // Clamping and flipping the sign of speed makes the value turn back instead of
                // overshooting.
                speed = -Mathf.Abs(speed);
            }
            else if (alpha <= minAlpha)
            {
                alpha = minAlpha;
                speed = Mathf.Abs(speed);
            }
            SetAlphaValue(alpha);
        }
    }
}
