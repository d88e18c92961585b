// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>): listeners held in order and called on Invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal abstract void ClearListeners();

        /// <summary>
        /// Clears every listener AddListener added. Unity also keeps persistent listeners set in
        /// the Inspector, which RemoveAllListeners leaves in place there; this stub has no
        /// persistent listeners.
        /// </summary>
        public void RemoveAllListeners()
        {
            ClearListeners();
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        public void Invoke()
        {
            // A copy, so listeners added or removed during the call take effect on the next Invoke.
            foreach (UnityAction call in calls.ToArray())
            {
                call();
            }
        }

        internal override void ClearListeners()
        {
            calls.Clear();
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            calls.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            calls.RemoveAll(c => c.Equals(call));
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
            {
                call(arg0);
            }
        }

        internal override void ClearListeners()
        {
            calls.Clear();
        }
    }
}
