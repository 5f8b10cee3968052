/*
 * Periodically plays a hint animation on this object. The animation blinks lightImage while the
 * object bobs up and wobbles in rotation. Update accumulates time and fires Anim each time
 * waitTime is reached, then starts counting from zero. Callers push the next firing back with
 * ResetCurrentTime or change the period with SetCurrentTime.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class HintLight : MonoBehaviour
{
    public float currentTime;
    public float waitTime = 10;
    private float minTime = 2;

    public Image lightImage;
    Sequence tweener;


    void Anim()
    {
        // Stops the previous cycle without completing it before building a new one.
        tweener.Kill(false);
        tweener = DOTween.Sequence();

        Sequence seq0 = DOTween.Sequence();
        seq0.Append(lightImage.DOFade(1,0.2f));
        seq0.Append(lightImage.DOFade(0.5f,0.2f));
        seq0.Append(lightImage.DOFade(1,0.2f));
        seq0.Append(lightImage.DOFade(0.5f,0.2f));
        seq0.Append(lightImage.DOFade(0,0.2f));
        tweener.Append(seq0);

        // The bob returns to the Y read at the start of this cycle; all three parts last 1.0s and
        // run in parallel.
        float init_y = transform.localPosition.y;
        Sequence seq3 = DOTween.Sequence();
        seq3.Append(transform.DOLocalMoveY(init_y + 12f, 0.5f));
        seq3.Append(transform.DOLocalMoveY(init_y, 0.5f));
        tweener.Join(seq3);
        Sequence seq4 = DOTween.Sequence();
        seq4.Append(transform.DOLocalRotate(new Vector3(0, 0, 15), 0.2f));
        seq4.Append(transform.DOLocalRotate(new Vector3(0, 0, -12), 0.2f));
        seq4.Append(transform.DOLocalRotate(new Vector3(0, 0, 9), 0.2f));
        seq4.Append(transform.DOLocalRotate(new Vector3(0, 0, -6), 0.2f));
        seq4.Append(transform.DOLocalRotate(new Vector3(0, 0, 0), 0.2f));
        tweener.Join(seq4);
    }

    void OnDestroy()
    {
        tweener.Kill(false);
    }

    /// <summary>
    /// Clamps the period to at least minTime: a request of 1 becomes 2. It also restarts the count.
    /// </summary>
    public void SetCurrentTime(float waitTime)
    {
        if(waitTime < minTime)
        {
            this.waitTime = minTime;
        }else
        {
            this.waitTime = waitTime;
        }
        currentTime = 0;
    }

    public void ResetCurrentTime()
    {
        currentTime = 0;
    }

    private void Update()
    {
        if(currentTime < waitTime)
        {
            currentTime += Time.deltaTime;
        }else
        {
            currentTime = 0;
            Anim();
        }
    }
}
