// Stand-in for Unity's engine (UnityEngine.dll): IMGUI, the screen and the application. A plain
// renderer: it keeps the labels that the current frame drew, so a run can print them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType { Repaint = 7 }
    public enum TextAnchor { MiddleLeft = 3, MiddleCenter = 4 }
    public enum FontStyle { Normal, Bold }

    public class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public FontStyle fontStyle { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; private set; } = new GUIStyleState();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment;
            fontStyle = other.fontStyle;
            fontSize = other.fontSize;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }
    }

    public class GUISkin
    {
        public GUIStyle label { get; } = new GUIStyle();
    }

    public static class GUI
    {
        public static readonly List<string> drawnLabels = new List<string>();
        public static GUISkin skin { get; } = new GUISkin();
        /// <summary>
        /// Unity draws the texture; this stub draws nothing.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }
        public static void Label(Rect position, string text, GUIStyle style) => drawnLabels.Add(text);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 here, unlike Unity, which reports the current screen width.
        /// </summary>
        public static int width => 1920;
    }
}
