using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The "+N" that floats up from the score and fades. The object stays active (Awake must run to set
/// instance); it is hidden by its alpha between shows.
/// </summary>
public class NumberAnim : MonoBehaviour
{
    public static NumberAnim instance;

    public Text numberText;
    public CanvasGroup canvasGroup;
    public float moveDistance = 80f;
    public float duration = 0.8f;

    private RectTransform myRectTransform;
    private Vector2 originPosition;
    private Sequence tweener;

    void Awake()
    {
        instance = this;
        myRectTransform = GetComponent<RectTransform>();
        originPosition = myRectTransform.anchoredPosition;
        canvasGroup.alpha = 0;
    }

    void OnDestroy()
    {
        if (null != tweener)
        {
            tweener.Kill();
        }
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// A new number restarts the float from the bottom.
    /// </summary>
    public void Show(int number)
    {
        if (null != tweener)
        {
            tweener.Kill();
        }
        numberText.text = "+" + number;
        myRectTransform.anchoredPosition = originPosition;
        canvasGroup.alpha = 1;
        tweener = DOTween.Sequence();
        tweener.Append(myRectTransform.DOAnchorPosY(originPosition.y + moveDistance, duration));
        // Fades over the last half of the rise.
        tweener.Insert(duration * 0.5f, canvasGroup.DOFade(0, duration * 0.5f));
        tweener.OnComplete(() => tweener = null);
    }
}
