/*
 * Pops the object in from zero scale with an elastic ease. It then repeats a short shake followed
 * by a long pause. The loop is built only after the pop-in finishes, so until then enable and
 * disable have nothing to restart or pause.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class RedDot : MonoBehaviour
{
    private GameObject redDotImage;
    private Sequence seq;
    private Vector3 localScale;

    private void Awake ()
    {
        redDotImage = gameObject;
        // Stores the authored scale as the pop-in target before it is zeroed.
        localScale = gameObject.transform.localScale;
        RedDotImageAnimPlay ();
    }

    private void RedDotImageAnimPlay ()
    {
        redDotImage.transform.DOScale (Vector3.zero, 0);
        // 红点的节奏，第一下和第二下抖动衔接得比较紧密，第三下迟点，抖动完了还有一定时间间隔，重复这个节奏
        // 第一下之前的第一个间隔时间处理在外部
        redDotImage.transform.DOScale (localScale, 0.8f).SetDelay (0.8f).SetEase (Ease.OutElastic).OnComplete (() => 
        {
            seq = DOTween.Sequence ();
            seq.AppendInterval (0.5f);
            seq.Append (redDotImage.transform.DORotate(new Vector3 (0,0,15), 0.15f));
            seq.Append (redDotImage.transform.DORotate (new Vector3 (0, 0, -10), 0.2f));
            seq.Append (redDotImage.transform.DORotate (new Vector3 (0, 0, 5), 0.15f));
            seq.Append (redDotImage.transform.DORotate (new Vector3 (0, 0, 0), 0.05f));
            // One loop lasts 0.5 + 0.55 + 5.5 = 6.55s.
            seq.AppendInterval (5.5f);
            seq.SetLoops (-1);
        });
    }

    void OnEnable()
    {
        if (seq != null) seq.Restart(true);
    }

    void OnDisable()
    {
        if (seq != null) seq.Pause();
    }
}
