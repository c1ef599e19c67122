// Stand-in for Unity's renderers: Renderer, SpriteRenderer, MeshRenderer, MeshFilter, SpriteMask. They hold what
// would be drawn (sprite, colour, materials, sorting); nothing is drawn.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] _shared = new Material[0];
        bool _instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public bool receiveShadows { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return _shared.Length > 0 ? _shared[0] : null; }
            set { if (_shared.Length == 0) _shared = new Material[1]; _shared[0] = value; _instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_shared.Clone(); }
            set { _shared = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = false; }
        }

        /// <summary>This renderer's own copies of its materials, made on first use as Unity does.</summary>
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; _instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set { sharedMaterials = value; _instanced = true; }
        }

        void Instance()
        {
            if (_instanced) return;
            for (int i = 0; i < _shared.Length; i++)
                if (_shared[i] != null) _shared[i] = new Material(_shared[i]) { name = _shared[i].name + " (Instance)" };
            _instanced = true;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;

        /// <summary>
        /// The getter returns the stored mesh itself and makes a new empty one only when none is
        /// set; Unity's MeshFilter.mesh also duplicates a shared mesh the first time it is read.
        /// Here, edits through this property reach every filter holding the same Mesh object.
        /// </summary>
        public Mesh mesh
        {
            get { return _mesh ?? (_mesh = new Mesh()); }
            set { _mesh = value; }
        }
    }
}
