// Stand-in for Unity's UnityEngine.GameObject: a named node with components, active state, tag and layer.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        /// <summary>A prefab/asset template: outside every scene, never active in the hierarchy, gets no messages.</summary>
        internal bool m_IsAsset;
        internal bool m_BeingDestroyed;
        internal int m_SceneHandle;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            m_Transform = (Transform)Component.Create(typeof(Transform), this);
            m_Components.Add(m_Transform);
            if (!asset) World.AddRoot(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted as a tag here, and null or empty becomes Untagged. Unity
            // instead rejects a tag that is not defined in the project's tag list.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }
        /// <summary>
        /// Any int is kept here, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public Scene scene => new Scene(m_IsAsset ? 0 : transform.root.gameObject.m_SceneHandle);

        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_IsAsset && ActiveForSearch;

        /// <summary>Active in its own hierarchy (a prefab template's objects count as in their template): for the finds.</summary>
        internal bool ActiveForSearch
        {
            get
            {
                if (m_Destroyed) return false;
                for (var t = m_Transform; (object)t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_BeingDestroyed) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            World.OnHierarchyActiveChanged(this, was);
        }

        /// <summary>
        /// This is a plain string comparison, so an undefined tag just gives false; Unity logs an
        /// error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;

        // ---- Components ------------------------------------------------------------------

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return null;
            if (componentType == typeof(RectTransform))
            {
                if (m_Transform is RectTransform) return null;
                return m_Transform.ReplaceWithRectTransform();
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && !r.IsAbstract && GetComponent(r) == null) AddComponent(r);
            var c = Component.Create(componentType, this);
            m_Components.Add(c);
            World.OnComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (IsAlive(c) && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type)
        {
            foreach (var c in m_Components)
                if (IsAlive(c) && c.GetType().Name == type) return c;
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in m_Components)
                if (IsAlive(c) && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components)
                if (IsAlive(c) && c is T t) results.Add(t);
        }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !ActiveForSearch) return null;
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (var child in m_Transform.m_Children)
            {
                c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            var list = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, list);
            foreach (var c in list) results.Add((T)(object)c);
        }
        void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !ActiveForSearch) return;
            foreach (var c in m_Components)
                if (IsAlive(c) && type.IsInstanceOfType(c)) list.Add(c);
            foreach (var child in m_Transform.m_Children.ToArray())
                child.m_GameObject.CollectInChildren(type, includeInactive, list);
        }

        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (var t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.ActiveForSearch) continue;
                var c = t.m_GameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T), false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            for (var t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.ActiveForSearch) continue;
                list.AddRange(t.m_GameObject.GetComponents(type));
            }
            return list.ToArray();
        }
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var found = GetComponentsInParent(typeof(T), includeInactive);
            var res = new T[found.Length];
            for (int i = 0; i < res.Length; i++) res[i] = (T)(object)found[i];
            return res;
        }

        // ---- Messages ----------------------------------------------------------------------

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in m_Components.ToArray())
            {
                if (!IsAlive(c) || !(c is MonoBehaviour mb)) continue;
                received |= World.SendMessageTo(mb, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// The options argument and each send's result are ignored here, so nothing is logged when
        /// no component receives the message. Unity logs an error in that case under
        /// RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var mb in GetComponentsInChildren<MonoBehaviour>())
                World.SendMessageTo(mb, methodName, parameter);
        }

        // ---- Finds -------------------------------------------------------------------------

        /// <summary>The first active GameObject of that name (or hierarchy path "a/b").</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var rooted = name.StartsWith("/");
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var root in World.Roots())
                {
                    if (root.name != parts[0]) continue;
                    var t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                    if ((object)t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                if (rooted) return null;
                foreach (var go in World.AllInHierarchyOrder())
                {
                    if (!go.activeInHierarchy || (object)go.transform.parent == null) continue;
                    if (go.name != parts[0]) continue;
                    var t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                    if ((object)t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var go in World.AllInHierarchyOrder())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in World.AllInHierarchyOrder())
                if (go.activeInHierarchy && go.m_Tag == tag) return go;
            return null;
        }
        /// <summary>
        /// An undefined tag gives an empty array here, while Unity throws for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in World.AllInHierarchyOrder())
                if (go.activeInHierarchy && go.m_Tag == tag) list.Add(go);
            return list.ToArray();
        }
    }
}
