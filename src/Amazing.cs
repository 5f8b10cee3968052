/*
 * Plays an "Amazing" compliment popup as one DOTween timeline, then destroys itself. Show first
 * collapses every image to zero width and height. The compliment grows over 0–0.5 s, the
 * background over 0.2–0.5 s and four corner sunburst images over 0.3–0.6 s. At 0.6 s it calls
 * AddDiamonds and holds for one second. Everything then shrinks, fades and rises together, and the
 * whole timeline finishes at about 2.05 s, when OnTweenComplete destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Amazing : ComplimentItemBase
{
    public CanvasGroup canvasGroup;
    public Image backgroundImage;
    public Image complimentImage;
    public Image leftUpImage;
    public Image leftDownImage;
    public Image rightUpImage;
    public Image rightDownImage;

    public ParticleSystem particles;

    protected override void Awake()
    {
        base.Awake();
        if (null == canvasGroup)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
    }

    public override void Show()
    {
        base.Show();
        // Reset the values the exit animation changed, because Show can start from a faded, raised
        // state.
        canvasGroup.alpha = 1.0f;
        container.anchoredPosition = Vector2.zero;
        container.localScale = Vector3.one;
        // Vector3.forward is (0,0,1), so X and Y start at zero and each image is invisible until
        // its scale tween runs.
        backgroundImage.rectTransform.localScale = Vector3.forward;
        complimentImage.rectTransform.localScale = Vector3.forward;
        leftUpImage.rectTransform.localScale = Vector3.forward;
        leftDownImage.rectTransform.localScale = Vector3.forward;
        rightUpImage.rectTransform.localScale = Vector3.forward;
        rightDownImage.rectTransform.localScale = Vector3.forward;


        tween = DOTween.Sequence();


        var scaleSeq = DOTween.Sequence();
        scaleSeq.Append(complimentImage.rectTransform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        tween.Append(scaleSeq);

        var backUpSeq = DOTween.Sequence();
        backUpSeq.Append(backgroundImage.rectTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack));

        tween.Insert(0.2f, backUpSeq);

        var sunburstSeq = DOTween.Sequence();
        sunburstSeq.Append(leftUpImage.rectTransform.DOScale(new Vector3(1.2f, 1.2f, 1.0f), 0.3f).SetEase(Ease.OutBack));
        // Negative X or Y scales mirror the same corner art into the other three quadrants.
        // Targets of ±1.2 overshoot, and the exit settles them back to ±1.
        sunburstSeq.Join(leftDownImage.rectTransform.DOScale(new Vector3(1.2f, -1.2f, 1.0f), 0.3f).SetEase(Ease.OutBack));
        sunburstSeq.Join(rightUpImage.rectTransform.DOScale(new Vector3(-1.2f, 1.2f, 1.0f), 0.3f).SetEase(Ease.OutBack));
        sunburstSeq.Join(rightDownImage.rectTransform.DOScale(new Vector3(-1.2f, -1.2f, 1.0f), 0.3f).SetEase(Ease.OutBack));

        tween.Insert(0.3f, sunburstSeq);

        // Runs at 0.6 s, when the sunburst, the longest of the inserted parts, ends.
        tween.AppendCallback(AddDiamonds);

        tween.AppendInterval(1.0f);

        // These exit tweens all start together at 1.6 s. The longest takes 0.45 s.
        tween.Append(complimentImage.rectTransform.DOScale(new Vector3(0.6f, 0.6f, 1.0f), 0.45f).SetEase(Ease.InFlash));
        tween.Join(backgroundImage.rectTransform.DOScale(new Vector3(0.8f, 0.8f, 1.0f), 0.35f).SetEase(Ease.InFlash));
        tween.Join(canvasGroup.DOFade(0.0f, 0.3f).SetEase(Ease.Flash));

        tween.Join(container.DOAnchorPosY(250.0f, 0.35f).SetEase(Ease.InOutBack));

        tween.Join(leftUpImage.rectTransform.DOScale(Vector3.one, 0.45f).SetEase(Ease.InFlash));
        tween.Join(leftDownImage.rectTransform.DOScale(new Vector3(1, -1, 1), 0.45f).SetEase(Ease.InFlash));
        tween.Join(rightUpImage.rectTransform.DOScale(new Vector3(-1, 1, 1), 0.45f).SetEase(Ease.InFlash));
        tween.Join(rightDownImage.rectTransform.DOScale(new Vector3(-1, -1, 1), 0.45f).SetEase(Ease.InFlash));

        tween.OnComplete(OnTweenComplete);

        // The particles start at once and are not part of the timeline.
        particles.Play();
    }

    void OnTweenComplete()
    {
        DestroySelf();
    }
}
