// Stand-in for Unity's coroutine scheduler (engine): Coroutine, YieldInstruction, WaitForSeconds, CustomYieldInstruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's scheduler, only WaitForSeconds, a nested enumerator and another Coroutine are
    /// told apart here. Any other yielded value, WaitForEndOfFrame or WaitForFixedUpdate included,
    /// just waits one frame. Waiting coroutines are resumed only by ResumeAll, which runs after
    /// every Update in the host's frame step.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal double resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { Finish(co); return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is Coroutine other) { if (other.done) continue; co.wait = other; return; }
                co.wait = y;
                co.waitFrame = Time.frameCount;
                co.resumeAt = y is WaitForSeconds w ? Time.now + w.seconds : 0;
                return;
            }
        }

        internal static void Finish(Coroutine co) => End(new List<Coroutine> { co });

        internal static void StopWhere(MonoBehaviour owner, Func<Coroutine, bool> match) =>
            End(running.Where(c => ReferenceEquals(c.owner, owner) && match(c)).ToList());

        // Those waiting on an ended coroutine go on at once, as in Unity.
        static void End(List<Coroutine> ended)
        {
            ended.RemoveAll(c => c.done);
            foreach (var co in ended) { co.done = true; running.Remove(co); }
            foreach (var waiter in running.Where(c => ended.Contains(c.wait as Coroutine)).ToList())
            {
                waiter.wait = null;
                Advance(waiter);
            }
        }

        internal static void StopAll(MonoBehaviour owner) => StopWhere(owner, c => true);

        internal static void ResumeAll()
        {
            foreach (var co in running.ToList())
            {
                if (co.done || co.wait is Coroutine || Time.frameCount <= co.waitFrame) continue;
                if (co.wait is WaitForSeconds && Time.now < co.resumeAt - 1e-5) continue;
                Advance(co);
            }
        }
    }
}
