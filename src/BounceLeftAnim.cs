/*
 * Slides a RectTransform in from the left with an overshooting bounce, and back out to the left.
 * All positions are relative to the anchored X it had at Awake.
 */
using UnityEngine;
using DG.Tweening;

public class BounceLeftAnim : MonoBehaviour
{
    private float originX;
    private RectTransform rectTransform;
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
        // A zero-length step first snaps it to the off-screen start. It then overshoots right,
        // swings back by distance/3 and settles, taking half, a quarter and a quarter of delayTime
        // (0.2s, 0.1s and 0.1s for 0.4).
        seq.Append(rectTransform.DOAnchorPosX(originX - length, 0f));
        seq.Append(rectTransform.DOAnchorPosX(originX + distance, delayTime / 4f * 2).SetEase(Ease.OutQuart));
        seq.Append(rectTransform.DOAnchorPosX(originX - distance / 3f, delayTime / 4f).SetEase(Ease.InOutCubic));
        seq.Append(rectTransform.DOAnchorPosX(originX, delayTime / 4f).SetEase(Ease.InQuad));
    }

    public void Dismiss(TweenCallback action)
    {
        var seq = DOTween.Sequence();
        // Dismiss is one tween of delayTime, and the optional action runs when it completes.
        seq.Append(rectTransform.DOAnchorPosX(originX - length, delayTime));
        if (null != action)
        {
            seq.OnComplete(action);
        }
    }
}
