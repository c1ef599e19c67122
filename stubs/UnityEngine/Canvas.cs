// Stand-in for Unity's Canvas, CanvasGroup, RenderMode and RectTransformUtility: the canvas
// settings and the plain maths between screen points and rectangles. Nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        RenderMode _renderMode;
        Camera _worldCamera;
        float _scaleFactor = 1f, _planeDistance = 100f;

        public RenderMode renderMode { get { return _renderMode; } set { _renderMode = value; DriveRootRect(); } }
        public Camera worldCamera { get { return _worldCamera; } set { _worldCamera = value; DriveRootRect(); } }
        public float scaleFactor { get { return _scaleFactor; } set { _scaleFactor = value; DriveRootRect(); } }
        public float planeDistance { get { return _planeDistance; } set { _planeDistance = value; DriveRootRect(); } }
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }

        void OnEnable() { DriveRootRect(); }

        // A root screen-space canvas covers the screen, as Unity keeps it: screen-sized (over scaleFactor), centred on the
        // screen in pixels (overlay) or on the plane planeDistance in front of its camera, filling the view.
        void DriveRootRect()
        {
            var rt = transform as RectTransform;
            if (rt == null || _renderMode == RenderMode.WorldSpace || !isRootCanvas || _scaleFactor <= 0f) return;
            Camera cam = _renderMode == RenderMode.ScreenSpaceCamera ? _worldCamera : null;
            float w = cam != null ? cam.pixelWidth : Screen.width, h = cam != null ? cam.pixelHeight : Screen.height;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(w, h) / _scaleFactor;
            float scale = _scaleFactor;
            if (cam == null)
            {
                rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                rt.rotation = Quaternion.identity;
            }
            else
            {
                var ct = cam.transform;
                rt.position = ct.position + ct.forward * _planeDistance;
                rt.rotation = ct.rotation;
                float worldHeight = cam.orthographic ? 2f * cam.orthographicSize : 2f * _planeDistance * (float)System.Math.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                scale = worldHeight / (h / _scaleFactor);
            }
            var parentScale = rt.parent != null ? rt.parent.lossyScale : Vector3.one;
            rt.localScale = new Vector3(parentScale.x != 0f ? scale / parentScale.x : scale, parentScale.y != 0f ? scale / parentScale.y : scale, parentScale.z != 0f ? scale / parentScale.z : scale);
        }

        public bool isRootCanvas
        {
            get
            {
                for (var t = transform.parent; t != null; t = t.parent) if (t.GetComponent<Canvas>() != null) return false;
                return true;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null) root = c; }
                return root;
            }
        }

        /// <summary>The camera the canvas is seen through: none for an overlay canvas (or one without a camera).</summary>
        internal Camera EventCamera => rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : rootCanvas.worldCamera;

        /// <summary>The screen area the canvas covers, in pixels.</summary>
        public Rect pixelRect
        {
            get
            {
                var cam = EventCamera;
                if (renderMode == RenderMode.WorldSpace || cam == null) return new Rect(0, 0, Screen.width, Screen.height);
                return new Rect(cam.rect.x * Screen.width, cam.rect.y * Screen.height, cam.pixelWidth, cam.pixelHeight);
            }
        }

        /// <summary>Brings every root canvas up to date with the screen.</summary>
        public static void ForceUpdateCanvases()
        {
            foreach (var c in FindObjectsOfType<Canvas>()) c.DriveRootRect();
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>Where a world point shows on the screen: through the camera, or as itself on an overlay canvas.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        /// <summary>Where the screen point meets the rectangle's plane, in world space.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            if (cam == null) { worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z); return true; }
            Ray ray = cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(normal, ray.direction);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float distance = Vector3.Dot(normal, rect.position - ray.origin) / denom;
            if (distance < 0f) return false;
            worldPoint = ray.GetPoint(distance);
            return true;
        }

        /// <summary>The screen point in the rectangle's local space (its pivot at the origin).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            // A rectangle scaled to nothing (a hidden widget) covers no screen point.
            if (rect.lossyScale.x == 0f || rect.lossyScale.y == 0f) return false;
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }
    }
}
