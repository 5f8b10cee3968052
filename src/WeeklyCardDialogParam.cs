/*
 * Carries a weekly card's record and the current day into its dialog; only the constructor sets
 * them.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class WeeklyCardDialogParam : IDialogParam
{
    public WeeklyCardDialogParam(CardRecord record, int currentDay)
    {
        this.CardRecord = record;
        CurrentDay = currentDay;
    }

    public CardRecord CardRecord { get; private set; }

    public int CurrentDay { get; private set; }
}
