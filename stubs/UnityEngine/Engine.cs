// Stand-in for the engine (UnityEngine): the entry that host/ and tests use in place of the engine's own main loop.
// Start() installs the player loop and the main thread's synchronization context (continuations of awaited tasks
// come back to the main thread, in the Update phase, as in the engine) and runs the [RuntimeInitializeOnLoadMethod]
// methods once; Frame() runs one frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.LowLevel;

namespace UnityEngine
{
    public static class Engine
    {
        static bool s_Started;

        /// <summary>True once Application.Quit was called: frames stop running.</summary>
        public static bool HasQuit { get; internal set; }

        public static void Start()
        {
            if (s_Started) return;
            s_Started = true;
            SynchronizationContext.SetSynchronizationContext(MainThreadContext.Instance = new MainThreadContext());
            LowLevel.PlayerLoop.GetCurrentPlayerLoop();
            var methods = new List<(RuntimeInitializeLoadType when, MethodInfo method)>();
            foreach (var asm in LoadedAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (a != null && m.GetParameters().Length == 0 && !m.ContainsGenericParameters) methods.Add((a.loadType, m));
                    }
            }
            foreach (var (_, m) in methods.OrderBy(x => Order(x.when)))
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        static int Order(RuntimeInitializeLoadType t)
        {
            switch (t)
            {
                case RuntimeInitializeLoadType.SubsystemRegistration: return 0;
                case RuntimeInitializeLoadType.AfterAssembliesLoaded: return 1;
                case RuntimeInitializeLoadType.BeforeSplashScreen: return 2;
                case RuntimeInitializeLoadType.BeforeSceneLoad: return 3;
                default: return 4;
            }
        }

        // every assembly loaded or referenced from one loaded, the framework's own left out
        static IEnumerable<Assembly> LoadedAssemblies()
        {
            var seen = new Dictionary<string, Assembly>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                var asm = queue.Dequeue();
                var name = asm.GetName().Name;
                if (asm.IsDynamic || seen.ContainsKey(name) || IsFramework(name)) continue;
                seen[name] = asm;
                foreach (var r in asm.GetReferencedAssemblies())
                {
                    if (IsFramework(r.Name) || seen.ContainsKey(r.Name)) continue;
                    try { queue.Enqueue(Assembly.Load(r)); }
                    catch (Exception) { }
                }
            }
            return seen.Values;
        }

        static bool IsFramework(string name)
            => name.StartsWith("System") || name.StartsWith("Microsoft") || name == "mscorlib" || name == "netstandard"
               || name.StartsWith("xunit") || name.StartsWith("Newtonsoft") || name.StartsWith("AWSSDK") || name.StartsWith("testhost");

        public static void Frame()
        {
            Start();
            if (HasQuit) return;
            // the thread that runs the frames is the main thread, and keeps its context: a test runner that runs them from
            // a thread of its own, under its own context, would send the awaited continuations to other threads
            if (SynchronizationContext.Current != MainThreadContext.Instance) SynchronizationContext.SetSynchronizationContext(MainThreadContext.Instance);
            WaitForThreadPool();
            LowLevel.PlayerLoop.Run();
        }

        static int s_Idle = int.MaxValue; // the fewest other pool threads seen busy: those that are always (a test runner's)

        // a frame of the simulated clock takes no real time, however busy the machine: the work that frames handed to
        // the thread pool (a parse, a file write) is done before the next frame runs (work still running after 3 s counts as idle)
        static void WaitForThreadPool()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            for (var until = Environment.TickCount64 + 3000; ; Thread.Sleep(1))
            {
                ThreadPool.GetAvailableThreads(out var free, out _);
                var busy = max - free - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
                s_Idle = Math.Min(s_Idle, busy);
                if (ThreadPool.PendingWorkItemCount == 0 && busy <= s_Idle) return;
                if (Environment.TickCount64 > until) { s_Idle = busy; return; }
            }
        }

        /// <summary>Runs frames until done() is true (checked before each frame) or maxFrames ran; returns done().</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !HasQuit; i++)
            {
                if (done()) return true;
                Frame();
            }
            return done();
        }

        internal static void RunUpdate()
        {
            Lifecycle.RunStarts();
            Lifecycle.RunMessage("Update");
        }

        internal static void RunFixedSteps()
        {
            while (Time.NextFixedStep())
            {
                Lifecycle.RunMessage("FixedUpdate");
                Coroutines.Resume(Coroutines.Phase.Fixed);
            }
        }
    }

    // runs what other threads post to the main thread, once a frame
    internal sealed class MainThreadContext : SynchronizationContext
    {
        internal static MainThreadContext Instance;
        readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> m_Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        readonly int m_Thread = Environment.CurrentManagedThreadId;

        public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue((d, state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == m_Thread) d(state);
            else
            {
                using var done = new ManualResetEventSlim();
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }
        public override SynchronizationContext CreateCopy() => this;

        internal static void RunPosted()
        {
            var ctx = Instance;
            if (ctx == null) return;
            for (int n = ctx.m_Queue.Count; n > 0 && ctx.m_Queue.TryDequeue(out var work); n--)
            {
                try { work.callback(work.state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad = 0, BeforeSceneLoad = 1, AfterAssembliesLoaded = 2, BeforeSplashScreen = 3, SubsystemRegistration = 4
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }
}
