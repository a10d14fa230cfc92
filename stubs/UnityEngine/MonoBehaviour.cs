// Stand-in for Unity's MonoBehaviour: the messages (Awake, OnEnable, Start, Update, ...) are
// found by name and called by the Engine; Invoke and coroutines run on the stepped clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Neither carries any timing here: Coroutine.Ready treats them like any other yielded value,
    /// so the routine resumes on the next frame's Tick, unlike Unity, which resumes at the end of
    /// the current frame or after the next physics step.
    /// </summary>
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>A running routine; yielding one waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal object waitingOn;
        internal float resumeAt;
        internal bool done;
        int lastFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.routine = routine; this.methodName = methodName;
        }

        /// <summary>Runs up to the next yield; false when the routine has ended.</summary>
        internal void Advance()
        {
            bool more;
            lastFrame = Time.frameCount;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { done = true; return; }
            waitingOn = routine.Current;
            if (waitingOn is WaitForSeconds w) resumeAt = Time.time + w.seconds;
            else if (waitingOn is IEnumerator nested) waitingOn = owner.StartCoroutine(nested);
        }

        internal bool Ready()
        {
            if (Time.frameCount <= lastFrame) return false;
            if (waitingOn is WaitForSeconds) return Time.time >= resumeAt - 1e-5f;
            if (waitingOn is Coroutine c) return c.done;
            return true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Invocation> invocations = new List<Invocation>();

        internal sealed class Invocation
        {
            public string method;
            public float at;
            public float repeat;
        }

        public bool useGUILayout = true;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            var c = new Coroutine(this, routine, methodName);
            c.Advance();
            if (!c.done) coroutines.Add(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return StartCoroutine(routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.Where(c => c.methodName == methodName)) c.done = true;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.Where(c => c.routine == routine)) c.done = true;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.done = true;
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time)
        {
            invocations.Add(new Invocation { method = methodName, at = Time.time + time, repeat = -1 });
        }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invocations.Add(new Invocation { method = methodName, at = Time.time + time, repeat = repeatRate });
        }
        public void CancelInvoke() { invocations.Clear(); }
        public void CancelInvoke(string methodName) { invocations.RemoveAll(i => i.method == methodName); }
        public bool IsInvoking() => invocations.Count > 0;
        public bool IsInvoking(string methodName) => invocations.Any(i => i.method == methodName);

        /// <summary>Runs due invocations and resumes ready coroutines; called by the Engine once a frame.</summary>
        internal void Tick()
        {
            foreach (Invocation inv in invocations.Where(i => Time.time >= i.at - 1e-5f).ToList())
            {
                if (!invocations.Contains(inv)) continue;
                if (inv.repeat > 0) inv.at += inv.repeat;
                else invocations.Remove(inv);
                MethodInfo m = Messages.Find(GetType(), inv.method, null);
                if (m == null) Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + inv.method + " couldn't be called.");
                else Engine.Invoke(this, m, m.GetParameters().Length == 0 ? null : new object[] { null });
                if (destroyed) return;
            }
            if (!gameObject.activeInHierarchy) return;
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && c.Ready()) c.Advance();
                if (destroyed || !gameObject.activeInHierarchy) return;
            }
            coroutines.RemoveAll(c => c.done);
        }
    }
}
