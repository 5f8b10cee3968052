// Stand-in for UnityEngine.UI's Graphic, Image, RawImage and Text (no Unity on .NET): they hold what
// they show (colour, sprite, texture, text) and draw nothing.
namespace UnityEngine.UI
{
    /// <summary>
    /// Holds each graphic's colour, sprite, fill, texture and text as plain values and draws
    /// nothing; Image.overrideSprite falls back to sprite while unset.
    /// </summary>
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        Sprite overrideSpriteValue;
        float fillAmountValue = 1f;

        public Sprite sprite { get; set; }

        public Sprite overrideSprite
        {
            get { return overrideSpriteValue != null ? overrideSpriteValue : sprite; }
            set { overrideSpriteValue = value; }
        }

        public float fillAmount
        {
            get { return fillAmountValue; }
            set { fillAmountValue = Mathf.Clamp01(value); }
        }

        public void SetNativeSize()
        {
            Sprite shown = overrideSprite;
            if (shown != null) rectTransform.sizeDelta = shown.rect.size;
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        string textValue = "";

        public string text
        {
            get { return textValue; }
            set { textValue = value ?? ""; }
        }

        public int fontSize { get; set; } = 14;
    }
}
