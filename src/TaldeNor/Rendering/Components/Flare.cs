/*
 * Builds a camera-facing flare mesh once in Awake and fades it in or out each frame depending on
 * whether the camera can see it. The mesh has two submeshes: thin streak quads rotated around the
 * center, and one square core quad. Each submesh uses its own copy of a material. Update turns the
 * object toward the camera (the static override, else Camera.main) and marks the flare hidden when
 * it falls outside the viewport, lies behind the camera, or a collider on the occlusion layers
 * blocks the ray to it. It then moves one shared alpha toward 0 or 1 and caps it separately for
 * each material. Awake must run first, because Update reads the material array it creates.
 */
using UnityEngine;

namespace TaldeNor.Rendering.Components
{
    public class Flare : MonoBehaviour
    {
        #region private member variables

        [SerializeField] private Material _flareMaterial;
        [SerializeField] private Material _flareCoreMaterial;
        [SerializeField] private LayerMask _occludeLayerMask;
        [SerializeField] private float _radius = 1f;
        [SerializeField] private float _coreRadius = 1f;
        [SerializeField] private float _thickness = 0.02f;
        [SerializeField] private float _angleOffset = 45f;
        /// <summary>
        /// Number of streak quads. Awake treats a negative value as zero, which leaves only the
        /// core.
        /// </summary>
        [SerializeField] private int _numDivisions = 2;
        /// <summary>
        /// Seconds for the alpha to move a full unit. Update divides unscaled frame time by this
        /// value, so the fade keeps running while time scale is zero.
        /// </summary>
        [SerializeField] private float _dimDuration = 0.1f;
        [SerializeField] private float _maxAlpha = 0.3f;
        [SerializeField] private float _coreMaxAlpha = 0.8f;
        private Mesh _flareMesh;
        /// <summary>
        /// Shared fade value. Update keeps it between 0 and the larger of the two max alphas.
        /// </summary>
        private float _fFlareAlpha;
        private Material[] _aMaterials;

        #endregion

        #region auto-properties

        /// <summary>
        /// Static, so it is shared by every flare. When null, Update falls back to Camera.main.
        /// </summary>
        public static Camera MainCamera { get; set; }

        #endregion

        #region public properties

        public float Alpha => _fFlareAlpha;

        #endregion

        #region MonoBehaviour methods

        private void Awake()
        {
            this._flareMesh = new Mesh();

            int numDivisions = Mathf.Max(0, this._numDivisions);

            // Each streak plus the core gets four vertices, but only the streaks go in this
            // triangle array. For example, 2 divisions give 12 vertices and 12 streak indices.
            Vector3[] aVertices = new Vector3[(numDivisions + 1) * 4];
            Vector3[] aNormals = new Vector3[(numDivisions + 1) * 4];
            Vector2[] aUV = new Vector2[(numDivisions + 1) * 4];
            int[] aTriangles = new int[numDivisions * 2 * 3];

            for (int i = 0; i < numDivisions + 1; i++)
            {
                // A streak is a quad 2 × radius long and thickness tall, centered on the origin in
                // the XY plane.
                Vector3 topLeft = new Vector3(this._radius, this._thickness * 0.5f, 0f);
                Vector3 bottomLeft = new Vector3(this._radius, -this._thickness * 0.5f, 0f);
                Vector3 bottomRight = new Vector3(-this._radius, -this._thickness * 0.5f, 0f);
                Vector3 topRight = new Vector3(-this._radius, this._thickness * 0.5f, 0f);
                if (i == numDivisions)
                {
                    // The last quad is the core, a square with side 2 × coreRadius.
                    topLeft = new Vector3(this._coreRadius, this._coreRadius, 0f);
                    bottomLeft = new Vector3(this._coreRadius, -this._coreRadius, 0f);
                    bottomRight = new Vector3(-this._coreRadius, -this._coreRadius, 0f);
                    topRight = new Vector3(-this._coreRadius, this._coreRadius, 0f);
                }

                float angle = this._angleOffset;
                if (i < numDivisions)
                {
                    // Streaks are spaced evenly from the offset over half a turn, since each one
                    // spans both sides of the center. For example, an offset of 45 with 4
                    // divisions puts streaks at 45, 90, 135 and 180 degrees. The core stays at
                    // the offset angle.
                    angle += i * (180f / (float)numDivisions);
                }
                // The rotation is only about local Z, so every quad stays flat in the plane that
                // Update turns toward the camera.
                Matrix4x4 trs = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, 0f, angle), Vector3.one);

