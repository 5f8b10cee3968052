/*
 * Provides a pooled food item. Its full alpha comes back on revive, and Disappear fades it out.
 * When something tagged "Snake" enters its trigger, it sends a "foodCollision" event that carries
 * this instance.
 */
using DG.Tweening;
using static Reg;
using UnityEngine;
using UnityEngine.UI;

public class Food : MonoPoolObject
{
    [SerializeField]
    protected Image bgImage;

    [SerializeField]
    protected CircleCollider2D collider;

    protected Tweener tweener;

    public void SetSize(Vector2 size)
    {
        myRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        myRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
    }

    public override void OnRevive(bool autoActive)
    {
        // Alpha is set back to 1 before the base revive, so a food item that faded out before
        // recycling shows up fully visible again.
        bgImage.SetAlpha(1);

        base.OnRevive(autoActive);
    }

    public override void OnKill()
    {
        base.OnKill();

        tweener.Kill(false);
        tweener = null;
    }

    public void Disappear()
    {
        tweener = bgImage.DOFade(0f, 0.25f);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Snake"))
        {
            EventDispatcher.DispatchEventWith("foodCollision", this);
        }
    }
}
