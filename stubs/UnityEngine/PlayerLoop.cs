// Stand-in for the engine (UnityEngine): the player loop, a tree of systems that Engine.Frame runs in order.
// The engine's own systems (time, scripts' Start (early in the frame, and again before Update for scripts enabled since)
// and Update/LateUpdate/FixedUpdate, coroutines, loads, destroys) are
// entries of the default loop, so that UniTask and UniRx can insert theirs around them.
using System;

namespace UnityEngine.LowLevel
{
    /// <summary>
    /// Unity's struct also carries the native updateFunction and loopConditionFunction pointers,
    /// which this stub lacks, so a system here runs only through updateDelegate.
    /// </summary>
    public struct PlayerLoopSystem
    {
        public delegate void UpdateFunction();

        public Type type;
        public PlayerLoopSystem[] subSystemList;
        public UpdateFunction updateDelegate;

        public override string ToString() => type?.Name ?? "";
    }

    public class PlayerLoop
    {
        static PlayerLoopSystem? s_Current;

        public static PlayerLoopSystem GetCurrentPlayerLoop() => s_Current ?? (s_Current = DefaultLoop.Build()).Value;
        public static void SetPlayerLoop(PlayerLoopSystem loop) => s_Current = loop;

        internal static void Run()
        {
            var loop = GetCurrentPlayerLoop();
            RunSystem(loop);
        }

        static void RunSystem(PlayerLoopSystem system)
        {
            if (system.updateDelegate != null)
            {
                try
                {
                    system.updateDelegate();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            if (system.subSystemList != null)
                foreach (var sub in system.subSystemList) RunSystem(sub);
        }
    }

    static class DefaultLoop
    {
        static PlayerLoopSystem Sys(Type type, PlayerLoopSystem.UpdateFunction run = null) => new PlayerLoopSystem { type = type, updateDelegate = run };
        static PlayerLoopSystem Phase(Type type, params PlayerLoopSystem[] subs) => new PlayerLoopSystem { type = type, subSystemList = subs };

        /// <summary>
        /// The default loop holds the phase types but only a few systems, each bound to this
        /// engine's own work, while Unity's default loop has many more subsystems in every phase.
        /// </summary>
        internal static PlayerLoopSystem Build() => new PlayerLoopSystem
        {
            subSystemList = new[]
            {
                Phase(typeof(UnityEngine.PlayerLoop.TimeUpdate),
                    Sys(typeof(UnityEngine.PlayerLoop.TimeUpdate.WaitForLastPresentationAndUpdateTime), Time.Advance)),
                Phase(typeof(UnityEngine.PlayerLoop.Initialization)),
                Phase(typeof(UnityEngine.PlayerLoop.EarlyUpdate),
                    Sys(typeof(UnityEngine.PlayerLoop.EarlyUpdate.UpdatePreloading), AsyncOperation.RunPending),
                    Sys(typeof(UnityEngine.PlayerLoop.EarlyUpdate.ScriptRunDelayedStartupFrame), Lifecycle.RunStarts)),
                Phase(typeof(UnityEngine.PlayerLoop.FixedUpdate),
                    Sys(typeof(UnityEngine.PlayerLoop.FixedUpdate.ScriptRunBehaviourFixedUpdate), Engine.RunFixedSteps)),
                Phase(typeof(UnityEngine.PlayerLoop.PreUpdate)),
                Phase(typeof(UnityEngine.PlayerLoop.Update),
                    Sys(typeof(UnityEngine.PlayerLoop.Update.ScriptRunBehaviourUpdate), Engine.RunUpdate),
                    Sys(typeof(UnityEngine.PlayerLoop.Update.ScriptRunDelayedDynamicFrameRate), () => Coroutines.Resume(Coroutines.Phase.Update)),
                    Sys(typeof(UnityEngine.PlayerLoop.Update.ScriptRunDelayedTasks), MainThreadContext.RunPosted)),
                Phase(typeof(UnityEngine.PlayerLoop.PreLateUpdate),
                    Sys(typeof(UnityEngine.PlayerLoop.PreLateUpdate.ScriptRunBehaviourLateUpdate), () => Lifecycle.RunMessage("LateUpdate"))),
                Phase(typeof(UnityEngine.PlayerLoop.PostLateUpdate),
                    Sys(typeof(UnityEngine.PlayerLoop.PostLateUpdate.PlayerSendFrameComplete), () => Coroutines.Resume(Coroutines.Phase.EndOfFrame)),
                    Sys(typeof(UnityEngine.PlayerLoop.PostLateUpdate.ScriptRunDelayedDestroys), Lifecycle.ProcessDestroys)),
            }
        };
    }
}

namespace UnityEngine.PlayerLoop
{
    public struct TimeUpdate { public struct WaitForLastPresentationAndUpdateTime { } }
    public struct Initialization { }
    public struct EarlyUpdate
    {
        public struct UpdatePreloading { }
        public struct ScriptRunDelayedStartupFrame { }
    }
    public struct FixedUpdate { public struct ScriptRunBehaviourFixedUpdate { } }
    public struct PreUpdate { }
    public struct Update
    {
        public struct ScriptRunBehaviourUpdate { }
        public struct ScriptRunDelayedDynamicFrameRate { }
        public struct ScriptRunDelayedTasks { }
    }
    public struct PreLateUpdate { public struct ScriptRunBehaviourLateUpdate { } }
    public struct PostLateUpdate
    {
        public struct PlayerSendFrameComplete { }
        public struct ScriptRunDelayedDestroys { }
    }
}
