// Stand-in for Unity's UnityEngine.UI graphics: Graphic, MaskableGraphic, Text, Image, VertexHelper, Mask and
// GraphicRaycaster. They hold what would be drawn; a raycast tests the graphics' rectangles on the screen.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<Vector3> _positions = new List<Vector3>();
        readonly List<int> _indices = new List<int>();

        public int currentVertCount => _positions.Count;
        public void Clear() { _positions.Clear(); _indices.Clear(); }
    }

    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>The nearest canvas above the graphic.</summary>
        public Canvas canvas => GetComponentInParent<Canvas>();

        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }

        /// <summary>Whether a screen point falls on the graphic: inside its rectangle and inside the rectangle of
        /// every enabled Mask above it.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var rt = t as RectTransform;
                var mask = t.GetComponent<Mask>();
                if (t == transform || (mask != null && mask.enabled))
                    if (rt == null || !RectTransformUtility.RectangleContainsScreenPoint(rt, sp, eventCamera)) return false;
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.blocksRaycasts) return false;
                    if (group.ignoreParentGroups) break;
                }
            }
            return true;
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        float _fillAmount = 1f;
        Sprite _overrideSprite;

        public Sprite sprite { get; set; }

        /// <summary>The sprite shown instead of <see cref="sprite"/> while set.</summary>
        public Sprite overrideSprite { get { return _overrideSprite != null ? _overrideSprite : sprite; } set { _overrideSprite = value; } }

        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
    }

    public class Mask : UIBehaviour { }

    public class GraphicRaycaster : UIBehaviour
    {
        /// <summary>Adds the graphics of this raycaster's canvas under the pointer, with their drawing order.</summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isActiveAndEnabled) return;
            Camera cam = canvas.EventCamera;
            int order = canvas.rootCanvas.sortingOrder, depth = 0;
            var graphics = new List<Graphic>();
            Collect(canvas.transform, canvas, graphics);
            foreach (var g in graphics)
            {
                depth++;
                if (!g.raycastTarget || !g.Raycast(eventData.position, cam)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, depth = depth, sortingOrder = canvas.overrideSorting || canvas.isRootCanvas ? canvas.sortingOrder : order,
                    screenPosition = eventData.position, worldPosition = g.transform.position,
                });
            }
        }

        // The graphics whose nearest canvas is this one, in drawing order (parents before children, siblings in order).
        static void Collect(Transform t, Canvas canvas, List<Graphic> into)
        {
            if (!t.gameObject.activeInHierarchy) return;
            if (t != canvas.transform && t.GetComponent<Canvas>() != null) return;
            var g = t.GetComponent<Graphic>();
            if (g != null) into.Add(g);
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), canvas, into);
        }
    }
}
