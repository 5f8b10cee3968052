/*
 * Mirror of the left bounce: the RectTransform enters from and leaves to the right of the anchored
 * X it had at Awake. Only the latest Show or Dismiss sequence is kept; each new one kills the
 * previous so two sequences never drive the same anchor.
 */
using UnityEngine;
using DG.Tweening;

public class BounceRightAnim : MonoBehaviour
{
    private float originX;
    private RectTransform rectTransform;

    /// <summary>
    /// The sequence from the most recent Show or Dismiss, held so the next call can stop it.
    /// </summary>
    private Sequence seq;

    public float length = 190f;
    public float distance = 30f;
    public float delayTime = 0.4f;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();

        originX = rectTransform.anchoredPosition.x;
    }

    public void Show()
    {
        var seq = DOTween.Sequence();
        // Starts at originX + length, overshoots left by distance, swings back by distance/3 and
        // settles, using half, a quarter and a quarter of delayTime.
        seq.Append(rectTransform.DOAnchorPosX(originX + length, 0f));
        seq.Append(rectTransform.DOAnchorPosX(originX - distance, delayTime / 4f * 2).SetEase(Ease.OutQuart));
        seq.Append(rectTransform.DOAnchorPosX(originX + distance / 3f, delayTime / 4f).SetEase(Ease.InOutCubic));
        seq.Append(rectTransform.DOAnchorPosX(originX, delayTime / 4f).SetEase(Ease.InQuad));

        // Killing the older sequence also drops its completion callback, so a Dismiss cut short by
        // Show never runs its action.
        if (this.seq != null)
        {
            this.seq.Kill();
        }
        this.seq = seq;
    }

    public void Dismiss(TweenCallback action)
    {
        var seq = DOTween.Sequence();
        seq.Append(rectTransform.DOAnchorPosX(originX + length, delayTime));
        if (null != action)
        {
            seq.OnComplete(action);
        }

        if (this.seq != null)
        {
            this.seq.Kill();
        }
        this.seq = seq;
    }
}
