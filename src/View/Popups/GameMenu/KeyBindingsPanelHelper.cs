/*
 * Every frame, shows either the gamepad content or the keyboard content according to
 * InputService.IsGamepad, keeping exactly one of the two active.
 */
using Rendania.Services.Input;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rendania.View.Popups.GameMenu {
	public class KeyBindingsPanelHelper : MB {
		[SerializeField] GameObject gamepadContent;
		[SerializeField] GameObject keyboardContent;

		void Update() {
			gamepadContent.SetActive(InputService.IsGamepad.Value);
			keyboardContent.SetActive(!InputService.IsGamepad.Value);
		}

		void EditorSetUp() {
			EnsureComponent(gamepadContent, out gamepadContent, "Gamepad");
			EnsureComponent(keyboardContent, out keyboardContent, "Keyboard");
		}
	}
}
