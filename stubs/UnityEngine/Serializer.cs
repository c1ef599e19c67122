// Stand-in for Unity's serialization rules: which fields Unity serializes (public or [SerializeField], of a
// serializable type), the deep copy that Instantiate makes of them, and type lookup by name for asset files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050 // Unity's own rule reads [Serializable] and [NonSerialized]

namespace UnityEngine
{
    internal static class Serializer
    {
        internal static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        internal static readonly object Skip = new object();
        static bool s_GameLoaded;
        static readonly Dictionary<string, Type> s_TypesByName = new Dictionary<string, Type>();
        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsEngineType(Type t) => t.Assembly == EngineAssembly;

        /// <summary>A type by full name or by simple name (the game's assembly "Game" first, then UnityEngine).</summary>
        internal static Type FindType(string name)
        {
            if (s_TypesByName.TryGetValue(name, out var found)) return found;
            if (!s_GameLoaded)
            {
                s_GameLoaded = true;
                try { Assembly.Load("Game"); } catch (Exception) { }
            }
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var a in asms)
            {
                found = a.GetType(name, false);
                if (found != null) break;
            }
            if (found == null)
            {
                var candidates = new List<Type>();
                foreach (var a in asms)
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (var t in types)
                        if (t != null && t.Name == name && typeof(Object).IsAssignableFrom(t)) candidates.Add(t);
                }
                found = candidates.Find(t => t.Assembly.GetName().Name == "Game")
                        ?? candidates.Find(t => t.Namespace == "UnityEngine")
                        ?? (candidates.Count > 0 ? candidates[0] : null);
            }
            if (found != null) s_TypesByName[name] = found;
            return found;
        }

        /// <summary>A concrete type to make for a field of type t (t itself, or a subclass of an abstract one).</summary>
        internal static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface) return t;
            var key = "concrete:" + t.AssemblyQualifiedName;
            if (s_TypesByName.TryGetValue(key, out var found)) return found;
            var candidates = new List<Type>();
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var c in types)
                    if (c != null && !c.IsAbstract && !c.IsGenericTypeDefinition && t.IsAssignableFrom(c)) candidates.Add(c);
            }
            candidates.Sort((a, b) =>
                a.Assembly == t.Assembly && b.Assembly != t.Assembly ? -1 :
                b.Assembly == t.Assembly && a.Assembly != t.Assembly ? 1 : string.CompareOrdinal(a.FullName, b.FullName));
            found = candidates.Count > 0 ? candidates[0] : null;
            s_TypesByName[key] = found;
            return found;
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>Unity's rule for a field type that gets serialized.</summary>
        internal static bool IsSerializableType(Type t, bool allowCollections = true)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollections && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (IsList(t)) return allowCollections && IsSerializableType(t.GetGenericArguments()[0], false);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t == typeof(object) || t.IsPointer) return false;
            if (t.IsValueType && IsEngineType(t)) return true;
            return (t.Attributes & TypeAttributes.Serializable) != 0 && t.Namespace?.StartsWith("System") != true;
        }

        /// <summary>An engine-side class whose state is kept in all its fields (the components and assets of the stand-in).</summary>
        static bool KeepsAllFields(Type declaring) =>
            IsEngineType(declaring) && typeof(Object).IsAssignableFrom(declaring);

        static bool IsFrameworkBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) ||
            t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);

        /// <summary>The fields Instantiate copies and asset files may set: Unity's serialized fields (all the state
        /// fields for the stand-in's own component and asset classes).</summary>
        internal static List<FieldInfo> Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (var k = type; k != null && k != typeof(object) && !IsFrameworkBase(k); k = k.BaseType)
            {
                foreach (var f in k.GetFields(Declared))
                {
                    if (f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // Compiler-generated fields of game classes are left out here, even a backing
                    // field marked [field: SerializeField], which Unity serializes.
                    if (f.IsDefined(typeof(CompilerGeneratedAttribute), false) && !KeepsAllFields(k)) continue;
                    if (KeepsAllFields(k)) { list.Add(f); continue; }
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && IsSerializableType(f.FieldType))
                        list.Add(f);
                }
            }
            s_Fields[type] = list;
            return list;
        }

        internal static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>A deep copy of a serialized value: engine objects found in map are swapped for their clones,
        /// others are kept; arrays, lists and [Serializable] objects are copied. Skip for what Unity would not copy.</summary>
        internal static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            // A reference to an engine object is swapped for its clone only when the object is in
            // map, and is otherwise kept as is. This matches how Unity's Instantiate remaps
            // references within the copied hierarchy.
            if (v is Object o) return map != null && map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (depth > 10) return Skip;
            if (t.IsArray)
            {
                var a = (Array)v;
                if (a.Rank != 1) return Skip;
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    var e = CloneValue(a.GetValue(i), map, depth + 1);
                    if (e != Skip) r.SetValue(e, i);
                }
                return r;
            }
            if (IsList(t))
            {
                var r = (IList)Activator.CreateInstance(t);
                var elem = t.GetGenericArguments()[0];
                foreach (var e in (IList)v)
                {
                    var c = CloneValue(e, map, depth + 1);
                    r.Add(c == Skip ? (elem.IsValueType ? Activator.CreateInstance(elem) : null) : c);
                }
                return r;
            }
            if (t.IsValueType)
            {
                // v is already a fresh box: only its reference-type fields need copies.
                foreach (var f in Fields(t))
                {
                    if (f.FieldType.IsValueType && f.FieldType.IsPrimitive) continue;
                    var c = CloneValue(f.GetValue(v), map, depth + 1);
                    if (c != Skip) f.SetValue(v, c);
                }
                return v;
            }
            if (!IsSerializableType(t)) return Skip;
            var copy = New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType()))
            {
                var c = CloneValue(f.GetValue(src), map, depth);
                if (c != Skip) f.SetValue(dst, c);
            }
        }
    }
}
