/*
 * Edits one mouse button preference through a four-option dropdown and writes the choice straight
 * into a reactive int property. The dropdown index is the property value plus one, so the property
 * holds -1 for none and 0, 1 and 2 for the left, right and middle button options.
 */
using System;
using System.Collections.Generic;
using Rendania.View.HUD;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Rendania.View.Popups.GameMenu {
	public class MouseBindingSlot : MB {
		[SerializeField] TMP_Text label;
		[SerializeField] SimpleTooltipRemoteTrigger tooltipTrigger;
		[SerializeField] TMP_Dropdown dropdown;

		string labelText;
		string tooltipText;
		ReactiveProperty<int> property;

		void Start() {
			dropdown.onValueChanged.AsObservable()
				.Subscribe(OnValueChanged)
				.AddTo(this);
			tooltipTrigger.SetUp(GetTooltipDesc);
		}

		public void SetUp(ReactiveProperty<int> property, string labelText, string tooltipText) {
			this.property = property;
			this.labelText = labelText;
			this.tooltipText = tooltipText;
			SetUpOptions();
			SetUpTooltipTrigger();
			SetUpLabel();
			SetUpCurrent();
		}

		void SetUpTooltipTrigger() {
			// The trigger is enabled only when IsNotNone holds for the tooltip text.
			tooltipTrigger.enabled = tooltipText.IsNotNone();
		}

		void SetUpOptions() {
			dropdown.options = new List<TMP_Dropdown.OptionData> {
				new(GetText(Texts.None)),
				new(GetText("GameUI_Common_HotkeyLMB")),
				new(GetText("GameUI_Common_HotkeyRMB")),
				new(GetText("GameUI_Common_HotkeyMMB"))
			};
		}

		void SetUpLabel() {
			label.text = labelText;
		}

		void SetUpCurrent() {
			// Example: a stored value of 1 selects index 2, which is the right mouse button
			// option.
			dropdown.value = property.Value + 1;
		}

		string GetTooltipDesc() {
			return tooltipText;
		}

		void OnValueChanged(int value) {
			// Index 3 writes 2, and index 0 writes -1.
			Assert.IsTrue(value >= 0 && value <= 3);
			property.Value = value - 1;
		}

		void EditorSetUp() {
			EnsureComponent(label, out label, "KeyLabel");
			EnsureComponent(dropdown, out dropdown, "Dropdown");
			EnsureComponent(tooltipTrigger, out tooltipTrigger, "KeyLabel");
		}
	}
}
