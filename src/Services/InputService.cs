/*
 * Turns per-frame input into shared state. On each Update one subscription refreshes, in order,
 * the handheld device choice, three tracked mouse buttons, the cancel signal, pointer positions
 * and throttled scroll, and publishes the results through reactive properties and subjects.
 * Queries then read that state, most of them gated by an owner-based input lock; this lock and the
 * cancel lock are recreated on every scene loading transition. Binding labels are built from the
 * current device's controls. Outside handheld mode and outside the editor, gamepads are disabled
 * repeatedly once the platform service is ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem.Utilities;

namespace Rendania.Services
{
	public class InputService : Service, IInputService
	{
		Subject<float> scrollSubject = new();
		Subject<Unit> cancelSubject = new();
		/// <summary>
		/// Starts at float.MinValue so the very first scroll always passes the interval check.
		/// </summary>
		float lastScroll = float.MinValue;
		/// <summary>
		/// Locks are keyed by owner object, and any owner holding one counts as locked; ResetLock
		/// replaces both objects rather than clearing them.
		/// </summary>
		Lockable inputLock = new();
		Lockable cancelInput = new();
		/// <summary>
		/// Reused by GetControls, so a returned list is overwritten by the next call to
		/// GetBindingsName.
		/// </summary>
		List<InputControl> controlsCache = new();

		/// <summary>
		/// Indexed by button number: 0 left, 1 right, 2 middle, matching GetMouseButtonControlFor.
		/// </summary>
		MouseButtonState[] mouseButtons;

		/// <summary>
		/// Minimum unscaled seconds between two published scroll events.
		/// </summary>
		const float scrollInputInterval = 0.2f;
		/// <summary>
		/// Drag distance in pixels at 160 dpi, and the fallback when the screen reports no dpi.
		/// </summary>
		const float defaultPixelDragThreshold = 20;

		public InputConfig Config { get; } = new();

		public ReactiveProperty<Vector2> PointerScreenPosition { get; } = new();

		public ReactiveProperty<Vector2> PointerLastScreenPosition { get; } = new();

		public ReactiveProperty<InputDevice> CurrentDevice { get; } = new();

		public ReactiveProperty<InternalVirtualMouseInput> VirtualMouse { get; set; } = new();

		public ReactiveProperty<bool> IsGamepad { get; } = new();

		/// <summary>
		/// Reads the virtual mouse when one is set, otherwise the hardware mouse, and returns zero
		/// when there is neither.
		/// </summary>
		public Vector2 MousePosition => HasAnyMouse()
			? GetCurrentMouse().position.ReadValue()
			: Constants.Vector2Zero;

		public IObservable<float> OnScrollInput => scrollSubject;

		public IObservable<Unit> OnCancel => cancelSubject;


		#region Service

		/// <summary>
		/// Config and button states are prepared before the update subscription, because the first
		/// UpdateInput reads both.
		/// </summary>
		protected override UniTask OnLoading()
		{
			PrepareInput();
			PrepareMouseStates();

			SetUpUpdate();
			PrepareForSceneChanges();

			PrepareForHandheld().Forget();

			return UniTask.CompletedTask;
		}


		/// <summary>
		/// Keyboard is set as the device first, so CurrentDevice is not null while the wait for
		/// platform readiness runs.
		/// </summary>
		async UniTaskVoid PrepareForHandheld()
		{
			CurrentDevice.Value = Keyboard.current;

			await Tasks.WaitUntil(() => Serviceable.PlatformService.IsReady, DestroyToken);
			if (Serviceable.IsHandheld || Application.isEditor)
				return;

			// Disabling again on every interval also covers gamepads connected later.
			Serviceable.RXService.Interval(5)
				.Subscribe(_ => DisableAllPads())
				.AddTo(destroyDisposables);
		}

		void DisableAllPads()
		{
			for (int i = 0; i < Gamepad.all.Count; i++)
				InputSystem.DisableDevice(Gamepad.all[i]);
		}

		#endregion


		#region  Input

		void PrepareInput()
		{
			Config.Enable();
		}

		void PrepareMouseStates()
		{
			mouseButtons = new MouseButtonState[3];
			for (int i = 0; i < 3; i++)
				mouseButtons[i] = new MouseButtonState(i);
		}

		void SetUpUpdate()
		{
			Serviceable.RXService.EveryUpdate()
				.Subscribe(_ => UpdateInput());
		}

		void PrepareForSceneChanges()
		{
			Serviceable.Controller.OnSceneLoadingTransition
				.Subscribe(_ => ResetLock());
		}

		/// <summary>
		/// An exception in one step logs it and skips the remaining steps for this frame only; the
		/// next Update runs all steps again.
		/// </summary>
		void UpdateInput()
		{
			try
			{
				UpdateDevice();
				UpdateButtons();
				UpdateCancel();
				UpdatePointerPos();
				UpdateScrollInput();
			}
			catch (System.Exception e)
			{
				Log.Exception(e);
			}
		}

		/// <summary>
		/// Outside handheld mode CurrentDevice stays at the keyboard set on loading and IsGamepad
		/// stays false.
		/// </summary>
		void UpdateDevice()
		{
			if (!Serviceable.IsHandheld)
				return;

			CurrentDevice.Value = GetLastUsedDevice();
			IsGamepad.Value = CurrentDevice.Value is Gamepad;
		}

		/// <summary>
		/// When both are active in the same frame the keyboard wins; if neither is used, the
		/// previous device is kept, so idle frames never switch devices.
		/// </summary>
		InputDevice GetLastUsedDevice()
		{
			if (Keyboard.current != null && Keyboard.current.anyKey.wasPressedThisFrame)
				return Keyboard.current;

			if (Gamepad.current != null && Gamepad.current.wasUpdatedThisFrame)
				return Gamepad.current;

			return CurrentDevice.Value;
		}

		void UpdateCancel()
		{
			if (WasCanceled())
				cancelSubject.OnNext(Unit.Default);
		}

		/// <summary>
		/// Keeps the previous frame's position beside the current one, so consumers can work out
		/// per-frame movement.
		/// </summary>
		void UpdatePointerPos()
		{
			PointerLastScreenPosition.Value = PointerScreenPosition.Value;
			PointerScreenPosition.Value = MousePosition;
		}

		void UpdateScrollInput()
		{
			float scroll = GetMouseScrollDelta();
			// Deltas below 0.01 are ignored, and so is any scroll within 0.2 s of the last
			// published one; e.g. scrolls at 1.0, 1.1 and 1.25 publish at 1.0 and 1.25 only.
			if (Mathf.Abs(scroll) < 0.01f || Time.unscaledTime < lastScroll + scrollInputInterval)
				return;

			lastScroll = Time.unscaledTime;
			scrollSubject.OnNext(scroll);
		}

		public float GetMouseScrollDelta() => GetCurrentMouse().scroll.value.y;

		/// <summary>
		/// Reads the click frame of the configured cancel button, which UpdateButtons has already
		/// refreshed earlier in the same Update.
		/// </summary>
		public bool WasCanceled() =>
			!IsCancelLocked() && IsWorldClicked(Serviceable.ClientPrefsService.CancelMouseButton.Value);

		public bool IsOverUI() => EventSystem.current.IsPointerOverGameObject();

		#endregion


		#region Public query methods

		public bool WasTriggeredAny() => WasTriggered(Serviceable.InputConfig.AnyKeyboard);

		/// <summary>
		/// ignoreLock lets a caller read a trigger even while another owner holds the input lock.
		/// </summary>
		public bool WasTriggered(InputAction action, bool ignoreLock = false) =>
			(ignoreLock || !IsLocked()) && action.triggered;

		public bool IsTriggering(InputAction action) => !IsLocked() && GetAxisValue(action) > 0f;

		public bool GetKey(Key keyboardKey) => Keyboard.current != null && Keyboard.current[keyboardKey].isPressed;

		public bool GetKeyDown(Key keyboardKey) => Keyboard.current != null &&
		                                           Keyboard.current[keyboardKey].wasPressedThisFrame;

		/// <summary>
		/// Returns 0 while locked, and IsTriggering relies on that.
		/// </summary>
		public float GetAxisValue(InputAction action) => IsLocked() ? 0f : action.ReadValue<float>();

		/// <summary>
		/// On gamepad this returns null; otherwise it returns the label with a leading space and
		/// brackets, e.g. " [E]".
		/// </summary>
		public string GetOptionalControlDisplayString(InputAction action) =>
			IsGamepad. Value
				? null
				: " [" + GetBindingsName(action) + "]";

		public string GetControlDisplayString(InputAction action) =>
			IsGamepad. Value
				? GetBindingsName(action)
				: "[" + GetBindingsName(action) + "]";

		public string GetBindingsName(InputAction action)
		{
			ReadOnlyArray<InputBinding> bindings = action.bindings;
			// With no bindings, or an empty first binding path, it returns the text for
			// Texts.None.
			if (bindings.Count == 0 || bindings[0].effectivePath.IsNone())
				return GetText(Texts.None);

			List<InputControl> controls = GetControls(action);

			// If no control belongs to the current device, or the user's culture isn't supported,
			// it falls back to the first binding's display string in upper case.
			if (controls.Count == 0 || !IsSupportedLoca())
				return bindings[0].ToDisplayString().ToUpperInvariant();

			if (controls.Count == 1)
				return ControlToDisplayGlyph(controls[0]);

			return GetMultipleBindingsName(controls);
		}

		/// <summary>
		/// Joins the glyphs of several controls with " + ", e.g. "A + B".
		/// </summary>
		string GetMultipleBindingsName(List<InputControl> controls)
		{
			StringBuilder sb = new();

			foreach (var control in controls)
			{
				sb.Append(ControlToDisplayGlyph(control));

				if (control != controls.Last())
					sb.Append(" + ");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Gamepad controls become sprite tags named after the control path; other controls become
		/// their upper-case display names.
		/// </summary>
		public string ControlToDisplayGlyph(InputControl control) => IsGamepad. Value
			? "<sprite name=ig_" + GetIconNameFromControl(control) + ">"
			: control.displayName.ToUpperInvariant();

		/// <summary>
		/// Strips the leading device segment and turns slashes into underscores, e.g.
		/// "/Gamepad/dpad/up" becomes "dpad_up".
		/// </summary>
		string GetIconNameFromControl(InputControl control) =>
			Regex.Replace(control.path, "^/[^/]*/", "").Replace('/', '_');

		/// <summary>
		/// Keeps only those controls of the action that sit on CurrentDevice.
		/// </summary>
		List<InputControl> GetControls(InputAction action)
		{
			controlsCache.Clear();

			foreach (var control in action.controls)
				if (control.device == CurrentDevice. Value)
					controlsCache.Add(control);

			return controlsCache;
		}

		public string GetShortcutLabel(InputAction action) => GetText(Texts.KeyBindingActionPrefix + action.name);

		bool IsSupportedLoca() => Serviceable.TextsService.IsUserCultureSupported();

		public void LockInput(object principal) => inputLock.Lock(principal);

		public void ReleaseInput(object principal) => inputLock.Release(principal);

		public void SwitchInput(object principal, bool shouldLock) => inputLock.SwitchLock(principal, shouldLock);

		public bool HasLock(object principal) => inputLock.HasLock(principal);

		public bool IsLocked() => inputLock.IsLocked();

		/// <summary>
		/// New objects drop every owner at once, so no lock taken before a scene transition still
		/// counts after it.
		/// </summary>
		void ResetLock()
		{
			inputLock = new Lockable();
			cancelInput = new Lockable();
		}

		public void LockCancel(object owner) => cancelInput.Lock(owner);

		public void ReleaseCancel(object owner) => cancelInput.Release(owner);

		public bool IsCancelLocked() => cancelInput.IsLocked();

		#endregion


		public override void OnDestroy()
		{
			Config.Disable();
		}

		#region  Game Input

		void UpdateButtons()
		{
			bool isOverUI = IsOverUI();
			foreach (MouseButtonState state in mouseButtons)
				UpdateButton(state, isOverUI);
		}

		/// <summary>
		/// Runs once per button per frame. Trace: press away from UI sets isDown and isDownFrame;
		/// moving past the drag distance sets isDragging; release sets isUpFrame and sets
		/// isClickFrame only if no drag happened; each frame flag clears on the next frame without
		/// a matching raw event.
		/// </summary>
		void UpdateButton(MouseButtonState state, bool isOverUI)
		{
			bool isDown = GetMouseButtonDownRaw(state.index);
			bool isUp = GetMouseButtonUpRaw(state.index);
			float time = GetUnscaledTime();

			if (!state.isDown)
			{
				// A press that starts over UI never begins tracking, so it produces no click, drag
				// or up frame.
				if (isDown && !isOverUI)
				{
					state.isDown = true;
					state.isDownFrame = true;
					state.lastDownTime = time;
					state.lastDownPos = MousePosition;
				}
			}

			// Once set, dragging stays on until release, even if the pointer moves back.
			if (state.isDown && IsDrag(state))
			{
				state.isDragging = true;
			}

			if (state.isDown && isUp)
			{
				state.isClickFrame = !state.isDragging;
				state.isUpFrame = true;
				state.isDown = false;
				state.isDragging = false;
				state.lastUpTime = time;
			}
			else
			{
				state.isClickFrame = false;
			}

			// isDownFrame and isUpFrame last a single frame: they clear as soon as no press or
			// release happened this frame.
			if (!isDown)
				state.isDownFrame = false;

			if (!isUp)
				state.isUpFrame = false;
		}

		/// <summary>
		/// 1 maps to right and 2 to middle; any other index, 0 included, maps to left.
		/// </summary>
		ButtonControl GetMouseButtonControlFor(int index)
		{
			if (index == 1)
				return GetCurrentMouse().rightButton;

			if (index == 2)
				return GetCurrentMouse().middleButton;

			return GetCurrentMouse().leftButton;
		}

		public bool GetMouseButtonDown(int button) => !IsLocked() && GetMouseButtonControlFor(button).wasReleasedThisFrame;

		public bool GetMouseButtonRaw(int index) => GetMouseButtonControlFor(index).isPressed;

		public bool GetMouseButtonDownRaw(int index) => GetMouseButtonControlFor(index).wasPressedThisFrame;

		public bool GetMouseButtonUpRaw(int index) => GetMouseButtonControlFor(index).wasReleasedThisFrame;

		/// <summary>
		/// Only buttons bound to pick, camera movement or camera rotation can drag; any other
		/// button counts as a click on release however far the pointer moved.
		/// </summary>
		bool IsDrag(MouseButtonState state)
		{
			if (!IsAnyDragBindedTo(state))
				return false;

			if (Vector2.Distance(MousePosition, state.lastDownPos) > CalculateMinDistanceToDrag())
				return true;

			return false;
		}

		bool IsAnyDragBindedTo(MouseButtonState state)
		{
			if (Serviceable.ClientPrefsService.PickMouseButton.Value == state.index)
				return true;

			if (Serviceable.ClientPrefsService.CameraMovementMouseButton.Value == state.index)
				return true;

			if (Serviceable.ClientPrefsService.CameraRotationMouseButton.Value == state.index)
				return true;

			return false;
		}

		/// <summary>
		/// Scales with dpi but never drops below 20: at 320 dpi the distance is 20 × 320 / 160 = 40
		/// px, and at 100 dpi 12.5 is raised to 20.
		/// </summary>
		float CalculateMinDistanceToDrag()
		{
			if (Mathf.Approximately(Screen.dpi, 0))
				return defaultPixelDragThreshold;

			return Mathf.Max(defaultPixelDragThreshold,
				defaultPixelDragThreshold * Screen.dpi / 160f);
		}

		public bool IsWorldClicked() => IsWorldClicked(Serviceable.ClientPrefsService.PickMouseButton.Value);


		/// <summary>
		/// IsValidBind makes out-of-range buttons such as 3 or -1 return false instead of throwing.
		/// </summary>
		public bool IsWorldClicked(int button) => IsValidBind(button) && GetMouseButtonState(button).isClickFrame;

		public bool IsWorldMouse() => IsWorldMouse(Serviceable.ClientPrefsService.PickMouseButton.Value);

		public bool IsWorldMouse(int button) => IsValidBind(button) && GetMouseButtonState(button).isDown;

		public bool IsWorldMouseDown(int button) => IsValidBind(button) && GetMouseButtonState(button).isDownFrame;


		public bool IsWorldMouseUp(int button) => IsValidBind(button) && GetMouseButtonState(button).isUpFrame;


		public bool IsWorldDragging(int button) => IsValidBind(button) && GetMouseButtonState(button).isDragging;

		MouseButtonState GetMouseButtonState(int button) => mouseButtons[button];

		bool IsValidBind(int button) => mouseButtons.HasIndex(button);

		float GetUnscaledTime() => Time.unscaledTime;

		#endregion


		#region Development

		/// <summary>
		/// Resets the state of every input device known to the input system.
		/// </summary>
		public void ResetInputDevices()
		{
			Log.Info($"[INPUT] Reset {InputSystem.devices.Count} devices");

			foreach (var device in InputSystem.devices)
				InputSystem.ResetDevice(device);
		}

		#endregion


		#region World input

		/// <summary>
		/// On gamepad these show the binding of the matching virtual mouse action; otherwise they
		/// show localized mouse button text.
		/// </summary>
		public string GetLMBText()
		{
			return IsGamepad.Value
				? GetBindingsName(Config.UI.VirtualLMB)
				: GetText(Texts.MainInputTexts.LMB);
		}

		public string GetRMBText()
		{
			return IsGamepad.Value
				? GetBindingsName(Config.UI.VirtualRMB)
				: GetText(Texts.MainInputTexts.RMB);
		}

		public string GetMMBText()
		{
			return IsGamepad.Value
				? GetBindingsName(Config.UI.VirtualMMB)
				: GetText(Texts.MainInputTexts.MMB);
		}

		/// <summary>
		/// An unlisted keybind throws NotImplementedException.
		/// </summary>
		public string GetControlDisplayString(KeybindType keybind) => keybind switch
		{
			KeybindType.InputModifierMore => GetControlDisplayString(Serviceable.InputConfig.InputModifierMore),
			KeybindType.InputModifierAlternative => GetControlDisplayString(Serviceable.InputConfig
				.InputModifierAlternative),
			KeybindType.ResetRecipesPopup => GetOptionalControlDisplayString(Serviceable.InputConfig.ResetRecipesPopup),
			KeybindType.RemovalButton => GetOptionalControlDisplayString(Serviceable.InputConfig.RemovalButton),
			KeybindType.LMB => GetLMBText(),
			KeybindType.RMB => GetRMBText(),
			KeybindType.MMB => GetMMBText(),
			KeybindType.Cancel => GetControlDisplayString(Serviceable.InputConfig.Cancel),
			KeybindType.Pause => GetControlDisplayString(Serviceable.InputConfig.Pause),
			_ => throw new System.NotImplementedException(keybind.ToString()),
		};

		bool HasAnyMouse() => VirtualMouse.HasValue || Mouse.current != null;

		Mouse GetCurrentMouse() => VirtualMouse.Value == null
			? Mouse.current
			: VirtualMouse.Value.virtualMouse;

		#endregion


		/// <summary>
		/// Tracks one mouse button, updated once per Update by UpdateButton; its frame flags
		/// describe only the current frame.
		/// </summary>
		class MouseButtonState
		{
			public readonly int index;
			public float lastDownTime;
			public float lastUpTime;
			public bool isClickFrame;
			public bool isDownFrame;
			public bool isUpFrame;
			public bool isDown;
			public bool isDragging;
			public bool wasDownOnUI;
			public Vector2 lastDownPos;

			public MouseButtonState(int index)
			{
				this.index = index;
			}
		}
	}
}