                aVertices[i * 4] = trs.MultiplyPoint(topLeft);
                aVertices[i * 4 + 1] = trs.MultiplyPoint(bottomLeft);
                aVertices[i * 4 + 2] = trs.MultiplyPoint(bottomRight);
                aVertices[i * 4 + 3] = trs.MultiplyPoint(topRight);

                aNormals[i * 4] = Vector3.forward;
                aNormals[i * 4 + 1] = Vector3.forward;
                aNormals[i * 4 + 2] = Vector3.forward;
                aNormals[i * 4 + 3] = Vector3.forward;

                // Every quad maps the whole texture, with U running across its length.
                aUV[i * 4] = new Vector2(1f, 1f);
                aUV[i * 4 + 1] = new Vector2(1f, 0f);
                aUV[i * 4 + 2] = new Vector2(0f, 0f);
                aUV[i * 4 + 3] = new Vector2(0f, 1f);

                if (i < numDivisions)
                {
                    // Two triangles per quad, wound 0-2-1 and 0-3-2 from that quad's first vertex.
                    aTriangles[i * 6] = i * 4;
                    aTriangles[i * 6 + 1] = i * 4 + 2;
                    aTriangles[i * 6 + 2] = i * 4 + 1;
                    aTriangles[i * 6 + 3] = i * 4;
                    aTriangles[i * 6 + 4] = i * 4 + 3;
                    aTriangles[i * 6 + 5] = i * 4 + 2;
                }
            }

            this._flareMesh.vertices = aVertices;
            this._flareMesh.uv = aUV;
            // Two submeshes line up with the two materials: index 0 for streaks, index 1 for the
            // core.
            this._flareMesh.subMeshCount = 2;
            this._flareMesh.SetTriangles(aTriangles, 0);

            aTriangles = new int[6];
            // The core triangles use the last four vertices. With 2 divisions these are 8 to 11.
            aTriangles[0] = numDivisions * 4;
            aTriangles[1] = numDivisions * 4 + 2;
            aTriangles[2] = numDivisions * 4 + 1;
            aTriangles[3] = numDivisions * 4;
            aTriangles[4] = numDivisions * 4 + 3;
            aTriangles[5] = numDivisions * 4 + 2;
            this._flareMesh.SetTriangles(aTriangles, 1);
            this._flareMesh.RecalculateBounds();

            // The filter and renderer are added here at runtime. Update later finds the renderer
            // through GetComponent.
            MeshFilter mf = gameObject.AddComponent<MeshFilter>();
            mf.mesh = _flareMesh;

