/*
 * An animated amount label whose number turns blue at 60 or more and red below 60. The color is
 * applied again each time the base class sets the label.
 */
using DG.Tweening;
using UnityEngine;

public class CoinGroup : AnimateText
{
    private Color red = new Color(0.9764706f, 0.29803923f, 0.29803923f);

    private Color blue = new Color(0.29803923f, 0.8745098f, 0.9764706f);

    protected override void SetAmountLabel()
    {
        base.SetAmountLabel();
        amountLabel.color = ((curAmount >= 60) ? blue : red);
    }
}
