// Stand-ins for the engine's UI pieces src uses: Canvas, RectTransform, RectTransformUtility and UI.Image; nothing is laid out or drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }

    public static class RectTransformUtility
    {
        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            // Without a camera Unity starts this ray at z -100; here it starts at 0.
            return cam != null ? cam.ScreenPointToRay(screenPos) : new Ray(screenPos, Vector3.forward);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : (Vector2)worldPoint;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 delta;
    }
}
