// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle, GUIContent, TextAnchor) and Gizmos. OnGUI and
// OnDrawGizmos are never called here and nothing is drawn; the calls only keep their settings.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUIContent
    {
        public static GUIContent none { get; } = new GUIContent();

        public string text { get; set; } = "";
    }

    public static class GUI
    {
        public static Color backgroundColor { get; set; } = Color.white;

        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
