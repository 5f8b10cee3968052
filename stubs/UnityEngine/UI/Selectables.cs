// Stand-in for UnityEngine.UI's Selectable, Button, Slider, Scrollbar and InputField (no Unity on
// .NET): they hold their values; Button.onClick really calls its listeners when invoked (a tap is
// onClick.Invoke()).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public struct SpriteState { }

    public class Selectable : MonoBehaviour
    {
        Image imageValue;

        public bool interactable { get; set; } = true;

        public SpriteState spriteState { get; set; }

        public Image image
        {
            get { return imageValue != null ? imageValue : GetComponent<Image>(); }
            set { imageValue = value; }
        }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Slider : Selectable
    {
        float valueHeld;

        public float value
        {
            get { return valueHeld; }
            set { valueHeld = Mathf.Clamp01(value); }
        }
    }

    public class Scrollbar : Selectable
    {
        float sizeHeld = 0.2f;

        public float size
        {
            get { return sizeHeld; }
            set { sizeHeld = Mathf.Clamp01(value); }
        }
    }

    public class InputField : Selectable
    {
        string textValue = "";

        public string text
        {
            get { return textValue; }
            set { textValue = value ?? ""; }
        }

        public Graphic placeholder { get; set; }
    }
}
