/*
 * Shows one keyboard binding row: the action's shortcut label, its current bindings, and a button
 * that hands the action to a callback supplied by the caller.
 */
using System;
using Rendania.View.HUD;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Rendania.View.Popups.GameMenu
{
	public class KeyBindingSlot : MB
	{
		[SerializeField] TMPro.TMP_Text label;
		[SerializeField] TMPro.TMP_Text current;
		[SerializeField] Button button;

		InputAction action;
		Action<InputAction> onClick;

		void Start()
		{
			button.onClick.AddListener(OnClick);
		}

		/// <summary>
		/// Can be called again to point the row at another action; the listener added in Start
		/// reads the stored fields, so it need not be re-added.
		/// </summary>
		public void SetUp(InputAction action, Action<InputAction> onClick)
		{
			this.action = action;
			this.onClick = onClick;
			SetUpLabel();
			SetUpCurrent();
		}

		void SetUpLabel()
		{
			label.text = GetLabel();
		}

		void SetUpCurrent()
		{
			current.text = InputService.GetBindingsName(action);
		}

		string GetLabel() => InputService.GetShortcutLabel(action);
		void OnClick() => onClick(action);

		void EditorSetUp()
		{
			EnsureComponent(label, out label, "KeyLabel");
			EnsureComponent(button, out button, "Button");
			EnsureComponent(current, out current, "Button/Text");
		}
	}
}
