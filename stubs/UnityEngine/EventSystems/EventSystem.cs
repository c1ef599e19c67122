// Stand-in for Unity's UnityEngine.EventSystems.EventSystem and UIBehaviour: the current event system, the selected
// object, UI raycasts over the canvases' GraphicRaycasters, and the host's pointer: Press/Release/Click/Drag on the
// object at a hierarchy path, raised the way Unity's touch input module raises them.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        /// <summary>The event system in use: the one set last, or the first active one.</summary>
        public static EventSystem current
        {
            get
            {
                if (s_Current == null || !s_Current.isActiveAndEnabled) s_Current = FindObjectOfType<EventSystem>();
                return s_Current;
            }
            set { s_Current = value; }
        }

        GameObject m_CurrentSelected;

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public bool alreadySelecting { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting || selected == m_CurrentSelected) return;
            alreadySelecting = true;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            alreadySelecting = false;
        }

        /// <summary>Whether the mouse (the first touch) is over a UI object that takes raycasts.</summary>
        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);

        /// <summary>Whether the pointer (a touch's fingerId, or -1 for the mouse) is over a UI object that takes raycasts.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            Vector2 position;
            if (pointerId < 0) position = Input.mousePosition;
            else
            {
                int i = 0;
                for (; i < Input.touchCount; i++) if (Input.GetTouch(i).fingerId == pointerId) break;
                if (i == Input.touchCount) return false;
                position = Input.GetTouch(i).position;
            }
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { pointerId = pointerId, position = position }, results);
            return results.Count > 0;
        }

        /// <summary>Every UI object under the pointer, the topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var raycaster in FindObjectsOfType<GraphicRaycaster>())
                if (raycaster.IsActive()) raycaster.Raycast(eventData, raycastResults);
            raycastResults.Sort((a, b) => b.sortingOrder != a.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
        }

        // ---- Host side: a finger on a UI object ----

        static PointerEventData s_Pointer;

        /// <summary>Puts the finger down on the active object at a hierarchy path; false when there is no such object
        /// or a CanvasGroup above it blocks raycasts.</summary>
        public static bool Press(string path) => Press(GameObject.Find(path));

        /// <summary>Puts the finger down on an active object; false when there is none or a CanvasGroup above it blocks raycasts.</summary>
        public static bool Press(GameObject go)
        {
            if (go == null || !ReachesRaycasts(go)) return false;
            if (s_Pointer != null) Release();
            var es = current;
            var ped = new PointerEventData(es) { pointerId = 0, button = PointerEventData.InputButton.Left };
            ped.position = ped.pressPosition = ScreenPointOf(go);
            var canvas = go.GetComponentInParent<Canvas>();
            ped.pressEventCamera = canvas != null ? canvas.EventCamera : null;
            ped.pointerCurrentRaycast = ped.pointerPressRaycast = new RaycastResult { gameObject = go, screenPosition = ped.position, worldPosition = go.transform.position };
            ped.eligibleForClick = true;
            for (var t = go.transform; t != null; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, ped, ExecuteEvents.pointerEnterHandler);
                ped.hovered.Add(t.gameObject);
            }
            ped.pointerEnter = go;
            if (es != null && ExecuteEvents.GetEventHandler<ISelectHandler>(go) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, ped);
            var pressed = ExecuteEvents.ExecuteHierarchy(go, ped, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            ped.pointerPress = pressed;
            ped.rawPointerPress = go;
            ped.clickTime = Time.unscaledTime;
            ped.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            if (ped.pointerDrag != null) ExecuteEvents.Execute(ped.pointerDrag, ped, ExecuteEvents.initializePotentialDrag);
            s_Pointer = ped;
            return true;
        }

        /// <summary>Moves the pressed finger by a screen offset in some steps, beginning a drag on the first one.</summary>
        public static void MovePointer(Vector2 delta, int steps = 1)
        {
            var ped = s_Pointer;
            if (ped == null) return;
            if (steps < 1) steps = 1;
            for (int i = 0; i < steps; i++)
            {
                ped.delta = delta / steps;
                ped.position += ped.delta;
                if (ped.pointerDrag == null) continue;
                if (!ped.dragging)
                {
                    ExecuteEvents.Execute(ped.pointerDrag, ped, ExecuteEvents.beginDragHandler);
                    ped.dragging = true;
                    if (ped.pointerPress != ped.pointerDrag)
                    {
                        ExecuteEvents.Execute(ped.pointerPress, ped, ExecuteEvents.pointerUpHandler);
                        ped.eligibleForClick = false;
                        ped.pointerPress = null;
                        ped.rawPointerPress = null;
                    }
                }
                ExecuteEvents.Execute(ped.pointerDrag, ped, ExecuteEvents.dragHandler);
            }
        }

        /// <summary>Lifts the finger: up on the pressed object, a click when it is still the click handler, drop and end of drag.</summary>
        public static void Release()
        {
            var ped = s_Pointer;
            if (ped == null) return;
            s_Pointer = null;
            var go = ped.pointerCurrentRaycast.gameObject;
            ped.delta = Vector2.zero;
            ExecuteEvents.Execute(ped.pointerPress, ped, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (ped.pointerPress != null && ped.pointerPress == clickHandler && ped.eligibleForClick)
            {
                ped.clickCount = 1;
                ExecuteEvents.Execute(ped.pointerPress, ped, ExecuteEvents.pointerClickHandler);
            }
            else if (ped.pointerDrag != null && ped.dragging)
                ExecuteEvents.ExecuteHierarchy(go, ped, ExecuteEvents.dropHandler);
            if (ped.pointerDrag != null && ped.dragging) ExecuteEvents.Execute(ped.pointerDrag, ped, ExecuteEvents.endDragHandler);
            ped.eligibleForClick = false;
            ped.pointerPress = null;
            ped.rawPointerPress = null;
            ped.dragging = false;
            ped.pointerDrag = null;
            foreach (var hovered in ped.hovered) ExecuteEvents.Execute(hovered, ped, ExecuteEvents.pointerExitHandler);
            ped.hovered.Clear();
            ped.pointerEnter = null;
        }

        /// <summary>Presses and releases the object at a hierarchy path; false when it could not be pressed.</summary>
        public static bool Click(string path) => Click(GameObject.Find(path));

        /// <summary>Presses and releases an active object; false when it could not be pressed.</summary>
        public static bool Click(GameObject go)
        {
            if (!Press(go)) return false;
            Release();
            return true;
        }

        /// <summary>Presses the object at a hierarchy path, drags it by a screen offset and releases it.</summary>
        public static bool Drag(string path, Vector2 delta, int steps = 5)
        {
            if (!Press(path)) return false;
            MovePointer(delta, steps);
            Release();
            return true;
        }

        // A raycast reaches an object unless a CanvasGroup on its way up blocks raycasts.
        static bool ReachesRaycasts(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.blocksRaycasts) return false;
                    if (group.ignoreParentGroups) break;
                }
            }
            return true;
        }

        // The screen point at the middle of the object: its rectangle's centre on its canvas, or its position seen by the main camera.
        static Vector2 ScreenPointOf(GameObject go)
        {
            var rt = go.transform as RectTransform;
            var canvas = go.GetComponentInParent<Canvas>();
            if (rt != null && canvas != null)
                return RectTransformUtility.WorldToScreenPoint(canvas.EventCamera, rt.TransformPoint(rt.rect.center));
            var cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : Vector2.zero;
        }
    }
}
