// Stand-in for Unity's canvas UI (uGUI): Canvas, RectTransform, UnityEngine.UI's Button and Text,
// UnityEngine.Events and the EventSystem that clicks canvas buttons. One canvas pixel is one screen
// pixel; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>
        /// The rectangle on the screen, in pixels from the bottom left: x, y, width, height.
        /// </summary>
        internal Rect ScreenRect()
        {
            var parentRect = parent as RectTransform;
            Rect area = parentRect == null || parentRect.GetComponent<Canvas>() != null
                ? new Rect(0, 0, Screen.width, Screen.height)
                : parentRect.ScreenRect();
            float anchorX = area.x + area.width * anchorMin.x + anchoredPosition.x;
            float anchorY = area.y + area.height * anchorMin.y + anchoredPosition.y;
            return new Rect(anchorX - pivot.x * sizeDelta.x, anchorY - pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        }

        internal bool ContainsPointer()
        {
            return ScreenRect().Contains(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            listeners.ToList().ForEach(call => call());
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public UnityEngine.Events.UnityEvent onClick = new UnityEngine.Events.UnityEvent();
    }

    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }

        /// <summary>
        /// The active elements under active canvases, topmost (newest) first.
        /// </summary>
        internal static IEnumerable<RectTransform> Elements()
        {
            return Player.Objects().Select(gameObject => gameObject.transform).OfType<RectTransform>()
                .Where(element => element.GetComponent<Canvas>() == null && UnderCanvas(element))
                .Reverse();
        }

        static bool UnderCanvas(Transform element)
        {
            return element.parent != null && (element.parent.GetComponent<Canvas>() != null || UnderCanvas(element.parent));
        }

        public bool IsPointerOverGameObject()
        {
            return Elements().Any(element => element.ContainsPointer());
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return IsPointerOverGameObject();
        }

        /// <summary>
        /// Called by the player loop before the scripts' Update: a press clicks the button under it.
        /// </summary>
        internal static void Process()
        {
            if (!Input.GetMouseButtonDown(0) || current == null)
            {
                return;
            }
            var pressed = Elements().FirstOrDefault(element => element.ContainsPointer() && element.GetComponent<UnityEngine.UI.Button>() != null);
            if (pressed != null)
            {
                pressed.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            }
        }
    }
}
