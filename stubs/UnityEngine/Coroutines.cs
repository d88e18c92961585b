// Stand-in for Unity's YieldInstruction, Coroutine, WaitForSeconds and AsyncOperation: the things a
// coroutine may yield; Engine resumes the coroutine when they are done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        // What the coroutine waits for: a frame number, a time, another coroutine or an operation.
        internal int m_resumeFrame;
        internal double m_resumeTime;
        internal Coroutine m_waitCoroutine;
        internal AsyncOperation m_waitOperation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
            m_stack.Push(routine);
        }
    }

    /// <summary>The wait is measured from each yield, so one instance can be yielded again and again.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone;

        public bool isDone => m_isDone;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            m_isDone = true;
            Action<AsyncOperation> handlers = completed;
            if (handlers == null) return;
            try { handlers(this); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
