/*
 * Presses a button's visuals down while the pointer is held and lifts them back on release or
 * exit. Each press moves the single content object and every non-null entry in contents down by
 * contentMoveOffset. The later release moves them up by the same amount. The movedDown flag pairs
 * each move down with exactly one move up.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class AdjustButtonContent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public GameObject content;
    public GameObject[] contents;

    public float contentMoveOffset = 6f;
    /// <summary>
    /// True between a move down and its matching move up, so repeated down events cannot stack
    /// offsets.
    /// </summary>
    private bool movedDown = false;

    public void OnPointerDown (PointerEventData eventData)
    {
        if (!movedDown)
        {
            MoveDown ();
            movedDown = true;
        }
    }

    public void OnPointerUp (PointerEventData eventData)
    {
        if (movedDown)
        {
            MoveUp ();
            movedDown = false;
        }
    }

    /// <summary>
    /// Leaving the button while held restores the content, so a drag-off without release does not
    /// leave it pressed.
    /// </summary>
    public void OnPointerExit (PointerEventData eventData)
    {
        if (movedDown)
        {
            MoveUp ();
            movedDown = false;
        }
    }

    private void MoveDown ()
    {
        if (content != null)
        {
            // DOKill(true) completes any running tween first, so the new target is computed from
            // the final resting Y rather than a mid-animation Y; this keeps down and up moves
            // symmetric.
            content.transform.DOKill (true);
            content.transform.DOLocalMoveY (content.transform.localPosition.y - contentMoveOffset, 0.1f);
        }

        if (contents != null)
        {
            foreach (var go in contents)
            {
                if (go != null)
                {
                    go.transform.DOKill (true);
                    go.transform.DOLocalMoveY (go.transform.localPosition.y - contentMoveOffset, 0.1f);
                }
            }
        }
    }

    private void MoveUp ()
    {
        if (content != null)
        {
            content.transform.DOKill (true);
            content.transform.DOLocalMoveY (content.transform.localPosition.y + contentMoveOffset, 0.1f);
        }

        if (contents != null)
        {
            foreach (var go in contents)
            {
                if (go != null)
                {
                    go.transform.DOKill (true);
                    go.transform.DOLocalMoveY (go.transform.localPosition.y + contentMoveOffset, 0.1f);
                }
            }
        }
    }
}
