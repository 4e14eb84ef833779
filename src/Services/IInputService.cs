using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UniRx;

namespace Rendania.Services
{
    public interface IInputService : IService
    {
        /// <summary>
        /// Input settings the service runs with.
        /// </summary>
        InputConfig Config { get; }
        Vector2 MousePosition { get; }
        ReactiveProperty<Vector2> PointerScreenPosition { get; }
        ReactiveProperty<Vector2> PointerLastScreenPosition { get; }
        /// <summary>
        /// Settable so a virtual mouse can be plugged in for gamepad play.
        /// </summary>
        ReactiveProperty<InternalVirtualMouseInput> VirtualMouse { get; set; }
        /// <summary>
        /// True while a gamepad is the active device.
        /// </summary>
        ReactiveProperty<bool> IsGamepad { get; }

        IObservable<float> OnScrollInput { get; }
        IObservable<Unit> OnCancel { get; }

        /// <summary>
        /// Polling counterpart to OnCancel.
        /// </summary>
        bool WasCanceled();
        
        /// <summary>
        /// Used for handling cancelation and mouse clicks.
        /// </summary>
        bool IsOverUI();

        /// <summary>
        /// Locks are keyed by owner; any one held lock makes IsLocked true.
        /// </summary>
        void LockInput(object owner);
        /// <summary>
        /// Must be called with the same owner object that took the lock.
        /// </summary>
        void ReleaseInput(object owner);
        /// <summary>
        /// Locks or releases for the principal depending on shouldLock.
        /// </summary>
        void SwitchInput(object principal, bool shouldLock);
        bool HasLock(object owner);

        bool IsLocked();

        /// <summary>
        /// Cancel has its own owner-keyed lock, separate from the input lock.
        /// </summary>
        void LockCancel(object owner);
        void ReleaseCancel(object owner);
        bool IsCancelLocked();

        bool WasTriggeredAny();
        /// <summary>
        /// Set ignoreLock to read the action even while input is locked.
        /// </summary>
        bool WasTriggered(InputAction action, bool ignoreLock = false);
        /// <summary>
        /// True while the action is held, unlike WasTriggered.
        /// </summary>
        bool IsTriggering(InputAction action);
        
        float GetMouseScrollDelta();
        float GetAxisValue(InputAction action);

        string GetControlDisplayString(InputAction action);
        /// <summary>
        /// Returns a display string, or nothing if the action has no binding.
        /// </summary>
        string GetOptionalControlDisplayString(InputAction action);
        string GetControlDisplayString(KeybindType keybind);
        string GetBindingsName(InputAction action);
        string GetShortcutLabel(InputAction action);
        /// <summary>
        /// Turns a control into a glyph for on-screen prompts.
        /// </summary>
        string ControlToDisplayGlyph(InputControl control);

        /// <summary>
        /// Raw reads skip the UI check and input locks; index follows the same button numbering as
        /// below.
        /// </summary>
        bool GetMouseButtonRaw(int index);
        bool GetMouseButtonDownRaw(int index);
        
        /// <summary>
        /// Direct keyboard reads that do not go through InputAction bindings.
        /// </summary>
        bool GetKey(Key keyboardKey);
        bool GetKeyDown(Key keyboardKey);

        /// <summary>
        /// is left mouse button pressed and not blocked by UI
        /// </summary>
        bool IsWorldClicked();
        
        /// <summary>
        /// is mouse clicking and not blocked by UI
        /// </summary>
        bool IsWorldMouse();

        /// <summary>
        /// is button pressed and not blocked by UI
        /// </summary>
        /// <param name="button">0 is left mouse button, 1 is right mouse button, 2 is middle</param>
        bool IsWorldClicked(int button);
        
        /// <summary>
        /// is button held down and not blocked by UI
        /// </summary>
        /// <param name="button">0 is left mouse button, 1 is right mouse button, 2 is middle</param>
        bool IsWorldMouse(int button);
        
        /// <summary>
        /// is button released and not blocked by UI
        /// </summary>
        /// <param name="button">0 is left mouse button, 1 is right mouse button, 2 is middle</param>
        bool IsWorldMouseUp(int button);
        
        /// <summary>
        /// is button pressed down and not blocked by UI
        /// </summary>
        /// <param name="button">0 is left mouse button, 1 is right mouse button, 2 is middle</param>
        bool IsWorldMouseDown(int button);
        
        /// <summary>
        /// is mouse button moved above set deadzone
        /// </summary>
        /// <param name="button">0 is left mouse button, 1 is right mouse button, 2 is middle</param>
        bool IsWorldDragging(int button);

        /// <summary>
        /// Resets the connected input devices.
        /// </summary>
        void ResetInputDevices();
        
        /// <summary>
        /// Labels for the mouse buttons in the current binding scheme.
        /// </summary>
        string GetLMBText();
        string GetRMBText();
        string GetMMBText();
    }
}
