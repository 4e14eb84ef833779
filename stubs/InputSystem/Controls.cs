// Stand-in for the engine's Input System package (UnityEngine.InputSystem): controls and devices
// (keyboard, mouse, gamepad). A control holds its own value; InputState.Change sets it (as a host
// or a test pressing a key), which stamps the press or release with the input update it belongs to
// and tells the enabled actions bound to the control; the keyboard's OnTextInput hands a typed
// character to its text listeners (a focused text field). Keyboard and Mouse exist from the start; a
// Gamepad is added by InputSystem.AddDevice.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal readonly List<InputControl> m_Children = new List<InputControl>();
        internal InputDevice m_Device;
        internal InputControl m_Parent;
        internal string m_DisplayName;

        public string name { get; internal set; }
        public string displayName => m_DisplayName ?? name;
        public InputDevice device => m_Device;
        public InputControl parent => m_Parent;

        /// <summary>"/Device/child/grandchild".</summary>
        public string path => m_Parent == null ? "/" + name : m_Parent.path + "/" + name;

        public abstract object ReadValueAsObject();
        internal abstract void SetValueFromObject(object value);
        public virtual float EvaluateMagnitude() => 0f;

        /// <summary>Finds a control under this one by a relative path such as "leftStick/x".</summary>
        public InputControl TryGetChildControl(string path)
        {
            InputControl current = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = current.m_Children.Find(c => string.Equals(c.name, part, StringComparison.OrdinalIgnoreCase));
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        internal T Add<T>(string name, string displayName = null) where T : InputControl, new()
        {
            var c = new T { name = name, m_DisplayName = displayName, m_Parent = this, m_Device = m_Device ?? this as InputDevice };
            m_Children.Add(c);
            c.FinishSetup();
            return c;
        }

        internal virtual void FinishSetup() { }

        internal IEnumerable<InputControl> Descendants()
        {
            foreach (var c in m_Children)
            {
                yield return c;
                foreach (var d in c.Descendants()) yield return d;
            }
        }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public TValue value => ReadValue();
        public abstract TValue ReadValue();
        public override object ReadValueAsObject() => ReadValue();
    }

    /// <summary>A physical or virtual device: its controls, and whether it was touched this input update.</summary>
    public class InputDevice : InputControl
    {
        internal int m_LastUpdateStep = -1;

        public bool added { get; internal set; }
        public bool enabled { get; internal set; } = true;
        public bool wasUpdatedThisFrame => m_LastUpdateStep == InputSystem.s_UpdateStep;
        public ReadOnlyArray<InputControl> allControls => new ReadOnlyArray<InputControl>(new List<InputControl>(Descendants()).ToArray());

        public override object ReadValueAsObject() => null;
        internal override void SetValueFromObject(object value) { }

        internal virtual void MakeCurrent() { }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal float m_Value;

        public override float ReadValue() => m_Value;
        public override float EvaluateMagnitude() => Mathf.Abs(ReadValue());
        internal override void SetValueFromObject(object value) => InputSystem.Apply(this, () => m_Value = Convert.ToSingle(value));
    }

    public class ButtonControl : AxisControl
    {
        internal const float s_DefaultPressPoint = 0.5f;
        internal int m_PressStep = -1;
        internal int m_ReleaseStep = -1;

        /// <summary>
        /// In this stub the press point is fixed at 0.5; Unity uses the control's own pressPoint
        /// when it is set, else InputSettings.defaultButtonPressPoint, which defaults to 0.5.
        /// </summary>
        public bool isPressed => ReadValue() >= s_DefaultPressPoint;
        public bool wasPressedThisFrame => m_PressStep == InputSystem.s_UpdateStep;
        public bool wasReleasedThisFrame => m_ReleaseStep == InputSystem.s_UpdateStep;

        internal override void SetValueFromObject(object value)
        {
            float v = value is bool b ? (b ? 1f : 0f) : Convert.ToSingle(value);
            bool was = isPressed;
            InputSystem.Apply(this, () =>
            {
                m_Value = v;
                if (!was && isPressed) m_PressStep = InputSystem.StepOfChange;
                if (was && !isPressed) m_ReleaseStep = InputSystem.StepOfChange;
            });
        }
    }

    public class KeyControl : ButtonControl { }

    /// <summary>Pressed while any key of its keyboard is pressed.</summary>
    public class AnyKeyControl : ButtonControl
    {
        public override float ReadValue()
        {
            foreach (var key in ((Keyboard)device).allKeys)
                if (key.isPressed) return 1f;
            return 0f;
        }
    }

    public class Vector2Control : InputControl<Vector2>
    {
        public AxisControl x { get; private set; }
        public AxisControl y { get; private set; }

        internal override void FinishSetup()
        {
            x = Add<AxisControl>("x", "X");
            y = Add<AxisControl>("y", "Y");
        }

        public override Vector2 ReadValue() => new Vector2(x.m_Value, y.m_Value);
        public override float EvaluateMagnitude() => ReadValue().magnitude;

        internal override void SetValueFromObject(object value)
        {
            var v = (Vector2)value;
            InputSystem.Apply(this, () =>
            {
                x.m_Value = v.x;
                y.m_Value = v.y;
            });
        }
    }

    public class DeltaControl : Vector2Control { }

    /// <summary>
    /// Unity's StickControl passes its value through a stick deadzone processor and has up, down,
    /// left and right child buttons; this stub reads the raw x and y values and has no such
    /// children.
    /// </summary>
    public class StickControl : Vector2Control { }
}

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket,
        Minus, Equals, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, AltGr = RightAlt, LeftCtrl, RightCtrl,
        LeftMeta, LeftWindows = LeftMeta, LeftApple = LeftMeta, LeftCommand = LeftMeta,
        RightMeta, RightWindows = RightMeta, RightApple = RightMeta, RightCommand = RightMeta,
        ContextMenu, Escape, LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete,
        CapsLock, NumLock, PrintScreen, ScrollLock, Pause,
        NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, OEM1, OEM2, OEM3, OEM4, OEM5, IMESelected,
    }

    public class Keyboard : InputDevice
    {
        private readonly Dictionary<Key, KeyControl> m_Keys = new Dictionary<Key, KeyControl>();

        private static Keyboard s_Current;

        public static Keyboard current { get { InputSystem.Init(); return s_Current; } internal set => s_Current = value; }

        public AnyKeyControl anyKey { get; private set; }
        public ReadOnlyArray<KeyControl> allKeys => new ReadOnlyArray<KeyControl>(new List<KeyControl>(m_Keys.Values).ToArray());
        public KeyControl this[Key key] => m_Keys.TryGetValue(key, out var k) ? k : throw new ArgumentOutOfRangeException(nameof(key));

        /// <summary>The characters that the keyboard types, one a call, as its text input hands them on.</summary>
        public event Action<char> onTextInput;

        public void OnTextInput(char character) => onTextInput?.Invoke(character);

        /// <summary>One key control per Key: "a" shown as "A", "digit1" as "1", "leftShift" as "Left Shift".</summary>
        internal override void FinishSetup()
        {
            anyKey = Add<AnyKeyControl>("anyKey", "Any Key");
            foreach (string n in Enum.GetNames(typeof(Key)))
            {
                var key = (Key)Enum.Parse(typeof(Key), n);
                if (key == Key.None || m_Keys.ContainsKey(key)) continue;
                string display = n.StartsWith("Digit") ? n.Substring(5) : SplitWords(n);
                string controlName = n.StartsWith("Digit") ? n.Substring(5) : char.ToLowerInvariant(n[0]) + n.Substring(1);
                m_Keys[key] = Add<KeyControl>(controlName, display);
            }
        }

        private static string SplitWords(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (i > 0 && char.IsUpper(s[i]) && !char.IsUpper(s[i - 1])) sb.Append(' ');
                sb.Append(s[i]);
            }
            return sb.ToString();
        }

        internal override void MakeCurrent() => current = this;
    }

    public class Mouse : InputDevice
    {
        private static Mouse s_Current;

        public static Mouse current { get { InputSystem.Init(); return s_Current; } internal set => s_Current = value; }

        public Vector2Control position { get; private set; }
        public DeltaControl scroll { get; private set; }
        public ButtonControl leftButton { get; private set; }
        public ButtonControl rightButton { get; private set; }
        public ButtonControl middleButton { get; private set; }

        /// <summary>
        /// Unity's Mouse also has delta, forwardButton, backButton and other pointer controls; this
        /// stub builds only these five, so a binding path to any other control finds nothing.
        /// </summary>
        internal override void FinishSetup()
        {
            position = Add<Vector2Control>("position", "Position");
            scroll = Add<DeltaControl>("scroll", "Scroll");
            leftButton = Add<ButtonControl>("leftButton", "Left Button");
            rightButton = Add<ButtonControl>("rightButton", "Right Button");
            middleButton = Add<ButtonControl>("middleButton", "Middle Button");
        }

        internal override void MakeCurrent() => current = this;
    }

    /// <summary>A gamepad with the controls the game binds: the sticks, the face buttons and the triggers.</summary>
    public class Gamepad : InputDevice
    {
        private static readonly List<Gamepad> s_Gamepads = new List<Gamepad>();

        public static Gamepad current { get; internal set; }
        public static ReadOnlyArray<Gamepad> all => new ReadOnlyArray<Gamepad>(s_Gamepads.ToArray());

        public ButtonControl buttonEast { get; private set; }
        public ButtonControl buttonSouth { get; private set; }
        public ButtonControl buttonWest { get; private set; }
        public ButtonControl leftTrigger { get; private set; }
        public ButtonControl rightTrigger { get; private set; }
        public StickControl leftStick { get; private set; }
        public StickControl rightStick { get; private set; }

        /// <summary>
        /// Unity's Gamepad also has buttonNorth, a dpad, shoulder buttons, stick presses, start and
        /// select; this stub builds only these seven, so paths to the others find no control.
        /// </summary>
        internal override void FinishSetup()
        {
            buttonEast = Add<ButtonControl>("buttonEast", "Button East");
            buttonSouth = Add<ButtonControl>("buttonSouth", "Button South");
            buttonWest = Add<ButtonControl>("buttonWest", "Button West");
            leftStick = Add<StickControl>("leftStick", "Left Stick");
            rightStick = Add<StickControl>("rightStick", "Right Stick");
            leftTrigger = Add<ButtonControl>("leftTrigger", "Left Trigger");
            rightTrigger = Add<ButtonControl>("rightTrigger", "Right Trigger");
        }

        internal void Register(bool add)
        {
            if (add) { s_Gamepads.Add(this); current = this; }
            else
            {
                s_Gamepads.Remove(this);
                if (current == this) current = s_Gamepads.Count > 0 ? s_Gamepads[s_Gamepads.Count - 1] : null;
            }
        }

        internal override void MakeCurrent() => current = this;
    }
}
