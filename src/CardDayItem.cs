/*
 * Fills one day cell of a daily bonus strip. It highlights the cell and labels it "Today" when it
 * matches the current day, otherwise it shows a day number; it also shows the bonus amount and a
 * received mark.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CardDayItem : MonoBehaviour
{
    public Image highlightImage;

    public Text dayText;

    public Text bonusText;

    public Image statusImage;

    public void SetInfo(int currentDay, int day, int bonus, bool received)
    {
        if (currentDay == day)
        {
            highlightImage.enabled = true;
            dayText.text = "Today";
        }
        else
        {
            highlightImage.enabled = false;
            // day is zero-based here, so day 0 is labelled "Day 1".
            dayText.text = "Day " + (day + 1).ToString();
        }
        bonusText.text = bonus.ToString();
        statusImage.enabled = received;
    }
}
