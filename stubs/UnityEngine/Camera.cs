// Stand-in for Unity's UnityEngine.Camera: the projection maths between world, viewport and screen points
// (orthographic or perspective), looking down the camera transform's forward axis. Nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var cam in FindObjectsOfType<Camera>())
                    if (cam.isActiveAndEnabled && cam.CompareTag("MainCamera")) return cam;
                return null;
            }
        }

        /// <summary>The camera rendering right now: none, since nothing renders here.</summary>
        public static Camera current => null;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        /// <summary>The part of the screen the camera draws on, in viewport units.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public int pixelWidth => Mathf.Max(1, Mathf.RoundToInt(Screen.width * rect.width));
        public int pixelHeight => Mathf.Max(1, Mathf.RoundToInt(Screen.height * rect.height));
        public float aspect => pixelWidth / (float)pixelHeight;

        // Half the view's height at a distance in front of the camera.
        float HalfHeightAt(float distance) => orthographic ? orthographicSize : distance * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeightAt(local.z);
            if (halfH == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + local.x / (2f * halfH * aspect), 0.5f + local.y / (2f * halfH), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeightAt(position.z);
            var local = new Vector3((position.x - 0.5f) * 2f * halfH * aspect, (position.y - 0.5f) * 2f * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(rect.x * Screen.width + v.x * pixelWidth, rect.y * Screen.height + v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
            => ViewportToWorldPoint(new Vector3((position.x - rect.x * Screen.width) / pixelWidth, (position.y - rect.y * Screen.height) / pixelHeight, position.z));

        /// <summary>The ray from the camera through a screen point, starting on the near clip plane.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : near - transform.position;
            return new Ray(near, direction);
        }
    }
}
