/*
 * Sweeps the SaoImage child across the shop button every few seconds: a 3s wait, then a 1s move to
 * local X 200, looping forever.
 */
using UnityEngine;
using DG.Tweening;

public class ShopButtonSao : MonoBehaviour
{
    private Transform sao;
    float speed = 1f;
    float intervalTime = 3f;

    Sequence seq;

    void Start()
    {
        // Needs the child path MaskImage/SaoImage to exist under this object.
        sao = transform.Find("MaskImage/SaoImage");

        seq = DOTween.Sequence();
        seq.AppendInterval(intervalTime);
        seq.Append(sao.DOLocalMoveX(200,speed));
        seq.SetLoops(-1);
        seq.Play();
    }
}
