/*
 * Holds a tile's rect, its height and its icon image, and swaps the icon sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tile : MonoBehaviour
{
    public RectTransform myTransform;

    [SerializeField]
    protected Image icon;

    public float tileHeight;

    public void SetIcon(Sprite iconSprite)
    {
        icon.sprite = iconSprite;
    }
}
