// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour: components on a GameObject,
// enabled state, coroutines, Invoke and print. The messages (Awake, Start, Update...) are sent by World.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic] static GameObject s_Constructing;
        internal GameObject m_GameObject;

        public Component() { m_GameObject = s_Constructing; }

        /// <summary>Makes a component of that type for a GameObject (its constructor already sees gameObject).</summary>
        internal static Component Create(Type type, GameObject go)
        {
            var previous = s_Constructing;
            s_Constructing = go;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c.m_GameObject = go;
                return c;
            }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }
            finally { s_Constructing = previous; }
        }

        internal override string GetName() => (object)m_GameObject != null ? m_GameObject.name : base.GetName();
        internal override void SetName(string value) { if ((object)m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }
        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(string type) => m_GameObject.GetComponent(type);
        public Component[] GetComponents(Type type) => m_GameObject.GetComponents(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);
        public Component GetComponentInChildren(Type t) => m_GameObject.GetComponentInChildren(t);
        public Component GetComponentInChildren(Type t, bool includeInactive) => m_GameObject.GetComponentInChildren(t, includeInactive);
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t) => m_GameObject.GetComponentsInChildren(t);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) => m_GameObject.GetComponentsInChildren(t, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => m_GameObject.GetComponentsInChildren(results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_GameObject.GetComponentsInChildren(includeInactive, results);
        public Component GetComponentInParent(Type t) => m_GameObject.GetComponentInParent(t);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public Component[] GetComponentsInParent(Type t, bool includeInactive = false) => m_GameObject.GetComponentsInParent(t, includeInactive);
        public T[] GetComponentsInParent<T>() => m_GameObject.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => m_GameObject.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => m_GameObject.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_GameObject.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            m_GameObject.BroadcastMessage(methodName, parameter, options);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken;      // Awake was sent
        internal bool m_Live;        // OnEnable was sent and OnDisable not since
        internal bool m_Started;     // Start was sent
        internal bool m_StartQueued;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                World.RefreshEnabled(this);
            }
        }
        public bool isActiveAndEnabled => m_Live;
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public static void print(object message) => Debug.Log(message);

        // ---- Coroutines --------------------------------------------------------------------

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return CoroutineRunner.Start(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = World.FindMethod(GetType(), methodName, value != null ? 1 : 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, value != null ? new[] { value } : null);
            return CoroutineRunner.Start(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => CoroutineRunner.Stop(this, c => c.m_Routine == routine);
        public void StopCoroutine(Coroutine routine) => CoroutineRunner.Stop(this, c => c == routine);
        public void StopCoroutine(string methodName) => CoroutineRunner.Stop(this, c => c.m_MethodName == methodName);
        public void StopAllCoroutines() => CoroutineRunner.Stop(this, c => true);

        // ---- Invoke ------------------------------------------------------------------------

        public void Invoke(string methodName, float time) => World.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 1E-05f && repeatRate != 0f)
                throw new UnityException("Invoke repeat rate has to be larger than 0.00001F");
            World.AddInvoke(this, methodName, time, repeatRate);
        }
        public void CancelInvoke() => World.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => World.CancelInvoke(this, methodName);
        public bool IsInvoking() => World.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => World.IsInvoking(this, methodName);
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }
}
