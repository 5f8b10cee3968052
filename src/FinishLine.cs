/*
 * Provides a pooled finish-line object whose RectTransform and BoxCollider2D are kept the same
 * size by SetSize. SetData attaches the answer and returns the object to a visible, collidable
 * state for reuse. Disappear turns off the collider and fades the canvas group out over a quarter
 * second. OnKill clears the three particle systems and drops the fade tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FinishLine : MonoPoolObject
{
    public AnswerInfo AnswerInfo { get; protected set; }

    [SerializeField]
    protected CanvasGroup canvasGroup;

    [SerializeField]
    protected Image bgImage;

    [SerializeField]
    protected ParticleSystem systemOrange;

    [SerializeField]
    protected ParticleSystem systemYellow;

    [SerializeField]
    protected ParticleSystem systemGreen;

    [SerializeField]
    protected BoxCollider2D boxCollider;

    protected Tweener tweener;

    public override void OnInit()
    {
        base.OnInit();
        // OnInit fetches the collider itself, so SetSize and SetData depend on OnInit having run
        // first.
        boxCollider = GetComponent<BoxCollider2D>();
    }

    public void SetSize(Vector2 size)
    {
        myRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        myRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        boxCollider.size = size;
    }

    public void SetData(AnswerInfo answerInfo)
    {
        this.AnswerInfo = answerInfo;

        // A fade left over from a previous Disappear is stopped before alpha is reset, so it
        // cannot carry on and hide the reused line.
        tweener.Kill(false);
        tweener = null;

        canvasGroup.alpha = 1.0f;
        boxCollider.enabled = true;
    }

    public override void OnKill()
    {
        base.OnKill();

        KillTween();

        tweener.Kill(false);
        tweener = null;
    }

    public void Disappear()
    {
        // The collider is turned off before the fade starts, so the line stops reporting hits as
        // soon as it begins to vanish.
        boxCollider.enabled = false;
        tweener = canvasGroup.DOFade(0f, 0.25f);
    }

    private void ShowParticles()
    {
        if (null != systemOrange)
        {
            systemOrange.Play();
        }

        if (null != systemGreen)
        {
            systemGreen.Play();
        }

        if (null != systemYellow)
        {
            systemYellow.Play();
        }
    }

    private void KillTween()
    {
        if (null != systemOrange)
        {
            systemOrange.Clear();
        }

        if (null != systemGreen)
        {
            systemGreen.Clear();
        }

        if (null != systemYellow)
        {
            systemYellow.Clear();
        }
    }
}