            MeshRenderer mr = gameObject.AddComponent<MeshRenderer>();
            this._aMaterials = new Material[2];
            // Instantiated copies let Update change alpha per flare without touching the shared
            // assets.
            this._aMaterials[0] = Instantiate(_flareMaterial);
            this._aMaterials[1] = Instantiate(_flareCoreMaterial);
            mr.materials = _aMaterials;
            mr.receiveShadows = false;
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            // Starts fully visible. The first Update cuts this down to the larger max alpha.
            _fFlareAlpha = 1f;
        }

        private void Update()
        {
            // Get the main camera.
            Camera mainCamera = (MainCamera == null ? Camera.main : MainCamera);

            // Always face the main camera.
            if (mainCamera != null)
            {
                // Local forward points from the flare toward the camera, with the camera's up as
                // the roll reference.
                transform.rotation = Quaternion.LookRotation((mainCamera.transform.position - transform.position).normalized, mainCamera.transform.up);
            }

            // Check whether the flare is occluded.
            bool bOccluded = false;

            if (mainCamera != null)
            {
                // Check whether the flare is within the viewing window of the main camera.
                Vector3 flareVP = mainCamera.WorldToViewportPoint(transform.position);
                // Viewport X or Y outside 0 to 1 means off screen. Negative Z means behind the
                // camera.
                if (flareVP.x < 0f || flareVP.x > 1f || flareVP.y < 0f || flareVP.y > 1f || flareVP.z < 0f)
                {
                    bOccluded = true;
                }

                // If the flare is within the viewing window of the main camera,
                // then raycast from the main camera whether there are any objects in between.
                // If raycast is true, then the flare is occluded by objects, so can turn off the flare to improve performance.
                if (!bOccluded)
                {
                    Vector3 origin = mainCamera.transform.position;
                    Vector3 direction = transform.position - mainCamera.transform.position;
                    Ray ray = new Ray(origin, direction.normalized);
                    RaycastHit hit;
                    // The ray length is the camera-to-flare distance, so colliders beyond the
                    // flare are ignored. Only layers in the occlusion mask count.
                    if (Physics.Raycast(ray, out hit, Vector3.Distance(mainCamera.transform.position, transform.position), _occludeLayerMask))
                    {
                        bOccluded = true;
                    }
                }
            }

            // Set the alpha transition of the flare.
            if (bOccluded)
            {
                // With dimDuration 0.1 and a 0.02 s frame, alpha changes by 0.2, so a full fade
                // takes five frames.
                _fFlareAlpha = Mathf.Clamp01(_fFlareAlpha - (Time.unscaledDeltaTime / this._dimDuration));
            }
            else
            {
                _fFlareAlpha = Mathf.Clamp01(_fFlareAlpha + (Time.unscaledDeltaTime / this._dimDuration));
            }

            // Capping at the larger max means a fade-out starts from the brightest visible level.
            // With limits 0.3 and 0.8, alpha never goes above 0.8.
            if (_fFlareAlpha > Mathf.Max(this._coreMaxAlpha, this._maxAlpha))
            {
                _fFlareAlpha = Mathf.Max(this._coreMaxAlpha, this._maxAlpha);
            }

            Color col = this._aMaterials[0].color;
            // Each material shows the shared alpha capped by its own limit. With alpha 0.5, the
            // streaks get 0.3 and the core gets 0.5.
            col.a = Mathf.Clamp(_fFlareAlpha, 0f, this._maxAlpha);
            this._aMaterials[0].color = col;

            col = this._aMaterials[1].color;
            col.a = Mathf.Clamp(_fFlareAlpha, 0f, this._coreMaxAlpha);
            this._aMaterials[1].color = col;

            GetComponent<Renderer>().materials = _aMaterials;

            // Turn the flare on or off with visibility.
            if (this._fFlareAlpha > 0f)
            {
                // The renderer turns on for any positive alpha. It turns off only once the clamp
                // brings alpha to exactly 0.
                if (!GetComponent<Renderer>().enabled)
                {
                    GetComponent<Renderer>().enabled = true;
                }
            }
            else
            {
                if (GetComponent<Renderer>().enabled)
                {
                    GetComponent<Renderer>().enabled = false;
                }
            }
        }

        /// <summary>
        /// Draws a sphere with the streak radius, but only while some camera is rendering the
        /// gizmos.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;

            // Get the current camera.
            var mainCamera = (Camera.current ? Camera.current.transform : null);

            if (mainCamera)
            {
                Gizmos.DrawWireSphere(transform.position, this._radius);
            }
        }

        #endregion


    }
}
