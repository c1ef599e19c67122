// Stand-in for Unity's UnityEngine.Object: names, instance ids, Unity's null rule for destroyed objects,
// Destroy (deferred to the frame's end), Instantiate (a deep clone of a whole hierarchy) and the finds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public class Object
    {
        static int s_NextInstanceId;
        readonly int m_InstanceID = --s_NextInstanceId;
        string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) { m_Name = value ?? ""; }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_InstanceID;

        /// <summary>Alive: not destroyed (Unity's native object still exists).</summary>
        internal static bool IsAlive(Object o) => (object)o != null && !o.m_Destroyed;

        static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null, rhsNull = (object)rhs == null;
            if (lhsNull && rhsNull) return true;
            if (rhsNull) return !IsAlive(lhs);
            if (lhsNull) return !IsAlive(rhs);
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y) => CompareBaseObjects(x, y);
        public static bool operator !=(Object x, Object y) => !CompareBaseObjects(x, y);
        public static implicit operator bool(Object exists) => IsAlive(exists);

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (o == null && other != null) return false;
            return CompareBaseObjects(this, o);
        }
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // ---- Destroy -----------------------------------------------------------------------

        /// <summary>Destroys the object at the end of the frame (or after t seconds of game time).</summary>
        public static void Destroy(Object obj, float t)
        {
            if ((object)obj == null) return;
            World.QueueDestroy(obj, t);
        }
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub; Unity refuses to destroy an asset unless
        /// it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if ((object)obj == null) return;
            World.DestroyNow(obj);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if ((object)go == null) return;
            if ((object)go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_SceneHandle = SceneManagement.SceneManager.DontDestroyOnLoadHandle;
        }

        // ---- Instantiate -------------------------------------------------------------------

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Instantiate(original, parent, false);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Instantiate(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Cloner.Instantiate(original, parent, true, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, position, rotation, parent);

        // ---- Finds -------------------------------------------------------------------------

        public static Object FindObjectOfType(Type type)
        {
            var all = World.FindObjects(type, true);
            return all.Count > 0 ? all[0] : null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object[] FindObjectsOfType(Type type) => World.FindObjects(type, false).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = World.FindObjects(typeof(T), false);
            var res = new T[list.Count];
            for (int i = 0; i < res.Length; i++) res[i] = (T)list[i];
            return res;
        }
    }
}
