// Stand-in for the Unity engine (coroutines and yield instructions): not Unity, only what the project's
// scripts call. WaitForSeconds runs on scaled time, WaitForSecondsRealtime on real time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutine bookkeeping and yield instructions. Wait records the yielded instruction, its
    /// frame and its resume time, and Ready tells the stepping code when the coroutine may go on.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal bool done;
        int waitFrame;
        float resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            root = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Wait(object instruction)
        {
            wait = instruction;
            waitFrame = Time.frameCount;
            if (instruction is WaitForSeconds s) resumeAt = Time.time + s.seconds;
            else if (instruction is WaitForSecondsRealtime r) resumeAt = Time.realtimeSinceStartup + r.seconds;
        }

        internal bool Ready()
        {
            switch (wait)
            {
                case WaitForEndOfFrame _: return true;
                case WaitForSeconds _: return Time.frameCount > waitFrame && Time.time >= resumeAt;
                case WaitForSecondsRealtime _: return Time.frameCount > waitFrame && Time.realtimeSinceStartup >= resumeAt;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone && Time.frameCount > waitFrame;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                // WaitForFixedUpdate falls here and resumes on the next frame, as null does, while
                // Unity waits for the next physics step.
                default: return Time.frameCount > waitFrame;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public void Reset() { }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        public float progress { get; private set; }

        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            isDone = true;
            progress = 1f;
            completed?.Invoke(this);
        }
    }
}
