// Stand-in for the engine's Input System package (UnityEngine.InputSystem): the device list, the
// per-frame input update and InputState.Change, through which a host or a test sets a control
// (presses a key, moves the mouse). The update runs once a frame in the player loop's PreUpdate,
// as the package's own does; a change made between frames counts for the next frame's update.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.LowLevel;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] m_Array;

        public ReadOnlyArray(TValue[] array) { m_Array = array; }

        public int Count => m_Array?.Length ?? 0;
        public TValue this[int index] => m_Array[index];

        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)(m_Array ?? new TValue[0])).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public static class InputState
    {
        /// <summary>Sets the control's value now and tells the enabled actions bound to it.</summary>
        public static void Change<TValue>(InputControl control, TValue value) => control.SetValueFromObject(value);
    }
}

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly List<InputDevice> s_Devices = new List<InputDevice>();
        private static bool s_Initialized;
        private static bool s_InFrame;
        internal static int s_UpdateStep;
        internal static readonly List<InputAction> s_EnabledActions = new List<InputAction>();

        public static ReadOnlyArray<InputDevice> devices
        {
            get { Init(); return new ReadOnlyArray<InputDevice>(s_Devices.ToArray()); }
        }

        /// <summary>The update that a change made now belongs to: this frame's inside a frame, else the next one.</summary>
        internal static int StepOfChange => s_InFrame ? s_UpdateStep : s_UpdateStep + 1;

        /// <summary>A desktop starts with a keyboard and a mouse.</summary>
        internal static void Init()
        {
            if (s_Initialized) return;
            s_Initialized = true;
            AddDevice<Keyboard>();
            AddDevice<Mouse>();
        }

        /// <summary>Runs the input update at the start of each frame and marks the frame's end.</summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void InstallInPlayerLoop()
        {
            var loop = UnityEngine.LowLevel.PlayerLoop.GetCurrentPlayerLoop();
            for (int i = 0; i < loop.subSystemList.Length; i++)
            {
                var phase = loop.subSystemList[i];
                if (phase.type == typeof(UnityEngine.PlayerLoop.PreUpdate))
                    phase.subSystemList = Append(phase.subSystemList, () => Update());
                else if (phase.type == typeof(UnityEngine.PlayerLoop.PostLateUpdate))
                    phase.subSystemList = Append(phase.subSystemList, () => s_InFrame = false);
                loop.subSystemList[i] = phase;
            }
            UnityEngine.LowLevel.PlayerLoop.SetPlayerLoop(loop);
        }

        private static PlayerLoopSystem[] Append(PlayerLoopSystem[] list, PlayerLoopSystem.UpdateFunction run)
        {
            var result = new List<PlayerLoopSystem>(list ?? new PlayerLoopSystem[0]);
            result.Add(new PlayerLoopSystem { type = typeof(InputSystem), updateDelegate = run });
            return result.ToArray();
        }

        /// <summary>Starts the next input update: presses and releases made since the last one become "this frame".</summary>
        public static void Update()
        {
            Init();
            s_UpdateStep++;
            s_InFrame = true;
            InputActionRebindingExtensions.RebindingOperation.UpdateAll();
        }

        /// <summary>Applies a change to a control and lets the enabled actions and a running rebind see it.</summary>
        internal static void Apply(InputControl control, Action change)
        {
            Init();
            var device = control.device;
            if (device != null && !device.enabled) return;
            var keyboard = device as Keyboard;
            bool anyBefore = keyboard != null && keyboard.anyKey.isPressed;
            change();
            if (device != null)
                device.m_LastUpdateStep = StepOfChange;
            if (keyboard != null)
            {
                bool anyAfter = keyboard.anyKey.isPressed;
                if (!anyBefore && anyAfter) keyboard.anyKey.m_PressStep = StepOfChange;
                if (anyBefore && !anyAfter) keyboard.anyKey.m_ReleaseStep = StepOfChange;
            }
            foreach (var action in s_EnabledActions.ToArray())
                action.OnControlChanged(control);
            InputActionRebindingExtensions.RebindingOperation.OnControlChanged(control);
        }

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            string baseName = name ?? typeof(TDevice).Name;
            int n = 0;
            device.name = baseName;
            while (s_Devices.Exists(d => d.name == device.name)) device.name = baseName + (++n);
            AddDevice(device);
            return device;
        }

        public static void AddDevice(InputDevice device)
        {
            Init();
            if (device.added) return;
            if (device.m_Device == null)
            {
                device.m_Device = device;
                device.FinishSetup();
            }
            device.added = true;
            s_Devices.Add(device);
            device.MakeCurrent();
            if (device is Gamepad pad) pad.Register(true);
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (!s_Devices.Remove(device)) return;
            device.added = false;
            if (device is Gamepad pad) pad.Register(false);
            if (device is Keyboard && Keyboard.current == device) Keyboard.current = null;
            if (device is Mouse && Mouse.current == device) Mouse.current = null;
        }

        /// <summary>A disabled device takes no more input until it is enabled again.</summary>
        public static void DisableDevice(InputDevice device, bool keepSendingEvents = false)
        {
            if (!device.enabled) return;
            ResetDevice(device);
            device.enabled = false;
        }

        /// <summary>Puts every control of the device back to its default (buttons released, sticks centred).</summary>
        public static void ResetDevice(InputDevice device, bool alsoResetDontResetControls = false)
        {
            if (!device.enabled) return;
            foreach (var control in device.allControls)
            {
                if (control is Controls.AnyKeyControl || control.parent is Controls.Vector2Control)
                    continue;
                if (control is Controls.AxisControl axis) { if (axis.m_Value != 0f) axis.SetValueFromObject(0f); }
                else if (control is Controls.Vector2Control v) { if (v.ReadValue() != Vector2.zero) v.SetValueFromObject(Vector2.zero); }
            }
        }

        /// <summary>Whether the device is of the layout (its class or a base class).</summary>
        internal static bool IsLayout(InputDevice device, string layout)
        {
            for (var t = device.GetType(); t != null && t != typeof(InputControl); t = t.BaseType)
                if (string.Equals(t.Name, layout, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        /// <summary>The controls a path names on the present devices: "&lt;Layout&gt;/control/child" or "/DeviceName/control".</summary>
        internal static List<InputControl> FindControls(string path)
        {
            Init();
            var result = new List<InputControl>();
            if (string.IsNullOrEmpty(path)) return result;
            string p = path.TrimStart('/');
            int slash = p.IndexOf('/');
            if (slash < 0) return result;
            string head = p.Substring(0, slash), rest = p.Substring(slash + 1);
            foreach (var device in s_Devices)
            {
                bool match = head.StartsWith("<")
                    ? IsLayout(device, head.Trim('<', '>'))
                    : head == "*" || string.Equals(device.name, head, StringComparison.OrdinalIgnoreCase);
                if (!match) continue;
                var control = device.TryGetChildControl(rest);
                if (control != null) result.Add(control);
            }
            return result;
        }
    }
}
