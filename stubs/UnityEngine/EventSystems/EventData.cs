// Stand-in for Unity's UnityEngine.EventSystems event data: BaseEventData, PointerEventData, AxisEventData, RaycastResult.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public bool used { get; private set; }
        public void Use() { used = true; }

        /// <summary>The event system's selected object.</summary>
        public GameObject selectedObject
        {
            // With no event system, this stub reads null and ignores sets, unlike Unity, whose
            // property goes straight to the event system and throws NullReferenceException.
            get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;

    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        /// <summary>The camera of the canvas that was pressed (none for an overlay canvas).</summary>
        public Camera pressEventCamera { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}
