// Stand-in for the engine's immediate-mode GUI: draws nothing; GUI.Button reports a left click inside its rect this frame.
namespace UnityEngine
{
    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();

        /// <summary>
        /// Here it fires when the left button goes down over the rect, with mouse y flipped to
        /// top-left GUI coordinates; Unity's GUI.Button returns true when the click is released
        /// over the button.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            Vector3 m = Input.mousePosition;
            return Input.GetKeyDown(KeyCode.Mouse0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
        }

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void Space(float pixels) { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Box(GUIContent content, params GUILayoutOption[] options) { }
        /// <summary>
        /// Always false here, so layout buttons never report a click, unlike Unity, which returns
        /// true when one is clicked.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(width, true); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(height, false); }
    }

    public sealed class GUILayoutOption
    {
        public readonly float value;
        public readonly bool isWidth;
        public GUILayoutOption(float value, bool isWidth) { this.value = value; this.isWidth = isWidth; }
    }

    public class GUIContent
    {
        public Texture image;
        public GUIContent(Texture image) { this.image = image; }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment;
        public Font font;
        public int fontSize;
        public bool wordWrap;
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;

        // The rect is the transform's viewport position and scale in pixels, grown by pixelInset.
        public bool HitTest(Vector3 screenPosition)
        {
            Vector3 p = transform.position, s = transform.localScale;
            float w = s.x * Screen.width, h = s.y * Screen.height;
            float x = p.x * Screen.width - w * 0.5f + pixelInset.x, y = p.y * Screen.height - h * 0.5f + pixelInset.y;
            return screenPosition.x >= x && screenPosition.x < x + w + pixelInset.width
                && screenPosition.y >= y && screenPosition.y < y + h + pixelInset.height;
        }
    }
}
