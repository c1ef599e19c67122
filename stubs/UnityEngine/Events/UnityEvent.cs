// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added at runtime are kept here. Unity also stores persistent listeners
        /// set in the Inspector, which its Invoke calls and RemoveAllListeners leaves in place.
        /// </summary>
        protected readonly List<Delegate> Listeners = new List<Delegate>();

        public void RemoveAllListeners() { Listeners.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { Listeners.Remove(call); }

        /// <summary>Calls every listener, in the order they were added.</summary>
        public void Invoke() { foreach (UnityAction call in Listeners.ToArray()) call(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Listeners.Remove(call); }

        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Listeners.ToArray()) call(arg0); }
    }
}
