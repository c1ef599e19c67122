// Stands in for Unity UI Extensions' VRInputModule, the input module that VRCursor drives: it keeps
// the cursor position and sends the cursor's submit, enter and exit to the object under it through
// the EventSystem's handlers.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class VRInputModule : MonoBehaviour
    {
        public static GameObject targetObject;
        public static Vector3 cursorPosition;

        public static void PointerSubmit(GameObject obj)
        {
            targetObject = obj;
            BaseEventData data = new BaseEventData(EventSystem.current);
            data.selectedObject = targetObject;
            ExecuteEvents.Execute(targetObject, data, ExecuteEvents.submitHandler);
        }

        public static void PointerEnter(GameObject obj)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.pointerEnter = obj;
            data.pointerCurrentRaycast = new RaycastResult { gameObject = obj, worldPosition = cursorPosition };
            ExecuteEvents.Execute(obj, data, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.Execute(obj, data, ExecuteEvents.selectHandler);
        }

        public static void PointerExit(GameObject obj)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(obj, data, ExecuteEvents.pointerExitHandler);
            ExecuteEvents.Execute(obj, data, ExecuteEvents.deselectHandler);
        }
    }
}
