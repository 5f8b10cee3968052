using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The hangman's rope: its image's height, changed over duration seconds.
/// </summary>
public class Rope : MonoBehaviour
{
    public Image image;
    public float duration = 0.3f;

    private Tweener tweener;

    public void SetHeight(float height)
    {
        SetHeightFromTo(image.rectTransform.sizeDelta.y, height);
    }

    /// <summary>
    /// Starts at from and grows or shrinks to to; equal values place it at once.
    /// </summary>
    public void SetHeightFromTo(float from, float to)
    {
        if (null != tweener)
        {
            tweener.Kill();
            tweener = null;
        }
        RectTransform rect = image.rectTransform;
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, from);
        if (from != to)
        {
            tweener = rect.DOSizeDelta(new Vector2(rect.sizeDelta.x, to), duration);
        }
    }

    void OnDestroy()
    {
        if (null != tweener)
        {
            tweener.Kill();
        }
    }
}
