/*
 * Loops a breathing fade on this object's Image, from 0.1 alpha to full over 1.6s, starting
 * delayTime seconds after each enable.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LightBreathing : MonoBehaviour
{
    private Sequence seq;

    //在btnHuoDong显示后，延迟该时间启动呼吸光
    public float delayTime;

    private void Awake()
    {
        seq =  DOTween.Sequence();
        seq.Append(GetComponent<Image>().DOFade(0.1f, 0.8f));
        seq.Append(GetComponent<Image>().DOFade(1, 0.8f));
        // -1 loops forever; OnEnable and OnDisable control it after this.
        seq.SetLoops(-1);
    }

    void OnEnable()
    {
        // A Z-scale tween to 1 serves as a delay timer of delayTime seconds before the loop plays;
        // OnDisable's DOKill cancels it if disabled early.
        transform.DOScaleZ(1, delayTime).OnComplete(()=>
            {
                seq.Play();
            });
    }

    void OnDisable()
    {
        transform.DOKill();
        seq.Pause();
    }
}
