// Stand-in for Unity's Input: the mouse and keys as the host sets them for each frame; no touches.
namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Escape
    }

    public enum TouchPhase
    {
        Began
    }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
    }

    public static class Input
    {
        // Pixels from the bottom left of the screen.
        public static Vector3 mousePosition { get; internal set; }
        internal static bool buttonDown;
        internal static bool button;
        internal static bool buttonUp;
        internal static KeyCode keyDown;

        internal static void Reset()
        {
            mousePosition = Vector3.zero;
            buttonDown = button = buttonUp = false;
            keyDown = KeyCode.None;
        }

        /// <summary>
        /// Only button 0, the left, can read as pressed in this stub, whereas Unity also reports
        /// the right and middle buttons as 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int index)
        {
            return index == 0 && buttonDown;
        }

        public static bool GetMouseButton(int index)
        {
            return index == 0 && button;
        }

        public static bool GetMouseButtonUp(int index)
        {
            return index == 0 && buttonUp;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key != KeyCode.None && key == keyDown;
        }

        public static int touchCount { get { return 0; } }

        public static Touch[] touches { get { return new Touch[0]; } }
    }
}
