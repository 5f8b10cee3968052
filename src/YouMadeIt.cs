/*
 * Plays a one-shot "you made it" compliment. The images pop in from zero scale, diamonds are
 * added, and after a one-second hold everything shrinks, rises and fades out before the object
 * destroys itself. The whole animation is one sequence stored in the inherited tween field and
 * built in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class YouMadeIt : ComplimentItemBase
{
    public Canvas canvas;
    public CanvasGroup canvasGroup;
    public Image backgroundImage;
    public Image complimentImage;
    public Image leftImage;
    public Image rightImage;

    protected override void Awake()
    {
        base.Awake();

        // Falls back to a CanvasGroup on this object when none is assigned.
        if (null == canvasGroup)
            canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Start()
    {
        // Renders with the main camera; root scale, alpha and container position are reset so the
        // animation starts from a known state.
        canvas.worldCamera = Camera.main;
        canvas.transform.localScale = Vector3.one;

        canvasGroup.alpha = 1f;

        container.anchoredPosition = Vector2.zero;
        container.localScale = Vector3.one;

        // The chained assignment sets X and Y scale to 0 and Z to 1 on all four images, so they
        // start invisible.
        backgroundImage.rectTransform.localScale = 
        complimentImage.rectTransform.localScale = 
        leftImage.rectTransform.localScale = 
        rightImage.rectTransform.localScale = Vector3.forward;

        tween = DOTween.Sequence();

        Sequence s;

        // 右文字5到100%
        s = DOTween.Sequence().Append(complimentImage.rectTransform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        tween.Append(s);

        // “YOU MADE IT”进来
        s = DOTween.Sequence().Append(backgroundImage.rectTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack));
        // Insert uses absolute times, so entries overlap: the compliment runs 0–0.5s, the
        // background 0.2–0.5s and the side images 0.3–0.6s.
        tween.Insert(0.2f, s);

        // 上下花朵到100%
        s = DOTween.Sequence().Append(leftImage.rectTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack));
        s.Join(rightImage.rectTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack));
        tween.Insert(0.3f, s);

        // 加钻石
        tween.AppendCallback(() =>
        {
            // Appended after the longest entry, so diamonds are added at 0.6s.
            AddDiamonds();
        });

        // Holds for one second before the exit.
        tween.AppendInterval(1);

        // 右文字上升淡出
        tween.Append(complimentImage.rectTransform.DOScale(new Vector3(0.6f, 0.6f, 1f), 0.45f).SetEase(Ease.InFlash));
        tween.Join(backgroundImage.rectTransform.DOScale(new Vector3(0.8f, 0.8f, 1f), 0.35f).SetEase(Ease.InFlash));
        // The joined exit tweens start together. The longest, 0.45s, ends the sequence at about
        // 2.05s.
        tween.Join(canvasGroup.DOFade(0, 0.3f).SetEase(Ease.Flash));
        tween.Join(container.DOAnchorPosY(250, 0.35f).SetEase(Ease.InOutBack));

        // 上下花朵60%
        s = DOTween.Sequence().Append(leftImage.rectTransform.DOScale(new Vector3(0.6f, 0.6f, 1f), 0.45f).SetEase(Ease.InFlash));
        s.Join(rightImage.rectTransform.DOScale(new Vector3(0.6f, 0.6f, 1f), 0.45f).SetEase(Ease.InFlash));
        tween.Join(s);

        // OnTweenComplete destroys the object through DestroySelf.
        tween.OnComplete(OnTweenComplete);
    }

    private void OnTweenComplete()
    {
        DestroySelf();
    }
}
