// Stand-in for the engine (UnityEngine): coroutines and what they can wait on (a frame, seconds, the end of the
// frame, a fixed step, another coroutine, an AsyncOperation, a nested enumerator or a custom yield instruction).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Coroutines.Wait m_Wait;
        internal float m_Until;
        internal int m_Frame;
        internal object m_Target;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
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

    internal static class Coroutines
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Fixed, Coroutine, Operation }
        internal enum Phase { Fixed, Update, EndOfFrame }

        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in s_Running.Where(c => c.m_Owner == (object)owner).ToArray()) Finish(co, false);
        }

        internal static void Resume(Phase phase)
        {
            foreach (var co in s_Running.ToArray())
                if (!co.m_Done && Ready(co, phase)) Step(co);
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.m_Wait)
            {
                case Wait.NextFrame: return phase == Phase.Update && Time.frameCount > co.m_Frame;
                case Wait.Seconds: return phase == Phase.Update && Time.frameCount > co.m_Frame && Time.time >= co.m_Until;
                case Wait.EndOfFrame: return phase == Phase.EndOfFrame;
                case Wait.Fixed: return phase == Phase.Fixed && Time.frameCount > co.m_Frame;
                case Wait.Coroutine: return ((Coroutine)co.m_Target).m_Done;
                case Wait.Operation: return phase == Phase.Update && ((AsyncOperation)co.m_Target).isDone;
            }
            return false;
        }

        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co, true);
                    return;
                }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co, true); return; }
                    continue;
                }
                co.m_Frame = Time.frameCount;
                switch (top.Current)
                {
                    case null:
                        co.m_Wait = Wait.NextFrame;
                        return;
                    case WaitForSeconds ws:
                        co.m_Wait = Wait.Seconds;
                        co.m_Until = Time.time + ws.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.m_Wait = Wait.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        co.m_Wait = Wait.Fixed;
                        return;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        co.m_Wait = Wait.Coroutine;
                        co.m_Target = other;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        co.m_Wait = Wait.Operation;
                        co.m_Target = op;
                        return;
                    case IEnumerator nested:
                        co.m_Stack.Push(nested);
                        continue;
                    default:
                        co.m_Wait = Wait.NextFrame;
                        return;
                }
            }
        }

        static void Finish(Coroutine co, bool resumeWaiters)
        {
            co.m_Done = true;
            s_Running.Remove(co);
            if (!resumeWaiters) return;
            foreach (var waiter in s_Running.Where(c => c.m_Wait == Wait.Coroutine && c.m_Target == co).ToArray())
                Step(waiter);
        }
    }
}
