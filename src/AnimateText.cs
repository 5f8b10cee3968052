/*
 * Displays an integer on a Text label, counting toward new values with a DOTween int tween. It
 * abbreviates large numbers with B, M or K suffixes. amount holds the target, curAmount the value
 * on screen, and each new target kills any running tween first.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

public class AnimateText : MonoBehaviour
{
    public RectTransform myTransform;
    public Text amountLabel;
    
    protected int amount = -100;
    protected int curAmount = 0;
    protected Tweener tweener = null;

    void Awake()
    {
        if (null == myTransform)
        {
            myTransform = this.GetComponent<RectTransform>();
        }
    }

    public void Init(int amount)
    {
        this.amount = amount;
        // Sets both target and display directly, with no animation.
        this.UpdateAmount(amount);
    }

    public void SetAmount(int value, bool animate = true)
    {
        if (value != amount)
        {
            tweener.Kill();
            tweener = null;
            amount = value;
            if (animate)
            {
                // Counts from the displayed curAmount, which may be mid-tween, to the new target
                // over 0.3 s.
                tweener = DOTween.To(() => { return curAmount; }, (x) =>
                {
                    UpdateAmount(x);
                }, amount, 0.3f);
            }
            else
            {
                UpdateAmount(amount);
            }
        }
    }

    /// <summary>
    /// Same as the animated SetAmount path, but with a caller-chosen duration.
    /// </summary>
    public void SetAmountDur(int value, float duration = 0.3f)
    {
        if (value != amount)
        {
            tweener.Kill();
            tweener = null;
            amount = value;
            tweener = DOTween.To(() => { return curAmount; }, (x) =>
            {
                UpdateAmount(x);
            }, amount, duration);
        }
    }

    protected void UpdateAmount(int value)
    {
        curAmount = value;
        SetAmountLabel();
    }

    /// <summary>
    /// Integer division truncates, and "+" marks a value above an exact boundary. 2,147,483,647
    /// shows "2B+", 1,500,000 shows "1M+", 250,000 shows "250K+", 100,000 shows "100K", and 99,999
    /// and negatives show in full.
    /// </summary>
    protected virtual void SetAmountLabel()
    {
        if(curAmount > 1000000000)
        {
            amountLabel.text = string.Format("{0}B+", curAmount/1000000000);
        }
        else if(curAmount == 1000000000)
        {
            amountLabel.text = string.Format("{0}B", curAmount/1000000000);
        }
        else if(curAmount > 1000000)
        {
            amountLabel.text = string.Format("{0}M+", curAmount/1000000);
        }
        else if(curAmount == 1000000)
        {
            amountLabel.text = string.Format("{0}M", curAmount/1000000);
        }
        else if(curAmount > 100000)
        {
            amountLabel.text = string.Format("{0}K+", curAmount/1000);
        }
        else if(curAmount == 100000)
        {
            amountLabel.text = string.Format("{0}K", curAmount/1000);
        }
        else
        {
            amountLabel.text = string.Format("{0}", curAmount);
        }
    }
}
