// Stand-in for UnityEngine.EventSystems (no Unity on .NET): the pointer handler interfaces and the
// event data a caller (the host or a test) fills in and passes to them; nothing raycasts by itself.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }

    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}
