// Stand-in for the engine (UnityEngine): asynchronous operations (scene loads, resource loads, web requests).
// The work behind one runs in the EarlyUpdate phase of a later frame; then it completes and calls `completed`.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();
        Action<AsyncOperation> m_Completed;
        internal Func<bool> m_Work; // returns true when done; runs each frame until then

        public bool isDone { get; private set; }
        public float progress { get; internal set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else m_Completed += value;
            }
            remove => m_Completed -= value;
        }

        internal void Schedule(Func<bool> work)
        {
            m_Work = work;
            s_Pending.Add(this);
        }

        internal void Complete()
        {
            if (isDone) return;
            progress = 1f;
            isDone = true;
            s_Pending.Remove(this);
            var c = m_Completed;
            m_Completed = null;
            c?.Invoke(this);
        }

        internal static void RunPending()
        {
            foreach (var op in s_Pending.ToArray())
            {
                bool done;
                try
                {
                    done = op.m_Work == null || op.m_Work();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (done) op.Complete();
            }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }
}
