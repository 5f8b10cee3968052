// Stand-in for UnityEngine.UI's ScrollRect and layout components (no Unity on .NET): they hold their
// settings and lay nothing out; ScrollRect.onValueChanged is raised by whoever scrolls (a test),
// not by moving the content.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }

        public UnityEvent<Vector2> onValueChanged { get; } = new UnityEvent<Vector2>();
    }

    public class LayoutElement : MonoBehaviour
    {
        public float preferredWidth { get; set; } = -1f;

        public float preferredHeight { get; set; } = -1f;
    }

    public class VerticalLayoutGroup : MonoBehaviour { }
}
