/*
 * A tappable nail card in the nail game, reused from a pool. SetData resets its images to the
 * untouched look for a new answer word, and a tap is forwarded as "miscItemClicked" only while
 * IsInteractable is set. The zone then calls PerformSuccessAction or PerformFailedAction with the
 * shared hammer image; each builds one DOTween sequence that swings the hammer onto this nail,
 * swaps sprites at impact, returns the hammer, and dispatches "miscItemDisappear" once the hammer
 * is back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Nail : MonoPoolObject, IPointerClickHandler
{
    [SerializeField] protected Image ropeImage;
    [SerializeField] protected Image nailImage;
    [SerializeField] protected Image shadowImage;
    [SerializeField] protected Image wordBgImage;
    [SerializeField] protected Text wordText;
    [SerializeField] protected Image hitImage;
    [SerializeField] protected Image errorImage;
    [SerializeField] protected Image yesImage;
    /// <summary>
    /// Both arrays are indexed the same way: 0 is set by SetData, 1 by PerformSuccessAction, 2 by
    /// PerformFailedAction, so each needs at least three entries.
    /// </summary>
    [SerializeField] protected Sprite[] nailSprites;
    [SerializeField] protected Sprite[] wordBgSprites;

    public bool IsInteractable { get; set; }

    public MiscAnswerInfo AnswerInfo { get; protected set; }

    /// <summary>
    /// One animation per nail: each method that starts one first kills the sequence stored here,
    /// and OnDispose kills it too.
    /// </summary>
    protected Sequence animTweener;

    public override void OnInit()
    {
        base.OnInit();
    }


    public override void OnDispose()
    {
        animTweener.Kill();
        animTweener = null;
        base.OnDispose();
    }

    public void SetData (MiscAnswerInfo answerInfo)
    {
        // Stops any hit animation left from this pooled nail's previous use before its images are
        // reset.
        animTweener.Kill();
        animTweener = null;

        AnswerInfo = answerInfo;

        // New data leaves the nail closed to taps until the zone's ShowItems opens it.
        IsInteractable = false;
        wordText.text = AnswerInfo.Word;
        hitImage.gameObject.SetActive(false);
        shadowImage.gameObject.SetActive(true);
        shadowImage.rectTransform.localScale = Vector3.one;
        errorImage.gameObject.SetActive(false);
        yesImage.gameObject.SetActive(false);

        wordBgImage.sprite = wordBgSprites[0];
        nailImage.sprite = nailSprites[0];
        nailImage.SetNativeSize();
    }

    /// <summary>
    /// Turning the tick on also hides the error mark, so the two are not shown together.
    /// </summary>
    public void ShowYesMark (bool ok)
    {
        yesImage.gameObject.SetActive(ok);
        if (ok)
        {
            errorImage.gameObject.SetActive(false);
        }
    }

    public void PerformSuccessAction(Image hammerImage)
    {
        animTweener.Kill();
        animTweener = null;

        // hit image display.
        hitImage.SetAlpha(0.3F);
        hitImage.rectTransform.localScale = Vector2.one * 0.3F;
        hitImage.rectTransform.anchoredPosition = new Vector2(hitImage.rectTransform.anchoredPosition.x, 35);

        // Hammer targets are offsets from this nail's own anchored position, so the swing lands on
        // whichever nail was tapped; it starts and ends 450 right and 330 up of the nail.
        Vector2 hammerReservedAnchordPos = myRectTransform.anchoredPosition;
        Vector2 hammerDestinationAnchoredPos = myRectTransform.anchoredPosition + new Vector2(450, 330);

        animTweener = DOTween.Sequence();
        // Append steps run one after another and Join steps run alongside the step before them:
        // the hammer moves over, winds back to -15 degrees, then swings through 18 to 45 degrees
        // while dropping to 160, 135 from the nail.
        animTweener.Append(hammerImage.rectTransform.DOAnchorPos(hammerDestinationAnchoredPos, 0.05F));
        animTweener.Append(hammerImage.rectTransform.DOLocalRotate(Vector3.forward * -15, 0.02F));
        animTweener.Append(hammerImage.rectTransform.DOLocalRotate(Vector3.forward * 18, 0.05F));
        animTweener.Join(hammerImage.rectTransform.DOAnchorPos(hammerReservedAnchordPos + new Vector2(450, 330), 0.045F));
        animTweener.Append(hammerImage.rectTransform.DOLocalRotate(Vector3.forward * 45, 0.01F));
        animTweener.Join(hammerImage.rectTransform.DOAnchorPos(hammerReservedAnchordPos + new Vector2(160, 135), 0.01F));
        // The sound and the switch to sprite index 1 happen at impact; the joined steps after it
        // start at that same moment: the shadow shrinks and the flash grows and brightens.
        animTweener.AppendCallback(() =>
        {
            SoundHelper.HammerNail();

            wordBgImage.sprite = wordBgSprites[1];
            nailImage.sprite = nailSprites[1];
            nailImage.SetNativeSize();

            hitImage.gameObject.SetActive(true);
        });

        animTweener.Join(shadowImage.rectTransform.DOScale(0, 0.01F));
        animTweener.Join(hammerImage.rectTransform.DOAnchorPos(hammerReservedAnchordPos + new Vector2(160, 100), 0.015F));
        animTweener.Join(hitImage.rectTransform.DOScale(0.8F, 0.015F));
        animTweener.Join(hitImage.DOFade(1, 0.015F));
        animTweener.Append(hammerImage.rectTransform.DOAnchorPos(hammerReservedAnchordPos + new Vector2(160, 130), 0.05F));
        animTweener.Join(hitImage.rectTransform.DOScale(1F, 0.02F));

        // The tick appears after the hammer's rebound, then the flash shrinks, fades and is
        // switched off.
        animTweener.AppendCallback(() =>
        {
            yesImage.gameObject.SetActive(true);
        });
        animTweener.Append(hammerImage.rectTransform.DOAnchorPos(hammerReservedAnchordPos + new Vector2(160, 150), 0.05F));
        animTweener.Join(hitImage.rectTransform.DOScale(0.1F, 0.05F));
        animTweener.Join(hitImage.DOFade(0, 0.05F));

        animTweener.AppendCallback(() =>
        {
            hitImage.gameObject.SetActive(false);
        });

        // The return is nested so its OnComplete fires NotifyDisappear only when the hammer is
        // back at its start offset, about 0.35 seconds in, counting the step durations above.
        var sequence = DOTween.Sequence();
        sequence.Append(hammerImage.rectTransform.DOLocalRotate(Vector3.zero, 0.1F));
        sequence.Join(hammerImage.rectTransform.DOAnchorPos(hammerDestinationAnchoredPos, 0.1F));
        sequence.OnComplete(NotifyDisappear);
        animTweener.Append(sequence);
    }

    public void PerformFailedAction (Image hammerImage)
    {
        animTweener.Kill();
        animTweener = null;

        // error image display.
        errorImage.rectTransform.localScale = Vector3.zero;
        errorImage.SetAlpha(1F);

        // hit image display.
        hitImage.SetAlpha(0.3F);
        hitImage.rectTransform.localScale = Vector2.one * 0.3F;
        // The flash sits at y 200 here, higher than the 35 used for a correct hit.
        hitImage.rectTransform.anchoredPosition = new Vector2(hitImage.rectTransform.anchoredPosition.x, 200);

        Vector2 hammerReservedAnchordPos = myRectTransform.anchoredPosition;
        Vector2 hammerDestinationAnchoredPos = myRectTransform.anchoredPosition + new Vector2(450, 330);
        animTweener = DOTween.Sequence();
        animTweener.Append(hammerImage.rectTransform.DOAnchorPos(hammerDestinationAnchoredPos, 0.05F));
        // This swing has no wind-up: the hammer tilts to 18 and then 30 degrees and drops to 175,
        // 280 from the nail before the flash and error sound.
        animTweener.Append(hammerImage.rectTransform.DOLocalRotate(Vector3.forward * 18, 0.02F));
        animTweener.Join(hammerImage.rectTransform.DOAnchorPos(hammerReservedAnchordPos + new Vector2(300, 330), 0.02F));
        animTweener.Append(hammerImage.rectTransform.DOLocalRotate(Vector3.forward * 30, 0.015F));
        animTweener.Append(hammerImage.rectTransform.DOAnchorPos(hammerReservedAnchordPos + new Vector2(175, 280), 0.015F));

        animTweener.AppendCallback(() =>
        {
            hitImage.gameObject.SetActive(true);
            SoundHelper.HammerError();
        });
        animTweener.Append(hitImage.rectTransform.DOScale(2, 0.08F));
        animTweener.Join(hitImage.DOFade(1, 0.05F));
        // Instead of vanishing, the shadow grows to 1.1, and only after that do the sprites switch
        // to index 2.
        animTweener.Append(shadowImage.rectTransform.DOScale(1.1F, 0.05F));

        animTweener.AppendCallback(() =>
        {
            wordBgImage.sprite = wordBgSprites[2];
            nailImage.sprite = nailSprites[2];
            nailImage.SetNativeSize();
        });
        animTweener.Append(hitImage.DOFade(0, 0.05F));
        animTweener.AppendCallback(() =>
        {
            hitImage.gameObject.SetActive(false);
        });
        var sequence = DOTween.Sequence();
        sequence.Append(hammerImage.rectTransform.DOLocalRotate(Vector3.zero, 0.1F));
        sequence.Join(hammerImage.rectTransform.DOAnchorPos(hammerDestinationAnchoredPos, 0.1F));
        sequence.OnComplete(NotifyDisappear);
        animTweener.Append(sequence);


        // The error mark runs as its own sequence inserted 0.25 seconds into the hit animation, so
        // it overlaps the swing. It grows to double size in 0.25 seconds while fading over 0.4.
        // The return swing ends about 0.38 seconds in, so the mark keeps fading after the hammer
        // is back.
        var errorSequence = DOTween.Sequence();
        errorSequence.AppendCallback(() =>
        {
            errorImage.gameObject.SetActive(true);
        });
        errorSequence.Append(errorImage.rectTransform.DOScale(2, 0.25F));
        errorSequence.Join(errorImage.DOFade(0, 0.4F));

        animTweener.Insert(0.25F, errorSequence);
    }

    void NotifyDisappear ()
    {
        Reg.EventDispatcher.DispatchEvent("miscItemDisappear");
    }

    /// <summary>
    /// Unity's event system delivers taps here; when IsInteractable is false they are dropped,
    /// which is how the zone closes a round to further input.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (IsInteractable)
        {
            Reg.EventDispatcher.DispatchEventWith("miscItemClicked", this);
        }
    }
}
