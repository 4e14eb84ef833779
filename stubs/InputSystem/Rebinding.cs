// Stand-in for the engine's Input System package (UnityEngine.InputSystem): binding overrides (applied,
// removed, saved and loaded as the package's JSON) and interactive rebinding, which waits for the
// next button pressed on any device and makes it the binding's override.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            var b = action.m_Bindings[bindingIndex];
            b.overridePath = path;
            action.m_Bindings[bindingIndex] = b;
            Refresh(action);
        }

        public static void RemoveAllBindingOverrides(this IInputActionCollection2 actions)
        {
            foreach (var action in actions)
                for (int i = 0; i < action.m_Bindings.Count; i++)
                    if (action.m_Bindings[i].overridePath != null) ApplyBindingOverride(action, i, null);
        }

        /// <summary>{"bindings":[{"action":"Map/Action","id":…,"path":…,"interactions":"","processors":""}]} for each overridden binding.</summary>
        public static string SaveBindingOverridesAsJson(this IInputActionCollection2 actions)
        {
            // Only override paths are saved and read back; interactions and processors are always
            // written empty, unlike the package, which also saves a binding's interaction and
            // processor overrides.
            var list = new JArray();
            foreach (var action in actions)
                foreach (var b in action.m_Bindings)
                    if (b.overridePath != null)
                        list.Add(new JObject { ["action"] = action.ToString(), ["id"] = b.id, ["path"] = b.overridePath, ["interactions"] = "", ["processors"] = "" });
            return new JObject { ["bindings"] = list }.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>Applies saved overrides to the bindings with the same id.</summary>
        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json, bool removeExisting = true)
        {
            if (removeExisting) actions.RemoveAllBindingOverrides();
            if (string.IsNullOrEmpty(json)) return;
            var entries = JObject.Parse(json)["bindings"] as JArray ?? new JArray();
            foreach (var action in actions)
                for (int i = 0; i < action.m_Bindings.Count; i++)
                {
                    var entry = entries.FirstOrDefault(e => (string)e["id"] == action.m_Bindings[i].id);
                    if (entry != null) ApplyBindingOverride(action, i, (string)entry["path"]);
                }
        }

        /// <summary>An enabled action whose binding changed reads its new controls at once.</summary>
        private static void Refresh(InputAction action)
        {
            if (!action.enabled) return;
            action.Disable();
            action.Enable();
        }

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
            => new RebindingOperation(action, bindingIndex);

        /// <summary>Listens for the next pressed button and makes it the target binding's override path.</summary>
        public sealed class RebindingOperation : IDisposable
        {
            private static readonly List<RebindingOperation> s_Running = new List<RebindingOperation>();

            private readonly InputAction m_Action;
            private readonly int m_BindingIndex;
            private readonly List<string> m_Excluded = new List<string>();
            private float m_WaitForAnother;
            private InputControl m_Selected;
            private double m_MatchTime;
            private Action<RebindingOperation> m_OnComplete;
            private Action<RebindingOperation> m_OnCancel;
            private bool m_Started;

            internal RebindingOperation(InputAction action, int bindingIndex)
            {
                m_Action = action;
                m_BindingIndex = bindingIndex;
            }

            public RebindingOperation WithControlsExcluding(string path) { m_Excluded.Add(path); return this; }
            public RebindingOperation OnMatchWaitForAnother(float seconds) { m_WaitForAnother = seconds; return this; }
            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { m_OnComplete = callback; return this; }
            public RebindingOperation OnCancel(Action<RebindingOperation> callback) { m_OnCancel = callback; return this; }

            public RebindingOperation Start()
            {
                // Starts without looking at the action: the package throws an
                // InvalidOperationException when the action is still enabled, this stub starts
                // anyway.
                if (m_Started) return this;
                m_Started = true;
                m_Selected = null;
                s_Running.Add(this);
                return this;
            }

            public void Cancel()
            {
                if (!m_Started) return;
                m_Started = false;
                s_Running.Remove(this);
                m_OnCancel?.Invoke(this);
            }

            public void Dispose()
            {
                s_Running.Remove(this);
                m_Started = false;
            }

            private void Complete()
            {
                string layout = m_Selected.device.GetType().Name;
                string relative = m_Selected.path.Substring(m_Selected.device.path.Length + 1);
                m_Action.ApplyBindingOverride(m_BindingIndex >= 0 ? m_BindingIndex : 0, "<" + layout + ">/" + relative);
                m_Started = false;
                s_Running.Remove(this);
                m_OnComplete?.Invoke(this);
            }

            /// <summary>"Mouse/leftButton" or "&lt;Mouse&gt;/leftButton" matches the control at /Mouse/leftButton.</summary>
            private static bool Matches(InputControl control, string pattern)
            {
                string p = pattern.Replace("<", "").Replace(">", "").TrimStart('/');
                int slash = p.IndexOf('/');
                if (slash < 0) return false;
                string layout = p.Substring(0, slash), rest = p.Substring(slash + 1);
                return (layout == "*" || InputSystem.IsLayout(control.device, layout) || string.Equals(control.device.name, layout, StringComparison.OrdinalIgnoreCase))
                       && string.Equals(control.path.Substring(control.device.path.Length + 1), rest, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>A pressed button (not "any key", not excluded) becomes the match; with no wait it is taken at once.</summary>
            internal static void OnControlChanged(InputControl control)
            {
                // Only pressed buttons can match here, whatever control type the action expects;
                // the package can also pick other controls, such as axes or sticks, that fit the
                // expected type.
                if (!(control is ButtonControl button) || control is AnyKeyControl || !button.isPressed) return;
                foreach (var op in s_Running.ToArray())
                {
                    if (op.m_Excluded.Any(e => Matches(control, e))) continue;
                    op.m_Selected = control;
                    op.m_MatchTime = Time.realtimeSinceStartupAsDouble;
                    if (op.m_WaitForAnother <= 0f) op.Complete();
                }
            }

            /// <summary>Each input update: a match that no other press followed within the wait completes.</summary>
            internal static void UpdateAll()
            {
                foreach (var op in s_Running.ToArray())
                    if (op.m_Selected != null && Time.realtimeSinceStartupAsDouble >= op.m_MatchTime + op.m_WaitForAnother)
                        op.Complete();
            }
        }
    }
}
