/*
 * Bounces the object twice upward by distance in local Y, then pauses for interval, and repeats
 * forever as a DOTween sequence built in Start. Each leg of the bounce lasts duration.
 */
using DG.Tweening;
using UnityEngine;

public class JumpAnim : MonoBehaviour
{
    private float originY;
    public float distance = 20;
    public float duration = 0.2f;
    public float interval = 0.5f;

    private void Awake()
    {
        // Captured in Awake, which runs before Start builds the tweens, so every leg targets one
        // fixed rest height.
        originY = this.gameObject.transform.localPosition.y;
    }

    // Start is called before the first frame update
    void Start()
    {
        Sequence seq=DOTween.Sequence();
        
        seq.Append(this.gameObject.transform.DOLocalMoveY(originY + distance, duration));
        seq.Append(this.gameObject.transform.DOLocalMoveY(originY, duration));
        seq.Append(this.gameObject.transform.DOLocalMoveY(originY + distance, duration));
        seq.Append(this.gameObject.transform.DOLocalMoveY(originY, duration));
        seq.AppendInterval(interval);

        // A loop count of -1 repeats the whole sequence without end; with the defaults one cycle
        // takes 4 × 0.2 + 0.5 = 1.3 seconds.
        seq.SetLoops(-1);

        seq.Play();
    }
}
