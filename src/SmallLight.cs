/*
 * Sets a light indicator to its shown or hidden look. The star is hidden in both states and the
 * light alpha is 1.0 when shown, 0.6 when hidden. Any stored tween is killed first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SmallLight : MonoBehaviour
{
    [SerializeField]
    private Image lightImage;
    [SerializeField]
    private Image starImage;

    private Tweener tweener;

    public void Show(bool animated)
    {
        tweener.Kill();
        tweener = null;

        starImage.gameObject.SetActive(false);
        lightImage.SetAlpha(1.0f);
    }

    public void Hide(bool animated)
    {
        tweener.Kill();
        tweener = null;

        starImage.gameObject.SetActive(false);
        lightImage.SetAlpha(0.6f);
    }
}
