/*
 * A pooled UI bar that stores its requested size and applies both dimensions to its RectTransform,
 * keeping the current anchors.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bar : MonoPoolObject {
    [SerializeField]
    protected Image bgImage;
    public Vector2 Size;

    public void SetSize(Vector2 size) {
        this.Size = size;
        myRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        myRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
    }
}
