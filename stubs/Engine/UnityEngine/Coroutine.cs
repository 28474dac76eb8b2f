// Stand-in for the Unity engine's coroutines and yield instructions: a coroutine runs to its first
// yield at once, then resumes after Update on the frame its wait ends (null or a number: the next
// frame; WaitForSeconds: scaled time; CustomYieldInstruction, AsyncOperation, Coroutine: when done).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int doneFrame;
        internal AsyncOperation() { doneFrame = Time.frameCount + 1; }
        /// <summary>Done on the frame after it was started.</summary>
        public bool isDone { get { return Time.frameCount >= doneFrame; } }
        /// <summary>
        /// Progress jumps straight from 0 to 1 on the frame after the start. Unity reports values
        /// in between while the work goes on.
        /// </summary>
        public float progress { get { return isDone ? 1 : 0; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        float waitUntil;
        int waitFrame;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal void Stop() { finished = true; EngineHost.waiting.Remove(this); }

        bool Waiting()
        {
            switch (wait)
            {
                case WaitForSeconds _: return Time.time < waitUntil;
                case CustomYieldInstruction c: return c.keepWaiting;
                case AsyncOperation op: return !op.isDone;
                case Coroutine co: return !co.finished;
                default: return Time.frameCount <= waitFrame;
            }
        }

        internal void Resume()
        {
            if (finished || owner.destroyed) { Stop(); return; }
            if (Waiting()) return;
            EngineHost.waiting.Remove(this);
            Run();
        }

        internal void Run()
        {
            while (!finished)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (System.Exception e) { Debug.LogException(e); more = false; stack.Clear(); }
                if (finished) return;
                if (!more)
                {
                    if (stack.Count > 0) stack.Pop();
                    if (stack.Count == 0) { finished = true; owner.coroutines.Remove(this); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                wait = y;
                waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                EngineHost.waiting.Add(this);
                return;
            }
        }
    }
}
