// Stand-in for the engine's Input System package (UnityEngine.InputSystem): actions, maps and assets
// (built in code), and bindings. An enabled action
// watches the controls its bindings name: a press raises started and performed, a release
// canceled, and `triggered` is true for the input update in which it was performed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public struct InputBinding
    {
        public string name { get; set; }
        public string id { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }

        public string effectivePath => overridePath ?? path;

        /// <summary>The name of the control the path names, e.g. "Space" for "&lt;Keyboard&gt;/space".</summary>
        public string ToDisplayString()
        {
            string p = effectivePath;
            if (string.IsNullOrEmpty(p)) return string.Empty;
            var c = InputSystem.FindControls(p).FirstOrDefault();
            if (c != null) return c.displayName;
            // With no present device holding the control, the last path part is only capitalized
            // ("leftShift" gives "LeftShift"); the library takes display names from control
            // layouts, device or not.
            string last = p.Substring(p.LastIndexOf('/') + 1);
            return last.Length == 0 ? last : char.ToUpperInvariant(last[0]) + last.Substring(1);
        }
    }

    /// <summary>
    /// Declares no members here, while the library's interface has Enable, Disable, Contains,
    /// bindingMask, devices and controlSchemes.
    /// </summary>
    public interface IInputActionCollection : IEnumerable<InputAction>
    {
    }

    /// <summary>
    /// Empty here; the library's version adds bindings, FindAction and FindBinding.
    /// </summary>
    public interface IInputActionCollection2 : IInputActionCollection { }

    [Serializable]
    public sealed class InputAction
    {
        /// <summary>
        /// Holds only the action, with nothing public; the library's callback context also gives
        /// action, control, phase, time and ReadValue.
        /// </summary>
        public struct CallbackContext
        {
            internal InputAction m_Action;
        }

        internal readonly List<InputBinding> m_Bindings = new List<InputBinding>();
        internal InputActionMap m_Map;
        private object m_Value;
        private float m_Magnitude;
        private int m_PerformedStep = -1;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction() : this(null) { }

        /// <summary>
        /// Takes no interactions, processors or expected control type, all of which the library's
        /// constructor accepts.
        /// </summary>
        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null) m_Bindings.Add(new InputBinding { path = binding, action = name, id = InputActionAsset.StableId(name + "/0") });
        }

        public string name { get; private set; }
        public InputActionType type { get; private set; }
        internal Guid id { get; set; } = Guid.NewGuid();
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool enabled => phase != InputActionPhase.Disabled;
        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(m_Bindings.ToArray());

        /// <summary>The controls of the present devices that the bindings (and composite parts) name.</summary>
        public ReadOnlyArray<InputControl> controls
        {
            get
            {
                var list = new List<InputControl>();
                foreach (var b in m_Bindings)
                    if (!b.isComposite)
                        foreach (var c in InputSystem.FindControls(b.effectivePath))
                            if (!list.Contains(c)) list.Add(c);
                return new ReadOnlyArray<InputControl>(list.ToArray());
            }
        }

        /// <summary>Performed in this frame's input update.</summary>
        public bool triggered => m_PerformedStep == InputSystem.s_UpdateStep && m_PerformedStep >= 0;

        public bool IsPressed() => enabled && m_Magnitude >= ButtonControl.s_DefaultPressPoint;

        public TValue ReadValue<TValue>() where TValue : struct
        {
            object v = m_Value;
            if (v == null || m_Magnitude <= 0f) return default;
            if (v is TValue t) return t;
            // These two conversions are extra: the library throws when the value type differs,
            // while here a float read of a Vector2 gives its length and a Vector2 read of a float
            // puts it on x.
            if (typeof(TValue) == typeof(float) && v is Vector2 vec) return (TValue)(object)vec.magnitude;
            if (typeof(TValue) == typeof(Vector2) && v is float f) return (TValue)(object)new Vector2(f, 0f);
            throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from action '{this}' (value is {v.GetType().Name})");
        }

        public void Enable()
        {
            if (enabled) return;
            phase = InputActionPhase.Waiting;
            InputSystem.Init();
            InputSystem.s_EnabledActions.Add(this);
            // Starts at rest even if a bound control is already actuated, so nothing fires until
            // that control changes; the library's Value actions make an initial state check on
            // enable.
            m_Magnitude = 0f;
            m_Value = null;
        }

        public void Disable()
        {
            if (!enabled) return;
            if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed) Raise(canceled, InputActionPhase.Canceled);
            InputSystem.s_EnabledActions.Remove(this);
            phase = InputActionPhase.Disabled;
            m_Magnitude = 0f;
            m_Value = null;
        }

        public override string ToString() => m_Map != null ? $"{m_Map.name}/{name}" : name ?? "<Unnamed>";

        private void Raise(Action<CallbackContext> callback, InputActionPhase newPhase)
        {
            phase = newPhase;
            callback?.Invoke(new CallbackContext { m_Action = this });
        }

        /// <summary>Re-reads the bindings after a control changed and moves through the phases.</summary>
        internal void OnControlChanged(InputControl changed)
        {
            bool touched = false;
            var (value, magnitude, _) = Evaluate(changed, ref touched);
            if (!touched) return;
            float oldMagnitude = m_Magnitude;
            object oldValue = m_Value;
            m_Value = value;
            m_Magnitude = magnitude;
            int step = InputSystem.StepOfChange;

            if (type == InputActionType.PassThrough)
            {
                m_PerformedStep = step;
                Raise(performed, InputActionPhase.Performed);
                return;
            }

            // A button presses and releases at the same press point here and raises started and
            // performed together; the library's button starts on any actuation and releases below
            // a fraction of the press point (InputSettings.buttonReleaseThreshold).
            float threshold = type == InputActionType.Button ? ButtonControl.s_DefaultPressPoint : float.Epsilon;
            bool wasActuated = oldMagnitude >= threshold, isActuated = magnitude >= threshold;
            if (!wasActuated && isActuated)
            {
                m_PerformedStep = step;
                Raise(started, InputActionPhase.Started);
                Raise(performed, InputActionPhase.Performed);
            }
            else if (wasActuated && !isActuated)
            {
                Raise(canceled, InputActionPhase.Canceled);
                phase = InputActionPhase.Waiting;
            }
            else if (isActuated && type == InputActionType.Value && !Equals(oldValue, value))
            {
                m_PerformedStep = step;
                Raise(performed, InputActionPhase.Performed);
            }
        }

        /// <summary>The strongest of the bindings: a plain binding reads its control; a composite combines its parts.</summary>
        private (object value, float magnitude, InputControl control) Evaluate(InputControl changed, ref bool touched)
        {
            object bestValue = null;
            float best = 0f;
            InputControl bestControl = null;
            for (int i = 0; i < m_Bindings.Count; i++)
            {
                var b = m_Bindings[i];
                if (b.isPartOfComposite) continue;
                object value;
                float magnitude;
                InputControl control = null;
                if (b.isComposite)
                {
                    var parts = new Dictionary<string, List<InputControl>>(StringComparer.OrdinalIgnoreCase);
                    for (int j = i + 1; j < m_Bindings.Count && m_Bindings[j].isPartOfComposite; j++)
                    {
                        var found = InputSystem.FindControls(m_Bindings[j].effectivePath);
                        if (!parts.TryGetValue(m_Bindings[j].name ?? "", out var list)) parts[m_Bindings[j].name ?? ""] = list = new List<InputControl>();
                        list.AddRange(found);
                        if (found.Exists(c => Related(c, changed))) touched = true;
                    }
                    (value, magnitude, control) = Composite(b.effectivePath, parts);
                }
                else
                {
                    value = null;
                    magnitude = 0f;
                    foreach (var c in InputSystem.FindControls(b.effectivePath))
                    {
                        if (Related(c, changed)) touched = true;
                        float m = c.EvaluateMagnitude();
                        if (value == null || m > magnitude) { value = c.ReadValueAsObject(); magnitude = m; control = c; }
                    }
                }
                if (value != null && (bestValue == null || magnitude > best)) { bestValue = value; best = magnitude; bestControl = control; }
            }
            return (bestValue, best, bestControl);
        }

        /// <summary>Whether a change of one control can change the other (one holds the other, or "any key" and a key).</summary>
        private static bool Related(InputControl a, InputControl b)
        {
            if ((a is AnyKeyControl || b is AnyKeyControl) && a.device == b.device) return true;
            for (var x = a; x != null; x = x.parent) if (x == b) return true;
            for (var x = b; x != null; x = x.parent) if (x == a) return true;
            return false;
        }

        private static (object, float, InputControl) Composite(string kind, Dictionary<string, List<InputControl>> parts)
        {
            float Read(string part)
            {
                float v = 0f;
                if (parts.TryGetValue(part, out var list))
                    foreach (var c in list) v = Mathf.Max(v, c.EvaluateMagnitude());
                return v;
            }
            InputControl First(string part) => parts.TryGetValue(part, out var list) ? list.FirstOrDefault(c => c.EvaluateMagnitude() > 0f) : null;
            bool Pressed(string part) => Read(part) >= ButtonControl.s_DefaultPressPoint;

            switch ((kind ?? "").ToLowerInvariant())
            {
                case "2dvector":
                case "dpad":
                {
                    // Not normalized: two diagonal keys give (1, 1), magnitude about 1.414, where
                    // the library's 2D vector composite normalizes digital input by default.
                    var v = new Vector2(Read("right") - Read("left"), Read("up") - Read("down"));
                    return (v, v.magnitude, First("up") ?? First("down") ?? First("left") ?? First("right"));
                }
                case "1daxis":
                case "axis":
                {
                    float v = Read("positive") - Read("negative");
                    return (v, Mathf.Abs(v), First("positive") ?? First("negative"));
                }
                case "buttonwithtwomodifiers":
                case "twomodifiers":
                {
                    string main = parts.ContainsKey("button") ? "button" : "binding";
                    float v = Pressed("modifier1") && Pressed("modifier2") ? Read(main) : 0f;
                    return (v, v, First(main));
                }
                default: // ButtonWithOneModifier / OneModifier
                {
                    string main = parts.ContainsKey("button") ? "button" : "binding";
                    float v = Pressed("modifier") ? Read(main) : 0f;
                    return (v, v, First(main));
                }
            }
        }
    }

    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            if (asset.FindActionMap(name) != null)
                throw new InvalidOperationException($"Cannot add action map with name '{name}' to asset '{asset.name}' as one with the same name already exists");
            var map = new InputActionMap(name);
            asset.m_Maps.Add(map);
            return map;
        }

        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null)
        {
            if (map.FindAction(name) != null)
                throw new InvalidOperationException($"Cannot add action with duplicate name '{name}' to set '{map.name}'");
            return map.AddAction(new InputAction(name, type, binding));
        }
    }

    public sealed class InputActionMap : IInputActionCollection2
    {
        internal readonly List<InputAction> m_Actions = new List<InputAction>();

        public InputActionMap(string name = null)
        {
            this.name = name;
        }

        public string name { get; private set; }
        internal Guid id { get; set; } = Guid.NewGuid();

        /// <summary>The action by name (case-insensitive) or by id.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var action = m_Actions.Find(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase))
                         ?? m_Actions.Find(a => string.Equals(a.id.ToString(), actionNameOrId?.Trim('{', '}'), StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'", nameof(actionNameOrId));
            return action;
        }

        public void Enable() { foreach (var a in m_Actions) a.Enable(); }
        public void Disable() { foreach (var a in m_Actions) a.Disable(); }

        public IEnumerator<InputAction> GetEnumerator() => m_Actions.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Adds the action; its bindings get ids from the map, action and index, the same from run to run.</summary>
        internal InputAction AddAction(InputAction action)
        {
            action.m_Map = this;
            m_Actions.Add(action);
            for (int i = 0; i < action.m_Bindings.Count; i++)
            {
                var b = action.m_Bindings[i];
                b.id = InputActionAsset.StableId(name + "/" + action.name + "/" + i);
                action.m_Bindings[i] = b;
            }
            return action;
        }
    }

    /// <summary>A set of action maps, built in code.</summary>
    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        internal readonly List<InputActionMap> m_Maps = new List<InputActionMap>();

        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(m_Maps.ToArray());

        /// <summary>A binding id that stays the same from run to run, so saved overrides find their binding again.</summary>
        internal static string StableId(string key)
        {
            using var md5 = MD5.Create();
            return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(key))).ToString();
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var map = m_Maps.Find(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase))
                      ?? m_Maps.Find(m => string.Equals(m.id.ToString(), nameOrId?.Trim('{', '}'), StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound)
                throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{name}'", nameof(nameOrId));
            return map;
        }

        public void Enable() { foreach (var m in m_Maps) m.Enable(); }
        public void Disable() { foreach (var m in m_Maps) m.Disable(); }

        public IEnumerator<InputAction> GetEnumerator() => m_Maps.SelectMany(m => m.m_Actions).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
