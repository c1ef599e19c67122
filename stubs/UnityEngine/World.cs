// Stand-in for Unity's native scene side: the roots, the live behaviours and the messages Unity sends them
// (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy...), found by reflection,
// plus Destroy's queue and Invoke's timers. PlayerLoopRunner drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class World
    {
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly List<Behaviour> s_StartQueue = new List<Behaviour>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Hooks for the stand-in's own per-frame state (Input's one-frame flags...): after Time advances, and after the frame's end.</summary>
        internal static event Action FrameStarted, FrameEnded;

        sealed class InvokeEntry
        {
            public MonoBehaviour Owner; public string Method; public float Due; public float Repeat;
        }

        // ---- Roots -------------------------------------------------------------------------

        internal static void AddRoot(GameObject go)
        {
            if (go.m_SceneHandle == 0) go.m_SceneHandle = SceneManagement.SceneManager.ActiveHandle;
            if (!s_Roots.ContainsRef(go)) s_Roots.Add(go);
        }
        internal static void RemoveRoot(GameObject go) => s_Roots.RemoveRef(go);
        internal static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (var r in s_Roots)
            {
                if (ReferenceEquals(r, go)) return i;
                if (r.m_SceneHandle == go.m_SceneHandle) i++;
            }
            return -1;
        }
        internal static void SetRootIndex(GameObject go, int index)
        {
            s_Roots.RemoveRef(go);
            int i = 0, at = s_Roots.Count;
            for (int k = 0; k < s_Roots.Count; k++)
                if (s_Roots[k].m_SceneHandle == go.m_SceneHandle) { if (i == index) { at = k; break; } i++; }
            s_Roots.Insert(at, go);
        }
        internal static List<GameObject> Roots()
        {
            var list = new List<GameObject>();
            foreach (var r in s_Roots) if (!r.m_Destroyed) list.Add(r);
            return list;
        }
        internal static List<GameObject> AllInHierarchyOrder()
        {
            var list = new List<GameObject>();
            foreach (var r in Roots()) Collect(r.transform, list);
            return list;
        }
        static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.m_GameObject);
            foreach (var c in t.m_Children) Collect(c, list);
        }

        internal static List<Object> FindObjects(Type type, bool firstOnly)
        {
            var res = new List<Object>();
            foreach (var go in AllInHierarchyOrder())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject)) && type != typeof(Object)) res.Add(go);
                else
                    foreach (var c in go.m_Components)
                        if (Object.IsAlive(c) && type.IsInstanceOfType(c)) res.Add(c);
                if (firstOnly && res.Count > 0) break;
            }
            return res;
        }

        // ---- Messages ----------------------------------------------------------------------

        /// <summary>The instance method of that name (any access, declared here or in a base class) with that many parameters.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (s_Methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters) { found = m; break; }
                if (found != null) break;
            }
            s_Methods[key] = found;
            return found;
        }

        /// <summary>Sends a message; an exception is logged (as Unity does) and the loop goes on.</summary>
        internal static object Send(Object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static bool SendMessageTo(MonoBehaviour mb, string name, object value)
        {
            var m = FindMethod(mb.GetType(), name, 1) ?? FindMethod(mb.GetType(), name, 0);
            if (m == null) return false;
            try { m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }

        internal static void SendScriptableObjectMessage(ScriptableObject so, string name) => Send(so, name);

        // ---- Activation --------------------------------------------------------------------

        internal static void OnComponentAdded(Component c)
        {
            if (c is Behaviour b && c.m_GameObject.activeInHierarchy) { Awake(b); RefreshEnabled(b); }
        }

        static void Awake(Behaviour b)
        {
            b.m_Awoken = true;
            s_Behaviours.Add(b);
            Send(b, "Awake");
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            bool want = b.m_Enabled && b.m_Awoken && !b.m_Destroyed && b.m_GameObject.activeInHierarchy;
            if (want == b.m_Live) return;
            b.m_Live = want;
            if (want)
            {
                if (!b.m_Started && !b.m_StartQueued) { b.m_StartQueued = true; s_StartQueue.Add(b); }
                Send(b, "OnEnable");
            }
            else Send(b, "OnDisable");
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is Behaviour b && !b.m_Destroyed)
                {
                    if (!b.m_Awoken) Awake(b);
                    RefreshEnabled(b);
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.activeInHierarchy) Activate(child.m_GameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is Behaviour b) || b.m_Destroyed) continue;
                RefreshEnabled(b);
                if (b is MonoBehaviour mb) CoroutineRunner.Stop(mb, co => true);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
        }

        // ---- Destroy -----------------------------------------------------------------------

        internal static void QueueDestroy(Object obj, float t) =>
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, t > 0f ? Time.time + t : float.NegativeInfinity));

        internal static void ProcessDestroyQueue()
        {
            if (s_DestroyQueue.Count == 0) return;
            var due = new List<Object>();
            for (int i = 0; i < s_DestroyQueue.Count; i++)
                if (s_DestroyQueue[i].Value <= Time.time) { due.Add(s_DestroyQueue[i].Key); s_DestroyQueue.RemoveAt(i--); }
            foreach (var o in due) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    if (!t.m_GameObject.m_Destroyed)
                        Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.m_GameObject.m_Components.RemoveRef(c);
                    break;
                case ScriptableObject so:
                    Send(so, "OnDisable");
                    Send(so, "OnDestroy");
                    so.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            bool wasActive = go.activeInHierarchy;
            var all = new List<GameObject>();
            Collect(go.m_Transform, all);
            foreach (var g in all) g.m_BeingDestroyed = true;
            if (wasActive) Deactivate(go);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray()) DestroyComponent(c);
            var parent = go.m_Transform.m_Parent;
            if ((object)parent != null) parent.m_Children.RemoveRef(go.m_Transform);
            else RemoveRoot(go);
            foreach (var g in all) g.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is Behaviour b)
            {
                if (b.m_Live) { b.m_Live = false; Send(b, "OnDisable"); }
                if (b is MonoBehaviour mb) { CoroutineRunner.Stop(mb, co => true); CancelInvoke(mb, null); }
                if (b.m_Awoken) Send(b, "OnDestroy");
            }
            c.m_Destroyed = true;
        }

        // ---- Invoke ------------------------------------------------------------------------

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + time, Repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            s_Invokes.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            s_Invokes.Exists(e => e.Owner == (object)owner && (method == null || e.Method == method));

        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e)) continue;
                if (e.Owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (Time.time < e.Due) continue;
                if (e.Repeat > 0f) e.Due += e.Repeat; else s_Invokes.Remove(e);
                var m = FindMethod(e.Owner.GetType(), e.Method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called."); continue; }
                Send(e.Owner, e.Method);
            }
        }

        // ---- The frame ---------------------------------------------------------------------

        static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                var list = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (var b in list)
                {
                    b.m_StartQueued = false;
                    if (b.m_Destroyed || b.m_Started || !b.m_Live) continue;
                    b.m_Started = true;
                    var r = Send(b, "Start");
                    if (r is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
                }
            }
        }

        static void SendToLive(string message)
        {
            // Behaviours get each message in the order they woke up, and no script execution order
            // is applied, unlike Unity, where the project's Script Execution Order settings decide
            // it.
            for (int i = 0, n = s_Behaviours.Count; i < n && i < s_Behaviours.Count; i++)
            {
                var b = s_Behaviours[i];
                if (b.m_Live && b.m_Started && !b.m_Destroyed) Send(b, message);
            }
        }

        internal static void RunFrame(float frameTime)
        {
            Time.s_UnscaledDeltaTime = frameTime;
            // The frame time is scaled but never capped, whereas Unity caps deltaTime at
            // Time.maximumDeltaTime.
            Time.s_DeltaTime = frameTime * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Time.s_UnscaledTime += frameTime;
            Time.s_Realtime += frameTime;
            Time.s_FrameCount++;

            FrameStarted?.Invoke();
            ProcessDestroyQueue();
            AsyncOperation.UpdateAll();
            RunStarts();
            // The fixed-step catch-up has no limit: with a fixed step of 0.02, a one-second frame
            // runs fifty FixedUpdate rounds here, while Unity simulates at most
            // Time.maximumDeltaTime of fixed steps per frame.
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    SendToLive("FixedUpdate");
                    CoroutineRunner.RunFixed();
                }
                finally { Time.s_InFixedStep = false; }
                RunStarts();
            }
            RunInvokes();
            RunStarts();
            SendToLive("Update");
            CoroutineRunner.RunUpdate();
            ProcessDestroyQueue();
            SendToLive("LateUpdate");
            ProcessDestroyQueue();
            CoroutineRunner.RunEndOfFrame();
            ProcessDestroyQueue();
            FrameEnded?.Invoke();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_Awoken && b is MonoBehaviour && b.m_GameObject.activeInHierarchy) Send(b, message, args);
        }

        /// <summary>Destroys every scene object now (OnDisable/OnDestroy run), optionally keeping DontDestroyOnLoad ones.</summary>
        internal static void DestroyScene(Func<GameObject, bool> which)
        {
            foreach (var r in Roots())
                if (which(r)) DestroyNow(r);
        }

        internal static void Reset()
        {
            foreach (var r in Roots())
            {
                try { DestroyNow(r); } catch (Exception e) { Debug.LogException(e); }
            }
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_StartQueue.Clear();
            s_DestroyQueue.Clear();
            s_Invokes.Clear();
            CoroutineRunner.Reset();
            AsyncOperation.Reset();
        }
    }
}

namespace UnityEngine
{
    /// <summary>List operations by reference: Object's Equals treats every destroyed object as equal to null.</summary>
    internal static class RefList
    {
        internal static int IndexOfRef<T>(this System.Collections.Generic.List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++) if (ReferenceEquals(list[i], item)) return i;
            return -1;
        }
        internal static bool RemoveRef<T>(this System.Collections.Generic.List<T> list, T item) where T : class
        {
            int i = list.IndexOfRef(item);
            if (i >= 0) list.RemoveAt(i);
            return i >= 0;
        }
        internal static bool ContainsRef<T>(this System.Collections.Generic.List<T> list, T item) where T : class => list.IndexOfRef(item) >= 0;
    }
}
