// Stand-in for the engine (UnityEngine): the bookkeeping behind objects' life cycle: which objects exist, the engine
// messages (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy) in the engine's order,
// and destruction at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal static bool BuildingAsset;
        static readonly List<GameObject> s_All = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Enabled = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartPending = new List<MonoBehaviour>();
        static readonly List<Object> s_DestroyPending = new List<Object>();
        static readonly List<(float time, Object obj)> s_DestroyTimed = new List<(float, Object)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Messages = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<Type, bool> s_Single = new Dictionary<Type, bool>();

        // ---- registry ----
        internal static void Register(GameObject go)
        {
            Engine.Start(); // the engine is up before the first object, as in the engine
            s_All.Add(go);
        }
        internal static IEnumerable<GameObject> Roots() => s_All.Where(g => g.m_Transform.m_Parent == null).ToArray();
        internal static int RootIndex(GameObject go) => Roots().TakeWhile(g => g != go).Count();
        internal static void SetRootIndex(GameObject go, int index)
        {
            var roots = Roots().ToList();
            index = Math.Clamp(index, 0, roots.Count - 1);
            s_All.Remove(go);
            if (index >= roots.Count - 1) s_All.Add(go);
            else
            {
                roots.Remove(go);
                s_All.Insert(s_All.IndexOf(roots[index]), go);
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var root in Roots())
                foreach (var go in root.Descendants(includeInactive))
                {
                    if (type.IsInstanceOfType(go)) yield return go;
                    else if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
                        foreach (var c in go.m_Components.ToArray())
                            if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                }
        }

        internal static bool IsSingle(Type t)
        {
            if (s_Single.TryGetValue(t, out var single)) return single;
            for (var x = t; x != null && !single; x = x.BaseType)
                single = x.IsDefined(typeof(DisallowMultipleComponent), false);
            return s_Single[t] = single;
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, int maxParams = 0)
        {
            var key = (type, name, maxParams);
            if (s_Messages.TryGetValue(key, out var m)) return m;
            for (var x = type; x != null && m == null; x = x.BaseType)
                m = x.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(mi => mi.Name == name && mi.GetParameters().Length <= maxParams && !mi.IsGenericMethodDefinition)
                    .OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
            return s_Messages[key] = m;
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static object Call(Object target, string message)
        {
            var m = FindMethod(target.GetType(), message);
            return m == null ? null : Invoke(m, target, null);
        }

        internal static bool SendMessage(Object target, string methodName, object value)
        {
            var m = FindMethod(target.GetType(), methodName, 1);
            if (m == null) return false;
            Invoke(m, target, m.GetParameters().Length == 0 ? null : new[] { value });
            return true;
        }

        // ---- activation ----
        internal static void AwakeAndEnable(Component c)
        {
            var go = c.m_GameObject;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour) Call(c, "Awake");
            }
            if (c.m_Destroyed || !go.IsLive) return;
            if (c is Behaviour b && b.m_Enabled && !b.m_EnabledCalled)
            {
                b.m_EnabledCalled = true;
                if (b is MonoBehaviour mb)
                {
                    s_Enabled.Add(mb);
                    if (!mb.m_Started) s_StartPending.Add(mb);
                    Call(mb, "OnEnable");
                }
            }
        }

        internal static void Disable(Behaviour b)
        {
            b.m_EnabledCalled = false;
            if (b is MonoBehaviour mb)
            {
                s_Enabled.Remove(mb);
                Call(mb, "OnDisable");
            }
        }

        // runs Awake/OnEnable for what became alive under go (go itself included)
        internal static void Activate(GameObject go)
        {
            if (!go.IsLive) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.IsLive) return;
                if (!c.m_Destroyed) AwakeAndEnable(c);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) Activate(child.gameObject);
        }

        // runs OnDisable for what stopped being alive under go, and stops its coroutines
        internal static void DisableTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && b.m_EnabledCalled) Disable(b);
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray()) DisableTree(child.gameObject);
        }

        // ---- frame phases ----
        internal static void RunStarts()
        {
            while (s_StartPending.Count > 0)
            {
                var list = s_StartPending.ToArray();
                s_StartPending.Clear();
                foreach (var mb in list)
                {
                    if (mb.m_Destroyed || !mb.m_EnabledCalled || mb.m_Started) continue;
                    mb.m_Started = true;
                    if (Call(mb, "Start") is IEnumerator routine && mb.m_GameObject.IsLive) mb.StartCoroutine(routine);
                }
            }
        }

        internal static void RunMessage(string message)
        {
            foreach (var mb in s_Enabled.ToArray())
                if (mb.m_EnabledCalled && mb.m_Started && !mb.m_Destroyed && FindMethod(mb.GetType(), message) != null)
                    Call(mb, message);
        }

        internal static void Broadcast(string message, object value)
        {
            foreach (var mb in s_Enabled.ToArray())
                if (mb.m_EnabledCalled && !mb.m_Destroyed) SendMessage(mb, message, value);
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0) s_DestroyTimed.Add((Time.time + t, obj));
            else if (!s_DestroyPending.Contains(obj)) s_DestroyPending.Add(obj);
        }

        internal static void ProcessDestroys()
        {
            for (int i = s_DestroyTimed.Count - 1; i >= 0; i--)
                if (s_DestroyTimed[i].time <= Time.time)
                {
                    s_DestroyPending.Add(s_DestroyTimed[i].obj);
                    s_DestroyTimed.RemoveAt(i);
                }
            while (s_DestroyPending.Count > 0)
            {
                var list = s_DestroyPending.ToArray();
                s_DestroyPending.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.IsLive) DisableTree(go);
                    DestroyTree(go);
                    go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                    break;
                // Destroying a Transform is silently ignored in this stub, whereas Unity refuses
                // with a logged error.
                case Transform _:
                    break;
                case Component c:
                    if (c is Behaviour b && b.m_EnabledCalled) Disable(b);
                    if (c is MonoBehaviour mb)
                    {
                        Coroutines.StopAll(mb);
                        if (mb.m_Awoken) Call(mb, "OnDestroy");
                    }
                    c.m_Destroyed = true;
                    c.m_GameObject?.m_Components.Remove(c);
                    break;
                case ScriptableObject so:
                    Call(so, "OnDisable");
                    Call(so, "OnDestroy");
                    so.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                    if (mb.m_Awoken) Call(mb, "OnDestroy");
                }
                c.m_Destroyed = true;
            }
            foreach (var child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            go.m_Destroyed = true;
            s_All.Remove(go);
        }
    }
}
