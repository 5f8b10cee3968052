/*
 * Plays a pop-up that fades and scales in, holds, then fades and shrinks out, and by default
 * destroys its own GameObject afterwards.
 */
using UnityEngine;
using DG.Tweening;

public class AllClearEffect : MonoBehaviour {
    public RectTransform myTransform;
    public CanvasGroup canvasGroup;
    private Sequence tweener;

    public void Show(bool autoDestroy = true) {
        tweener.Kill();
        tweener = null;

        myTransform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
        canvasGroup.alpha = 0.0f;

        // The entrance lasts 0.4s because the 0.15s fade is joined to the 0.4s scale. With the 1s
        // hold and the 0.2s exit, the sequence ends at 1.6s.
        tweener = DOTween.Sequence();
        tweener.Append(canvasGroup.DOFade(1.0f, 0.15f));
        tweener.Join(myTransform.DOScale(1f, 0.4f));


        tweener.AppendInterval(1.0f);

        tweener.Append(canvasGroup.DOFade(0f, 0.2f));
        tweener.Join(myTransform.DOScale(0.3f, 0.2f));

        if (autoDestroy) {
            tweener.OnComplete(() => {
                Destroy(gameObject);
            });
        }
    }

    void OnDestroy() {
        tweener.Kill();
        tweener = null;
    }
}
