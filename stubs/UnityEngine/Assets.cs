// Stand-in for Unity's asset types: Texture, Texture2D, Sprite, Font, AudioClip, Shader, Material,
// Mesh, AnimationClip and RuntimeAnimatorController. They hold their data; nothing is decoded or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public static Texture2D whiteTexture { get; } = new Texture2D(4, 4);
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>Where the sprite lies in its texture, in pixels.</summary>
        public Rect rect { get; private set; }
        /// <summary>The pivot in pixels from the rectangle's corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        // The full-rectangle quad Unity makes for a sprite: corners in world units around the pivot.
        public Vector2[] vertices
        {
            get
            {
                float l = -pivot.x / pixelsPerUnit, b = -pivot.y / pixelsPerUnit;
                float r = l + rect.width / pixelsPerUnit, t = b + rect.height / pixelsPerUnit;
                return new[] { new Vector2(l, t), new Vector2(r, t), new Vector2(l, b), new Vector2(r, b) };
            }
        }

        public Vector2[] uv
        {
            get
            {
                float w = texture != null && texture.width > 0 ? texture.width : Mathf.Max(1f, rect.width);
                float h = texture != null && texture.height > 0 ? texture.height : Mathf.Max(1f, rect.height);
                float l = rect.xMin / w, r = rect.xMax / w, b = rect.yMin / h, t = rect.yMax / h;
                return new[] { new Vector2(l, t), new Vector2(r, t), new Vector2(l, b), new Vector2(r, b) };
            }
        }

        public ushort[] triangles => new ushort[] { 0, 1, 2, 2, 1, 3 };
    }

    public class Font : Object { }

    public class AudioClip : Object
    {
        /// <summary>Length in seconds (0 when unknown).</summary>
        public float length { get; set; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        public static Shader Find(string name) => new Shader { name = name };

        /// <summary>A number for a property name, the same for the same name during a run.</summary>
        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                int id;
                if (!Ids.TryGetValue(name, out id)) Ids[name] = id = Ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();
        static readonly int ColorId = Shader.PropertyToID("_Color");

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            _floats = new Dictionary<int, float>(source._floats);
            _colors = new Dictionary<int, Color>(source._colors);
        }

        public Shader shader { get; set; }

        /// <summary>The "_Color" property.</summary>
        public Color color { get { return GetColor(ColorId); } set { SetColor(ColorId, value); } }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => _floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) { float v; return _floats.TryGetValue(nameID, out v) ? v : 0f; }
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => _colors[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) { Color c; return _colors.TryGetValue(nameID, out c) ? c : Color.white; }
    }

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        readonly List<int[]> _subMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = value ?? new Vector3[0]; } }
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Vector2[] uv3 { get; set; } = new Vector2[0];
        public Bounds bounds { get; set; }

        public int subMeshCount
        {
            get { return _subMeshes.Count; }
            set { while (_subMeshes.Count < value) _subMeshes.Add(new int[0]); if (value >= 1) _subMeshes.RemoveRange(value, _subMeshes.Count - value); }
        }

        /// <summary>The triangles of every submesh, one after the other.</summary>
        public int[] triangles
        {
            get { var all = new List<int>(); foreach (var s in _subMeshes) all.AddRange(s); return all.ToArray(); }
            set { subMeshCount = 1; _subMeshes[0] = value ?? new int[0]; }
        }

        public void SetTriangles(int[] triangles, int submesh) { _subMeshes[submesh] = triangles ?? new int[0]; }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { _subMeshes[submesh] = indices ?? new int[0]; }
        public void SetVertices(List<Vector3> inVertices) { _vertices = inVertices.ToArray(); }
        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel == 0) uv = uvs.ToArray(); else if (channel == 1) uv2 = uvs.ToArray(); else if (channel == 2) uv3 = uvs.ToArray();
        }

        public void Clear()
        {
            _vertices = new Vector3[0];
            uv = uv2 = uv3 = new Vector2[0];
            subMeshCount = 1;
            _subMeshes[0] = new int[0];
        }

        public void MarkDynamic() { }

        /// <summary>The box around the vertices.</summary>
        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (var v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    /// <summary>A clip's length and events (what an Animator playing it sends); no curves.</summary>
    public class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    /// <summary>A function called on the animator's object when a playing clip passes its time.</summary>
    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public int intParameter { get; set; }
        public string stringParameter { get; set; }

        // What the receiver gets: the string if one is set, else the int (an enum parameter takes it).
        internal object Parameter => stringParameter ?? (object)intParameter;
    }

    /// <summary>The clips of an animator's states, each named after the trigger that plays it.</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
