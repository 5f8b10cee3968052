/*
 * Sets the background and avatar sprites on two serialized Image fields of an avatar widget.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarGroup : MonoBehaviour
{
    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private Image avatar;

    public void SetBackground(Sprite sprite)
    {
        backgroundImage.sprite = sprite;
    }

    public void SetAvatar(Sprite sprite)
    {
        avatar.sprite = sprite;
    }
}
