/*
 * Runs one interactive rebinding of an input action as a modal prompt and reports the result to an
 * awaiting caller. Show stores the action, writes the description, registers with BackableService,
 * locks input on InputService and starts a rebinding operation. The operation's callbacks resolve
 * the returned task with true on completion or false on cancel. Both paths release the input lock
 * and hide, which disposes the operation and unregisters.
 */
using Cysharp.Threading.Tasks;
using Rendania.Services.Input;
using Rendania.Services.Vfx;
using Rendania.View.HUD;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Rendania.View.Popups.GameMenu
{
	public class KeyBindingPrompt : MB, IBackable
	{
		[SerializeField] Button cancelButton;
		[SerializeField] TMPro.TMP_Text desc;

		InputAction action;
		UniTaskCompletionSource<bool> completionSource;
		InputActionRebindingExtensions.RebindingOperation rebindOperation;

		void Start()
		{
			cancelButton.AddCallback(Cancel);
		}

		/// <summary>
		/// PrepareBinding must run before the return, because it creates the completion source
		/// whose task is handed back.
		/// </summary>
		public UniTask<bool> Show(InputAction action)
		{
			this.action = action;
			SetUpDesc();
			Register();
			LockInput();
			PrepareBinding();
			SetActive(true);
			return completionSource.Task;
		}

		void SetUpDesc()
		{
			desc.text = GetText("MenuUI_KeyBindings_PopupDesc", InputService.GetShortcutLabel(action));
		}

		void PrepareBinding()
		{
			completionSource = new UniTaskCompletionSource<bool>();
			// Binding index 0 of the action is rebound, and the mouse left button and press
			// controls can't be picked as the new binding.
			rebindOperation = action.PerformInteractiveRebinding(0)
				.WithControlsExcluding("Mouse/leftButton")
				.WithControlsExcluding("Mouse/press")
				.OnMatchWaitForAnother(0.2f) // too low may cause doubling bindings due to multiple mouse inputs
				.OnComplete(OnComplete)
				.OnCancel(OnCancel)
				.Start();
		}

		void OnComplete(InputActionRebindingExtensions.RebindingOperation operation)
		{
			ReleaseInput();
			completionSource.TrySetResult(true);
			Hide();
		}

		void OnCancel(InputActionRebindingExtensions.RebindingOperation operation)
		{
			ReleaseInput();
			completionSource.TrySetResult(false);
			Hide();
		}

		void LockInput() => InputService.LockInput(this);
		void ReleaseInput() => InputService.ReleaseInput(this);
		/// <summary>
		/// The cancel button goes through the operation, so it ends in OnCancel and resolves the
		/// task with false.
		/// </summary>
		void Cancel() => rebindOperation.Cancel();

		void Hide()
		{
			DisposeAction();
			Unregister();
			SetActive(false);
		}

		void DisposeAction()
		{
			rebindOperation.Dispose();
			rebindOperation = null;
		}

		void Register() => BackableService.Register(this);
		void Unregister() => BackableService.Unregister(this);
		public void Back() { }

		void EditorSetUp()
		{
			EnsureComponent(cancelButton, out cancelButton, "Cancel");
			EnsureComponent(desc, out desc, "Desc");
			SetActive(false);
		}
	}
}
