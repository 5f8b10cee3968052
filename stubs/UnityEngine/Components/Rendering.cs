// Stand-in for UnityEngine's Camera, Canvas, CanvasGroup and LineRenderer (no Unity on .NET): they
// hold their properties and render nothing. Screen and world coordinates are taken to be the same
// (ScreenToWorldPoint is the identity), as if one world unit were one pixel. A LineRenderer without a
// material gets a blank one, as a prefab's line always has one.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main { get { return FindObjectOfType<Camera>(); } }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }

        public string sortingLayerName { get; set; } = "Default";
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool blocksRaycasts { get; set; } = true;
    }

    public class LineRenderer : Component
    {
        Vector3[] points = new Vector3[2];
        Material materialValue;

        public Material material
        {
            get { return materialValue != null ? materialValue : (materialValue = new Material { name = "Default-Line" }); }
            set { materialValue = value; }
        }

        public Color startColor { get; set; } = Color.white;

        public Color endColor { get; set; } = Color.white;

        public float startWidth { get; set; } = 1f;

        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get { return points.Length; }
            set { System.Array.Resize(ref points, value); }
        }

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < points.Length; i++) points[i] = positions[i];
        }
    }
}
