// Stands in for the Unity engine: MonoBehaviour with its messages, coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }
        internal bool awoken, enableCalled, started;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // The most derived declaration of that name, at any accessibility.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
            return methods[(type, name)] = found;
        }

        // Sends a message if the script declares it; Start and the like may return IEnumerator.
        internal object Call(string name, object arg = null)
        {
            MethodInfo m = FindMethod(GetType(), name);
            if (m == null) return null;
            try
            {
                object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
                // Any message that returns IEnumerator runs as a coroutine here, Awake and Update
                // included, where Unity runs only messages such as Start that may be coroutines.
                if (r is IEnumerator e) StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
        }

        internal void Wake()
        {
            if (!awoken) { awoken = true; Call("Awake"); }
            if (!destroyed && enabledValue && !enableCalled && owner.activeInHierarchy) { enableCalled = true; Call("OnEnable"); }
        }

        internal void Disable(bool deactivated)
        {
            if (deactivated) StopAllCoroutines();
            if (enableCalled) { enableCalled = false; Call("OnDisable"); }
        }

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
        }
        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            PlayerLoop.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(IEnumerator routine) => Stop(c => c.routine == routine);
        public void StopCoroutine(string methodName) => Stop(c => c.methodName == methodName);
        public void StopAllCoroutines() => Stop(c => true);
        void Stop(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in PlayerLoop.coroutines.ToArray()) if (c.owner == this && match(c)) c.done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int doneFrame = int.MaxValue;
        public bool isDone => Time.frameCount >= doneFrame;
    }

    // A running coroutine: a stack of enumerators (nested IEnumerators run inside their parent) and
    // what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.routine = routine; this.methodName = methodName;
            stack.Push(routine);
        }

        // Whether the coroutine may go on in the normal resume point of this frame.
        // Any other yield (null, a number) waits one frame.
        internal bool Ready => frame < Time.frameCount && wait switch
        {
            WaitForSeconds _ => Time.time >= until,
            Coroutine c => c.done,
            AsyncOperation a => a.isDone,
            WaitForFixedUpdate _ => false,
            WaitForEndOfFrame _ => false,
            _ => true,
        };

        internal void Step()
        {
            wait = null;
            while (!done && stack.Count > 0)
            {
                bool more;
                try { more = stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; break; }
                if (!more) { stack.Pop(); continue; }
                object y = stack.Peek().Current;
                if (y is IEnumerator e2) { stack.Push(e2); continue; }
                wait = y;
                frame = Time.frameCount;
                if (y is WaitForSeconds w) until = Time.time + w.seconds;
                return;
            }
            done = true;
            // Whoever waits for this coroutine goes on in the same frame.
            foreach (Coroutine c in PlayerLoop.coroutines.ToArray()) if (c.wait == this && !c.done) c.Step();
        }
    }
}
