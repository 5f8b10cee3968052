/*
 * Pooled UI block that shows an answer's word and can fade out. SetData prepares a reused block:
 * it stores the answer, sets the text, stops any fade left from an earlier use, restores full
 * opacity and turns collision back on. OnCollitionEnter turns collision off again until the next
 * SetData, and OnKill stops the fade when the block is killed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SnakeBlock : MonoPoolObject
{
    [SerializeField] protected CanvasGroup canvasGroup;
    [SerializeField] protected Image bgImage;
    [SerializeField] protected Text wordText;
    [SerializeField] protected Sprite[] bgSpriets;

    public bool IsCollitionEnabled { get; protected set; }

    public AnswerInfo AnswerInfo { get; protected set; }

    protected Tweener tweener;

    public override void OnInit()
    {
        base.OnInit();
    }

    public void SetSize( Vector2 size )
    {
        myRectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, size.x );
        myRectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, size.y );
    }

    public void SetData( AnswerInfo answerInfo )
    {
        this.AnswerInfo = answerInfo;
        this.wordText.text = this.AnswerInfo.word;
        tweener.Kill();
        tweener = null;
        canvasGroup.alpha = 1;
        IsCollitionEnabled = true;
    }

    public void OnCollitionEnter()
    {
        IsCollitionEnabled = false;
    }

    public override void OnKill()
    {
        base.OnKill();
        tweener.Kill();
        tweener = null;
    }

    public void Disappear()
    {
        tweener = canvasGroup.DOFade( 0, 0.25f );
    }
}
