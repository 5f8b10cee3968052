/*
 * After a fixed two-second wait, starts an endless pulse. The scale goes to 1, up to 1.15, down to
 * 0.9, then settles through 1.05 and 0.98 back to 1, and rests for interval before repeating.
 */
using UnityEngine;
using DG.Tweening;

public class BounceScaleAnim : MonoBehaviour
{
    private bool isDestroyed = false;
    public float interval = 2f;
    private void Start()
    {
        // The first wait is always 2 seconds, independent of interval.
        Timer.Schedule(2f, () =>
        {
            // The flag set in OnDestroy keeps the delayed callback from building tweens for a
            // destroyed object.
            if (isDestroyed) return;
            var seq = DOTween.Sequence();
            seq.Append(gameObject.transform.DOScale(Vector3.one * 1, 0f));
            seq.Append(gameObject.transform.DOScale(Vector3.one * 1.15f, 0.15f));
            seq.Append(gameObject.transform.DOScale(Vector3.one * 0.9f, 0.2f));
            seq.Append(gameObject.transform.DOScale(Vector3.one * 1.05f, 0.15f));
            seq.Append(gameObject.transform.DOScale(Vector3.one * 0.98f, 0.1f));
            seq.Append(gameObject.transform.DOScale(Vector3.one * 1, 0.05f));
            seq.AppendInterval(interval);
            seq.SetLoops(-1);
            seq.Play();
        });
    }
    private void OnDestroy()
    {
        isDestroyed = true;
    }
}
