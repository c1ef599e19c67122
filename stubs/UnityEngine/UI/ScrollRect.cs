// Stand-in for Unity's UnityEngine.UI.ScrollRect: the content's place in the viewport as normalized positions, and
// dragging/scrolling that moves the content (clamped to its bounds, no inertia), raising onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        /// <summary>
        /// Unlike Unity, Elastic works exactly like Clamped here: MoveContentTo pulls the content
        /// back inside its bounds at once, whereas Unity lets Elastic content overshoot while
        /// dragging and then springs it back.
        /// </summary>
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        bool _dragging;
        Vector2 _pointerStart;
        Vector3 _contentStart;

        RectTransform viewRect => viewport != null ? viewport : transform as RectTransform;

        // The content's and the view's boxes in the view's local space.
        void GetBounds(out Vector2 contentMin, out Vector2 contentSize, out Vector2 viewMin, out Vector2 viewSize)
        {
            var view = viewRect.rect;
            viewMin = view.min;
            viewSize = view.size;
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
            foreach (var c in corners)
            {
                Vector2 p = viewRect.InverseTransformPoint(c);
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            contentMin = min;
            contentSize = max - min;
            // Content smaller than the view counts as view-sized, grown around its pivot (as Unity does).
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = viewSize[axis] - contentSize[axis];
                if (excess <= 0f) continue;
                contentMin[axis] -= excess * content.pivot[axis];
                contentSize[axis] = viewSize[axis];
            }
        }

        float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            Vector2 cMin, cSize, vMin, vSize;
            GetBounds(out cMin, out cSize, out vMin, out vSize);
            if (cSize[axis] <= vSize[axis]) return vMin[axis] > cMin[axis] ? 1f : 0f;
            return (vMin[axis] - cMin[axis]) / (cSize[axis] - vSize[axis]);
        }

        void SetNormalized(float value, int axis)
        {
            if (content == null) return;
            Vector2 cMin, cSize, vMin, vSize;
            GetBounds(out cMin, out cSize, out vMin, out vSize);
            float hidden = cSize[axis] - vSize[axis];
            float targetMin = vMin[axis] - value * hidden;
            var local = content.localPosition;
            float moved = local[axis] + targetMin - cMin[axis];
            if (Mathf.Abs(local[axis] - moved) <= 0.01f) return;
            local[axis] = moved;
            content.localPosition = local;
            // Here, and in MoveContentTo, onValueChanged is raised at once on each change; Unity
            // raises it from LateUpdate, once per frame in which the content or the bounds moved.
            onValueChanged.Invoke(normalizedPosition);
        }

        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        public Vector2 normalizedPosition => new Vector2(GetNormalized(0), GetNormalized(1));

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out _pointerStart);
            _contentStart = content.localPosition;
            _dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out local)) return;
            MoveContentTo(_contentStart + (Vector3)(local - _pointerStart));
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) _dragging = false;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || content == null) return;
            Vector2 delta = data.scrollDelta;
            delta.y *= -1;
            if (vertical && !horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0; }
            if (horizontal && !vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0; }
            // There is no scrollSensitivity: one unit of wheel delta moves the content one unit,
            // as it does in Unity only at that setting's default of 1.
            MoveContentTo(content.localPosition + (Vector3)delta);
        }

        // Moves the content along the allowed axes, kept inside its bounds unless movement is unrestricted.
        void MoveContentTo(Vector3 position)
        {
            var before = content.localPosition;
            if (!horizontal) position.x = before.x;
            if (!vertical) position.y = before.y;
            content.localPosition = position;
            if (movementType != MovementType.Unrestricted)
            {
                Vector2 cMin, cSize, vMin, vSize;
                GetBounds(out cMin, out cSize, out vMin, out vSize);
                var p = content.localPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    float cMax = cMin[axis] + cSize[axis], vMax = vMin[axis] + vSize[axis];
                    if (cMin[axis] > vMin[axis]) p[axis] += vMin[axis] - cMin[axis];
                    else if (cMax < vMax) p[axis] += vMax - cMax;
                }
                content.localPosition = p;
            }
            if (content.localPosition != before) onValueChanged.Invoke(normalizedPosition);
        }
    }
}
