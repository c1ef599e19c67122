// Stand-in for Unity's scene and prefab loading: builds GameObjects from plain descriptions (JSON: name, active,
// tag, layer, transform, components with field values, children) and gives each unset serialized field of the
// game's components what Unity's loader gives a blank asset (see Fill). Used by Resources for prefabs and
// ScriptableObjects, by SceneManager for scene files, and by the host to build its scene objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class SceneBuilder
    {
        /// <summary>
        /// Blank filling stops below this depth here, while Unity's serializer goes down to a limit
        /// of 10 nested levels.
        /// </summary>
        const int MaxDepth = 7;
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        sealed class Context
        {
            public GameObject Root;                 // "#a/b" in a prefab: below this root
            public List<GameObject> SceneRoots;     // "#A/b" in a scene: root A, then b
            public readonly List<KeyValuePair<object, JObject>> Pending = new List<KeyValuePair<object, JObject>>();
            public readonly Dictionary<object, HashSet<string>> Set = new Dictionary<object, HashSet<string>>();
        }

        // ---- Public: the host's way to make scene objects ----------------------------------

        /// <summary>Builds one scene object (with its children) from a description; Awake/OnEnable run if it is active.</summary>
        public static GameObject Build(string descriptionJson, Transform parent = null)
        {
            var ctx = new Context();
            var go = Make(JObject.Parse(descriptionJson), null, false, ctx, "GameObject");
            ctx.Root = go;
            Finish(ctx, new[] { go });
            Cloner.Place(go, null, parent, false, null, null);
            return go;
        }

        /// <summary>
        /// Builds the roots of a scene description (a JSON array of object descriptions, or {"roots": [...]}):
        /// all objects are made and filled first, then activated in order, like a scene load.
        /// </summary>
        public static GameObject[] BuildScene(string sceneJson)
        {
            var tok = JToken.Parse(sceneJson);
            var arr = tok as JArray ?? (JArray)tok["roots"];
            var ctx = new Context { SceneRoots = new List<GameObject>() };
            foreach (JObject d in arr) ctx.SceneRoots.Add(Make(d, null, false, ctx, "GameObject"));
            Finish(ctx, ctx.SceneRoots);
            foreach (var r in ctx.SceneRoots) Cloner.SetAsset(r.transform, false);
            foreach (var r in ctx.SceneRoots) World.AddRoot(r);
            foreach (var r in ctx.SceneRoots) World.OnHierarchyActiveChanged(r, false);
            return ctx.SceneRoots.ToArray();
        }

        /// <summary>A scene object carrying those components, its serialized fields filled like a blank scene object.</summary>
        public static GameObject Create(string name, params Type[] components) => Create(name, null, components);

        public static GameObject Create(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, true);
            if ((object)parent != null && parent is RectTransform) go.m_Transform.ReplaceWithRectTransform();
            foreach (var t in components) go.AddComponent(t);
            FillHierarchy(go, new Context());
            Cloner.Place(go, null, parent, false, null, null);
            return go;
        }

        /// <summary>Gives one component's unset serialized fields their blank values (see the file's header).</summary>
        public static void Fill(Component component) => FillComponent(component, null, 0);

        /// <summary>Builds the scene file Scenes/&lt;sceneName&gt;.scene.json under the Resources root now; null if there is none.</summary>
        public static GameObject[] LoadSceneFile(string sceneName)
        {
            var file = Resources.FileOf("Scenes/" + sceneName, ".scene.json");
            return file != null ? BuildScene(File.ReadAllText(file)) : null;
        }

        // ---- Prefabs and assets (Resources) ------------------------------------------------

        internal static GameObject BuildTemplate(string json, string defaultName)
        {
            var ctx = new Context();
            var go = Make(JObject.Parse(json), null, false, ctx, defaultName);
            ctx.Root = go;
            Finish(ctx, new[] { go });
            return go;
        }

        /// <summary>{"type": "SomeScriptableObject", "name": "...", "fields": {...}}</summary>
        internal static Object BuildAsset(string json, string defaultName)
        {
            var d = JObject.Parse(json);
            var typeName = (string)d["type"];
            var type = Serializer.FindType(typeName) ?? throw new InvalidOperationException("Unknown asset type " + typeName);
            var asset = (Object)Serializer.New(type);
            asset.name = (string)d["name"] ?? defaultName;
            var ctx = new Context();
            if (d["fields"] is JObject fields) SetMembers(asset, fields, ctx);
            if (asset is ScriptableObject)
            {
                FillObject(asset, null, ctx.Set.TryGetValue(asset, out var set) ? set : null, 0);
                World.SendScriptableObjectMessage((ScriptableObject)asset, "Awake");
                World.SendScriptableObjectMessage((ScriptableObject)asset, "OnEnable");
            }
            return asset;
        }

        // ---- Building ----------------------------------------------------------------------

        static readonly string[] s_RectKeys = { "anchorMin", "anchorMax", "anchoredPosition", "anchoredPosition3D", "sizeDelta", "pivot", "offsetMin", "offsetMax" };

        static GameObject Make(JObject d, Transform parent, bool parentIsRect, Context ctx, string defaultName)
        {
            var go = new GameObject((string)d["name"] ?? defaultName, true);
            var tr = d["transform"] as JObject;
            bool rect = parentIsRect;
            if (tr != null) foreach (var k in s_RectKeys) if (tr[k] != null) rect = true;
            if (d["components"] is JArray comps)
                foreach (var c in comps) if (TypeNameOf(c) == "RectTransform" || TypeNameOf(c) == "UnityEngine.RectTransform") rect = true;
            if (d["rect"] != null) rect = (bool)d["rect"];
            if (rect) go.m_Transform.ReplaceWithRectTransform();
            go.m_ActiveSelf = (bool?)d["active"] ?? true;
            if (d["tag"] != null) go.tag = (string)d["tag"];
            if (d["layer"] != null) go.layer = (int)d["layer"];
            if ((object)parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            if (tr != null) ctx.Pending.Add(new KeyValuePair<object, JObject>(go.m_Transform, tr));

            if (d["components"] is JArray list)
            {
                foreach (var entry in list)
                {
                    var typeName = TypeNameOf(entry);
                    var type = Serializer.FindType(typeName);
                    if (type == null) { Debug.LogError("Unknown component type " + typeName + " on " + go.name); continue; }
                    var fields = (entry as JObject)?["fields"] as JObject;
                    if (typeof(Transform).IsAssignableFrom(type))
                    {
                        if (fields != null) ctx.Pending.Add(new KeyValuePair<object, JObject>(go.m_Transform, fields));
                        continue;
                    }
                    var c = go.GetComponent(type) != null && IsRequiredBySibling(go, type) ? go.GetComponent(type) : go.AddComponent(type);
                    if (c is Behaviour b && (entry as JObject)?["enabled"] != null) b.m_Enabled = (bool)entry["enabled"];
                    if (fields != null) ctx.Pending.Add(new KeyValuePair<object, JObject>(c, fields));
                }
            }
            if (d["children"] is JArray children)
                foreach (JObject child in children) Make(child, go.m_Transform, rect, ctx, "GameObject");
            return go;
        }

        /// <summary>A component a sibling's [RequireComponent] already added: the description's entry fills that one.</summary>
        static bool IsRequiredBySibling(GameObject go, Type type)
        {
            foreach (var c in go.m_Components)
                foreach (RequireComponent req in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                    if (req.m_Type0 == type || req.m_Type1 == type || req.m_Type2 == type) return true;
            return false;
        }

        static string TypeNameOf(JToken entry) => entry.Type == JTokenType.String ? (string)entry : (string)entry["type"];

        static void Finish(Context ctx, IEnumerable<GameObject> roots)
        {
            foreach (var p in ctx.Pending) SetMembers(p.Key, p.Value, ctx);
            foreach (var r in roots) FillHierarchy(r, ctx);
        }

        static void FillHierarchy(GameObject go, Context ctx)
        {
            foreach (var c in go.m_Components.ToArray())
                FillComponent(c, ctx.Set.TryGetValue(c, out var set) ? set : null, 0);
            foreach (var child in go.m_Transform.m_Children.ToArray()) FillHierarchy(child.m_GameObject, ctx);
        }

        // ---- Field values from descriptions -----------------------------------------------

        static void SetMembers(object target, JObject fields, Context ctx)
        {
            if (!ctx.Set.TryGetValue(target, out var set)) ctx.Set[target] = set = new HashSet<string>();
            foreach (var p in fields.Properties())
            {
                set.Add(p.Name);
                SetMember(target, p.Name, p.Value, ctx);
            }
        }

        static void SetMember(object target, string name, JToken value, Context ctx)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                // Any instance field of that name is written, private or readonly ones included,
                // where Unity's serializer only writes public or [SerializeField] fields that are
                // not readonly.
                var f = t.GetField(name, AnyInstance | BindingFlags.DeclaredOnly);
                if (f == null) continue;
                f.SetValue(target, Convert(value, f.FieldType, ctx));
                return;
            }
            // A writable property of that name is set as well, which Unity's serializer never
            // does; a name matching neither logs a warning, where Unity drops an unknown
            // serialized name without a message.
            var prop = target.GetType().GetProperty(name, AnyInstance);
            if (prop != null && prop.CanWrite)
            {
                prop.SetValue(target, Convert(value, prop.PropertyType, ctx));
                return;
            }
            Debug.LogWarning("No field or property " + name + " on " + target.GetType().Name);
        }

        static float F(JArray t, int i) => t.Count > i ? (float)t[i] : 0f;

        static object Convert(JToken tok, Type t, Context ctx)
        {
            if (tok == null || tok.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (tok.Type != JTokenType.String) throw new FormatException("A reference to " + t.Name + " must be a string: " + tok);
                return Resolve((string)tok, t, ctx);
            }
            if (t == typeof(string)) return tok.Type == JTokenType.String ? (string)tok : tok.ToString();
            if (t.IsEnum)
                return tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok, true) : Enum.ToObject(t, (long)tok);
            if (t.IsPrimitive || t == typeof(decimal)) return tok.ToObject(t);
            if (tok is JArray arr)
            {
                if (t == typeof(Vector2)) return new Vector2(F(arr, 0), F(arr, 1));
                if (t == typeof(Vector3)) return new Vector3(F(arr, 0), F(arr, 1), F(arr, 2));
                if (t == typeof(Vector4)) return new Vector4(F(arr, 0), F(arr, 1), F(arr, 2), F(arr, 3));
                if (t == typeof(Quaternion))
                    return arr.Count == 4 ? new Quaternion(F(arr, 0), F(arr, 1), F(arr, 2), F(arr, 3)) : Quaternion.Euler(F(arr, 0), F(arr, 1), F(arr, 2));
                if (t == typeof(Color)) return new Color(F(arr, 0), F(arr, 1), F(arr, 2), arr.Count > 3 ? F(arr, 3) : 1f);
                if (t == typeof(Color32)) return new Color32((byte)F(arr, 0), (byte)F(arr, 1), (byte)F(arr, 2), arr.Count > 3 ? (byte)F(arr, 3) : (byte)255);
                if (t == typeof(Rect)) return new Rect(F(arr, 0), F(arr, 1), F(arr, 2), F(arr, 3));
                if (t.IsArray)
                {
                    var elem = t.GetElementType();
                    var a = Array.CreateInstance(elem, arr.Count);
                    for (int i = 0; i < arr.Count; i++) a.SetValue(Convert(arr[i], elem, ctx), i);
                    return a;
                }
                if (Serializer.IsList(t))
                {
                    var elem = t.GetGenericArguments()[0];
                    var l = (IList)Activator.CreateInstance(t);
                    foreach (var e in arr) l.Add(Convert(e, elem, ctx));
                    return l;
                }
            }
            if (t == typeof(Color) && tok.Type == JTokenType.String)
            {
                var hex = ((string)tok).TrimStart('#');
                Func<int, float> ch = i => i + 2 <= hex.Length ? int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f : 1f;
                return new Color(ch(0), ch(2), ch(4), ch(6));
            }
            if (tok is JObject obj)
            {
                var inst = Serializer.New(t);
                foreach (var p in obj.Properties()) SetMember(inst, p.Name, p.Value, ctx);
                return inst;
            }
            if (tok is JValue v)
            {
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public))
                {
                    if (m.Name != "op_Implicit" || m.ReturnType != t) continue;
                    var pt = m.GetParameters()[0].ParameterType;
                    if (pt.IsPrimitive || pt == typeof(string)) return m.Invoke(null, new[] { v.ToObject(pt) });
                }
            }
            return tok.ToObject(t);
        }

        /// <summary>"@path" (or a plain path): a Resources asset; "#a/b": an object of this prefab (or scene) by hierarchy
        /// path ("#" alone is the prefab's root); "%a/b": a live scene object found like GameObject.Find.</summary>
        static Object Resolve(string s, Type t, Context ctx)
        {
            if (s.StartsWith("#"))
            {
                var path = s.Substring(1);
                Transform tr = null;
                if (ctx.SceneRoots != null)
                {
                    var parts = path.Split(new[] { '/' }, 2);
                    var root = ctx.SceneRoots.Find(r => r.name == parts[0]);
                    if ((object)root != null) tr = parts.Length > 1 ? root.m_Transform.Find(parts[1]) : root.m_Transform;
                }
                else if ((object)ctx.Root != null) tr = path.Length == 0 ? ctx.Root.m_Transform : ctx.Root.m_Transform.Find(path);
                if ((object)tr == null) { Debug.LogWarning("No object at " + s); return null; }
                return Pick(tr.m_GameObject, t);
            }
            if (s.StartsWith("%"))
            {
                var go = GameObject.Find(s.Substring(1));
                return (object)go != null ? Pick(go, t) : null;
            }
            var assetPath = s.StartsWith("@") ? s.Substring(1) : s;
            return Resources.Load(assetPath, t == typeof(Object) ? typeof(Object) : t);
        }

        static Object Pick(GameObject go, Type t)
        {
            if (t == typeof(GameObject) || t == typeof(Object)) return go;
            return go.GetComponent(t);
        }

        // ---- Blank values (Unity's loader for a blank asset) -------------------------------

        /// <summary>
        /// For each serialized field of the game's own classes that the description did not set: null strings, arrays,
        /// lists and [Serializable] objects become empty ones; a null engine-object reference gets a blank placeholder:
        /// a component of that type already on the object or a parent, else a child GameObject named after the field
        /// carrying a new one (a plain child for GameObject/Transform fields), or a blank asset. A field of an abstract
        /// type of the game's own stays null (an abstract engine type gets one of its concrete stand-ins).
        /// </summary>
        static void FillComponent(Component c, HashSet<string> set, int depth)
        {
            if (Serializer.IsEngineType(c.GetType())) return;
            FillObject(c, c.gameObject, set, depth);
        }

        static void FillObject(object obj, GameObject owner, HashSet<string> set, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (var f in Serializer.Fields(obj.GetType()))
            {
                if (Serializer.IsEngineType(f.DeclaringType)) continue;
                var v = f.GetValue(obj);
                if (set != null && set.Contains(f.Name))
                {
                    // Set by the description: only what is inside it gets blank values.
                    if (v != null && !(v is Object)) FillValue(v, f.FieldType, f.Name, owner, depth);
                    continue;
                }
                var nv = FillValue(v, f.FieldType, f.Name, owner, depth);
                if (!ReferenceEquals(nv, v)) f.SetValue(obj, nv);
            }
        }

        static object FillValue(object v, Type t, string name, GameObject owner, int depth)
        {
            if (v == null)
            {
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                if (Serializer.IsList(t)) return Activator.CreateInstance(t);
                if (typeof(Object).IsAssignableFrom(t)) return Placeholder(t, name, owner, depth);
                if (!t.IsValueType && Serializer.IsSerializableType(t) && depth < MaxDepth)
                {
                    var inst = Serializer.New(t);
                    FillObject(inst, owner, null, depth + 1);
                    return inst;
                }
                return null;
            }
            var vt = v.GetType();
            if (v is Object || v is string || vt.IsPrimitive || vt.IsEnum || vt.IsValueType) return v;
            if (v is IList list && (vt.IsArray || Serializer.IsList(vt)))
            {
                var elem = vt.IsArray ? vt.GetElementType() : vt.GetGenericArguments()[0];
                if (!typeof(Object).IsAssignableFrom(elem) && !elem.IsValueType && elem != typeof(string) && Serializer.IsSerializableType(elem, false))
                    for (int i = 0; i < list.Count; i++)
                        list[i] = FillValue(list[i], elem, name, owner, depth + 1);
                return v;
            }
            if (Serializer.IsSerializableType(vt)) FillObject(v, owner, null, depth + 1);
            return v;
        }

        /// <summary>
        /// Unity's loader leaves an unassigned engine-object reference null; here it gets an object
        /// instead. A GameObject or Transform field gets a new child GameObject. A component field
        /// gets one already on the owner or a parent (inactive ones included), else a new child
        /// carrying a new component. Other types get a fresh asset. With no owner, GameObject,
        /// Transform and component fields stay null.
        /// </summary>
        static Object Placeholder(Type t, string name, GameObject owner, int depth)
        {
            if (t == typeof(Object) || depth > MaxDepth) return null;
            if (t == typeof(GameObject)) return (object)owner != null ? Child(owner, name).gameObject : null;
            if (typeof(Transform).IsAssignableFrom(t))
            {
                if ((object)owner == null) return null;
                var child = Child(owner, name);
                return t == typeof(RectTransform) && !(child.m_Transform is RectTransform) ? child.m_Transform.ReplaceWithRectTransform() : child.m_Transform;
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                if ((object)owner == null) return null;
                var existing = owner.GetComponentInParent(t, true);
                if (existing != null) return existing;
                if (t.IsAbstract && !Serializer.IsEngineType(t)) return null;
                var concrete = Serializer.Concrete(t);
                if (concrete == null) return null;
                var child = Child(owner, name);
                var comp = child.AddComponent(concrete);
                foreach (var c in child.m_Components.ToArray()) FillComponent(c, null, depth + 1);
                return comp;
            }
            var type = t.IsAbstract && !Serializer.IsEngineType(t) ? null : Serializer.Concrete(t);
            if (type == null) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = (ScriptableObject)Serializer.New(type);
                so.name = name;
                FillObject(so, owner, null, depth + 1);
                return so;
            }
            if (type.GetConstructor(Type.EmptyTypes) == null) return null;
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }

        static GameObject Child(GameObject owner, string name)
        {
            var go = new GameObject(name, true);
            if (owner.m_Transform is RectTransform) go.m_Transform.ReplaceWithRectTransform();
            go.m_Transform.m_Parent = owner.m_Transform;
            owner.m_Transform.m_Children.Add(go.m_Transform);
            go.m_IsAsset = owner.m_IsAsset;
            return go;
        }
    }
}
