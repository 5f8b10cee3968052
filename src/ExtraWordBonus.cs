/*
 * Shows a private count in a text label, which is changed only through SetCount, and falls back to
 * its own RectTransform when none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtraWordBonus : MonoBehaviour
{
    public RectTransform myTransform;
    public Text countLabel;
    private int count;

    void Awake()
    {
        if (myTransform == null)
        {
            myTransform = GetComponent<RectTransform>();
        }
    }

    public void SetCount(int value)
    {
        count = value;
        countLabel.text = count.ToString();
    }

    public int GetCount()
    {
        return count;
    }
}
