// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, Texture). Nothing is
// drawn: each control is recorded for the host, and in a frame with a mouse press the first enabled
// button under the pointer returns true.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class GUISkin : Object
    {
    }

    public class GUIStyle
    {
        public string name;
        public int fontSize;

        public GUIStyle(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// This makes a new style that only carries the name, unlike Unity, which looks the named
        /// style up in the current skin.
        /// </summary>
        public static implicit operator GUIStyle(string name)
        {
            return new GUIStyle(name);
        }
    }

    /// <summary>
    /// One control drawn in a GUI pass.
    /// </summary>
    internal class GuiControl
    {
        public string kind;
        public Rect rect;
        public string text;
        public string style;
        public bool enabled;
    }

    public static class GUI
    {
        internal static List<GuiControl> drawn = new List<GuiControl>();
        internal static List<GuiControl> lastDrawn = new List<GuiControl>();
        // The press of this frame in GUI coordinates (y down), if any.
        internal static Vector2? press;
        // Text the host typed into the text field of that number (from 1) for the next pass.
        internal static Dictionary<int, string> typed = new Dictionary<int, string>();
        static bool pressUsed;
        static int fieldCount;

        public static bool enabled { get; set; }
        public static GUISkin skin { get; set; }

        internal static void Reset()
        {
            drawn = new List<GuiControl>();
            lastDrawn = new List<GuiControl>();
            typed.Clear();
        }

        internal static void BeginPass()
        {
            drawn = new List<GuiControl>();
            enabled = true;
            pressUsed = false;
            fieldCount = 0;
            press = Input.GetMouseButtonDown(0) ? new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) : (Vector2?)null;
            GUILayout.BeginPass();
        }

        internal static void EndPass()
        {
            lastDrawn = drawn;
            typed.Clear();
        }

        internal static bool Record(string kind, Rect rect, string text, GUIStyle style)
        {
            drawn.Add(new GuiControl { kind = kind, rect = rect, text = text, style = style == null ? null : style.name, enabled = enabled });
            if (kind == "Button" && enabled && !pressUsed && press.HasValue && rect.Contains(press.Value))
            {
                pressUsed = true;
                return true;
            }
            return false;
        }

        internal static string Field(Rect rect, string text)
        {
            fieldCount++;
            if (typed.ContainsKey(fieldCount))
            {
                text = typed[fieldCount];
            }
            Record("TextField", rect, text, null);
            return text;
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Record("Button", position, text, style);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Record("Label", position, text, style);
        }

        public static void Box(Rect position, string text)
        {
            Record("Box", position, text, null);
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            Record("Box", position, text, style);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("Texture", position, image == null ? null : image.name, null);
        }
    }

    /// <summary>
    /// Automatic layout: controls are stacked down the current area in rows of one height.
    /// </summary>
    public static class GUILayout
    {
        const float RowHeight = 40;
        static Rect area;
        static float cursor;

        internal static void BeginPass()
        {
            area = new Rect(0, 0, Screen.width, Screen.height);
            cursor = 0;
        }

        /// <summary>
        /// Every row is the area's full width and 40 pixels high whatever it holds, whereas Unity's
        /// layout sizes rows from their style and content.
        /// </summary>
        static Rect NextRow()
        {
            var rect = new Rect(area.x, area.y + cursor, area.width, RowHeight);
            cursor += RowHeight;
            return rect;
        }

        public static void BeginArea(Rect screenRect)
        {
            area = screenRect;
            cursor = 0;
        }

        /// <summary>
        /// Rows after an area start again at the top of the whole screen, unlike Unity, which goes
        /// on with the enclosing layout.
        /// </summary>
        public static void EndArea()
        {
            BeginPass();
        }

        public static void BeginVertical(GUIStyle style)
        {
        }

        public static void EndVertical()
        {
        }

        /// <summary>
        /// The position comes back unchanged, so nothing ever scrolls, unlike Unity, which returns
        /// the position that the user scrolled to.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static void Label(string text)
        {
            GUI.Record("Label", NextRow(), text, null);
        }

        public static void Label(string text, GUIStyle style)
        {
            GUI.Record("Label", NextRow(), text, style);
        }

        public static bool Button(string text)
        {
            return GUI.Record("Button", NextRow(), text, null);
        }

        public static bool Button(string text, GUIStyle style)
        {
            return GUI.Record("Button", NextRow(), text, style);
        }

        public static string TextField(string text)
        {
            return GUI.Field(NextRow(), text);
        }
    }
}
