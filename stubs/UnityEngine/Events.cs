// Stand-in for the engine (UnityEngine.Events): events with listeners added in code, invoked in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
    }

    public abstract class UnityEventBase<TDelegate> : UnityEventBase where TDelegate : Delegate
    {
        readonly List<TDelegate> m_Listeners = new List<TDelegate>();

        public void AddListener(TDelegate call) => m_Listeners.Add(call);
        public void RemoveListener(TDelegate call) => m_Listeners.Remove(call);
        protected TDelegate[] Listeners() => m_Listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (var l in Listeners()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (var l in Listeners()) l(arg0);
        }
    }

    /// <summary>
    /// This event has no Invoke in this stub, unlike Unity, where Invoke(arg0, arg1) calls every
    /// listener; the three- and four-argument events below also lack Invoke.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
    {
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase<UnityAction<T0, T1, T2, T3>>
    {
    }
}
