/*
 * Loops a bobbing motion forever. The transform dips by distance and comes back up twice, tilting
 * by angle on the first rise and rotating back on the second dip.
 */
using DG.Tweening;
using UnityEngine;

public class AmazingHeadAnim : MonoBehaviour
{
    public float delay;
    public float distance = 12f;
    public float angle = 5f;
    public float duration = 0.8f;

    private float originY;
    private Vector3 originRotation;

    private void Awake()
    {
        // The resting pose is captured in Awake so the sequence built in Start offsets from it.
        originY = transform.localPosition.y;
        originRotation = transform.localRotation.eulerAngles;
    }

    private void Start()
    {
        Sequence seq = DOTween.Sequence();
        seq.SetDelay(delay);
        seq.Append(transform.DOLocalMoveY(originY - distance, duration));
        seq.Append(transform.DOLocalMoveY(originY, duration));
        seq.Join(transform.DOLocalRotate(originRotation + new Vector3(0f, 0f, angle), duration));
        seq.Append(transform.DOLocalMoveY(originY - distance, duration));
        // Joining a rotation 1.5 times as long stretches this step, so the final rise waits for it
        // to finish and the object holds low for half a duration.
        seq.Join(transform.DOLocalRotate(originRotation, 1.5f *duration));
        seq.Append(transform.DOLocalMoveY(originY, duration));
        seq.SetLoops(-1);
        seq.Play();
    }
}
