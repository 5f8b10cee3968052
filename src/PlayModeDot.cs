using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level-clear progress dot for a tried play mode, showing that mode's icon.
/// </summary>
public class PlayModeDot : MonoBehaviour
{
    public RectTransform myRectTransform;

    [SerializeField]
    protected Image iconImage;

    [SerializeField]
    protected Sprite[] modeSprites;

    void Awake()
    {
        if (null == myRectTransform)
            myRectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// mode is 1-based as in SnakeGuideDialogParam (1 snake ... 7 lenovo); out of range keeps the
    /// current icon.
    /// </summary>
    public void setPlayMode(int mode)
    {
        if (null != modeSprites && mode >= 1 && mode <= modeSprites.Length)
        {
            iconImage.sprite = modeSprites[mode - 1];
        }
    }
}
