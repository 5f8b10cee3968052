/*
 * Fades a text label in while scaling it up, holds it, fades it out and then deactivates its
 * GameObject. The whole sequence lasts 0.55s: the joined 0.2s scale sets the first step, then a
 * 0.2s hold and a 0.15s fade.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FadeInOut : MonoBehaviour
{
    public Text targetText;

    private void Awake()
    {
        // Zero duration makes the text transparent at once, so it does not flash before Start.
        targetText.DOFade(0, 0);
    }

    void Start () {
        Sequence seq =  DOTween.Sequence();
        seq.Append(targetText.DOFade(1, 0.1f));
        seq.Join(targetText.transform.DOScale(new Vector3(1,1), 0.2f));
        seq.AppendInterval(0.2f);
        seq.Append(targetText.DOFade(0, 0.15f));
        seq.AppendCallback(()=>
        {
           targetText.gameObject.SetActive(false);
        });
        seq.Play();

    }
}
