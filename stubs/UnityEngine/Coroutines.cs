// Stand-in for Unity's coroutines: Coroutine, the yield instructions (WaitForSeconds on scaled time,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, WaitUntil, WaitWhile, CustomYieldInstruction),
// AsyncOperation/ResourceRequest, nested IEnumerators and yielding a Coroutine; run by the player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Child, Async }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_Pass;
        internal float m_Until;
        internal AsyncOperation m_Op;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }
        public override void Reset() { m_WaitUntil = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>A load that completes on a later frame (Resources.LoadAsync, scene loads).</summary>
    public class AsyncOperation : YieldInstruction
    {
        static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();

        internal Action m_OnComplete;
        int m_DueFrame;
        bool m_Done;
        Action<AsyncOperation> m_Completed;

        internal AsyncOperation(Action onComplete, int frames = 1)
        {
            m_OnComplete = onComplete;
            // An operation completes a set count of frames after it is made (at least one), and
            // its work runs only then; in Unity it completes when the background load ends.
            m_DueFrame = Time.frameCount + Math.Max(1, frames);
            s_Pending.Add(this);
        }

        public bool isDone => m_Done;
        /// <summary>
        /// Progress here is 0 before the due frame, 0.9 from then until completion, and 1 after; in
        /// Unity it rises as the load goes on.
        /// </summary>
        public float progress => m_Done ? 1f : (Time.frameCount >= m_DueFrame ? 0.9f : 0f);
        /// <summary>
        /// The priority is stored but never read here, while Unity uses it to order pending
        /// operations.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }

        internal static void UpdateAll()
        {
            foreach (var op in s_Pending.ToArray())
            {
                if (Time.frameCount < op.m_DueFrame || !op.allowSceneActivation) continue;
                s_Pending.Remove(op);
                op.Complete();
            }
        }

        void Complete()
        {
            try { m_OnComplete?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            m_Done = true;
            try { m_Completed?.Invoke(this); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Reset() => s_Pending.Clear();
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        internal ResourceRequest(Func<Object> load) : base(null)
        {
            m_OnComplete = () => m_Asset = load();
        }
        public Object asset => m_Asset;
    }

    /// <summary>Runs coroutines: the first step at StartCoroutine, then each step when its yield says.</summary>
    internal static class CoroutineRunner
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();
        static int s_FixedPass, s_EndOfFramePass;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_All.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                bool more;
                try { more = co.m_Routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (co.m_Done) return;
                if (!more) { Finish(co); return; }
                if (!SetWait(co, co.m_Routine.Current)) return;
            }
        }

        /// <summary>Records what the coroutine waits for; true when it may go on at once.</summary>
        static bool SetWait(Coroutine co, object y)
        {
            co.m_Pass = Time.frameCount;
            switch (y)
            {
                case null:
                    co.m_Wait = Coroutine.Wait.Frame;
                    return false;
                case WaitForSeconds w:
                    co.m_Wait = Coroutine.Wait.Seconds;
                    co.m_Until = Time.time + w.m_Seconds;
                    return false;
                case WaitForEndOfFrame _:
                    co.m_Wait = Coroutine.Wait.EndOfFrame;
                    co.m_Pass = s_EndOfFramePass;
                    return false;
                case WaitForFixedUpdate _:
                    co.m_Wait = Coroutine.Wait.Fixed;
                    co.m_Pass = s_FixedPass;
                    return false;
                case Coroutine child:
                    if (child.m_Done) { co.m_Wait = Coroutine.Wait.Frame; return false; }
                    co.m_Wait = Coroutine.Wait.Child;
                    child.m_Waiters.Add(co);
                    return false;
                case IEnumerator nested:
                {
                    var child = new Coroutine { m_Owner = co.m_Owner, m_Routine = nested };
                    s_All.Add(child);
                    co.m_Wait = Coroutine.Wait.Child;
                    child.m_Waiters.Add(co);
                    Step(child);
                    return false;
                }
                case AsyncOperation op:
                    co.m_Wait = Coroutine.Wait.Async;
                    co.m_Op = op;
                    return false;
                default:
                    co.m_Wait = Coroutine.Wait.Frame;
                    return false;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_All.Remove(co);
            foreach (var w in co.m_Waiters.ToArray())
                if (!w.m_Done && w.m_Wait == Coroutine.Wait.Child) Step(w);
            co.m_Waiters.Clear();
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var co in s_All.ToArray())
                if (co.m_Owner == (object)owner && which(co)) { co.m_Done = true; s_All.Remove(co); }
        }

        static void Run(Func<Coroutine, bool> ready)
        {
            foreach (var co in s_All.ToArray())
                if (!co.m_Done && ready(co)) Step(co);
        }

        internal static void RunUpdate()
        {
            int frame = Time.frameCount;
            Run(co => co.m_Pass < frame && (
                co.m_Wait == Coroutine.Wait.Frame ||
                co.m_Wait == Coroutine.Wait.Seconds && Time.time >= co.m_Until ||
                co.m_Wait == Coroutine.Wait.Async && co.m_Op.isDone));
        }

        internal static void RunFixed()
        {
            int pass = ++s_FixedPass;
            Run(co => co.m_Wait == Coroutine.Wait.Fixed && co.m_Pass < pass);
        }

        internal static void RunEndOfFrame()
        {
            int pass = ++s_EndOfFramePass;
            Run(co => co.m_Wait == Coroutine.Wait.EndOfFrame && co.m_Pass < pass);
        }

        internal static void Reset() => s_All.Clear();
    }
}
