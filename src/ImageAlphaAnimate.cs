/*
 * Supplies the alpha hooks that AlphaAnimate overrides, reading and writing the alpha of an Image,
 * found on this object in Awake when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageAlphaAnimate : AlphaAnimate
{
    public Image targetImage;

    void Awake()
    {
        if (null == targetImage)
        {
            targetImage = GetComponent<Image>();
        }

    }

    protected override float GetAlphaValue()
    {
        return targetImage.color.a;
    }

    protected override void SetAlphaValue(float alpha)
    {
        targetImage.SetAlpha(alpha);
    }
}
