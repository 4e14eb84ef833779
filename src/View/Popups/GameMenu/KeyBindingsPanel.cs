/*
 * Builds the key bindings menu from reusable slot lists and opens the rebinding prompt when a
 * keyboard slot asks for a change. Each rebuild resets three counters and fills the mouse,
 * keyboard and building slots in order, so the same slot objects are reused from index zero.
 * Rebuilds happen whenever the panel is enabled, when client prefs are reset, and after a prompt
 * ends with a completed rebinding.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Services.Input;
using Rendania.View.CityUI;
using Rendania.WorldMap;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Rendania.View.Popups.GameMenu {
	public class KeyBindingsPanel : MB {
		[SerializeField] KeyBindingPrompt prompt;
		[SerializeField] List<KeyBindingSlot> slots;
		[SerializeField] List<MouseBindingSlot> mouseSlots;
		[SerializeField] List<BuildingKeyBindingSlot> buildingsSlots;

		int usedSlots;
		int usedMouseSlots;
		int usedBuildingsSlots;

		void Start() {
			// AddTo ties the subscription to this component, so it ends when the component is
			// destroyed.
			ClientPrefsService.OnPrefsReset.Subscribe(_ => SetUpSlots())
				.AddTo(this);
		}

		void OnEnable() {
			SetUpSlots();
		}

		/// <summary>
		/// Counters must be reset first, or each rebuild would keep filling slots past those
		/// already used.
		/// </summary>
		void SetUpSlots() {
			ResetCounter();
			SetUpMouse();
			SetUpKeyboard();
			SetUpBuildings();
		}

		/// <summary>
		/// Only the pick slot gets a tooltip naming the left mouse button; the other three share
		/// one default tooltip.
		/// </summary>
		void SetUpMouse() {
			SetUpMouseSlot(
				ClientPrefsService.PickMouseButton,
				GetText("MenuUI_Options_MouseBinds_Pick_Label"),
				GetText("MenuUI_Options_MouseBinds_Pick_TooltipDesc", InputService.GetLMBText())
			);
			SetUpMouseSlot(
				ClientPrefsService.CameraMovementMouseButton,
				GetText("MenuUI_Options_MouseBinds_CameraDrag_Label"),
				GetText("MenuUI_Options_MouseBinds_Default_TooltipDesc")
			);
			SetUpMouseSlot(
				ClientPrefsService.CameraRotationMouseButton,
				GetText("MenuUI_Options_MouseBinds_CameraRotation_Label"),
				GetText("MenuUI_Options_MouseBinds_Default_TooltipDesc")
			);
			SetUpMouseSlot(
				ClientPrefsService.CancelMouseButton,
				GetText("MenuUI_Options_MouseBinds_Cancel_Label"),
				GetText("MenuUI_Options_MouseBinds_Default_TooltipDesc")
			);
		}

		/// <summary>
		/// Fills 37 slots, or 38 in experimental builds with the console slot; slot indices follow
		/// this call order.
		/// </summary>
		void SetUpKeyboard() {
			SetUpSlot(InputConfig.CameraForward);
			SetUpSlot(InputConfig.CameraBackward);
			SetUpSlot(InputConfig.CameraLeft);
			SetUpSlot(InputConfig.CameraRight);
			SetUpSlot(InputConfig.CameraRotateLeft);
			SetUpSlot(InputConfig.CameraRotateRight);
			SetUpSlot(InputConfig.CameraReset);
			SetUpSlot(InputConfig.Pause);
			SetUpSlot(InputConfig.GameSpeed1);
			SetUpSlot(InputConfig.GameSpeed2);
			SetUpSlot(InputConfig.GameSpeed3);
			SetUpSlot(InputConfig.GameSpeed4);
			SetUpSlot(InputConfig.TimeFaster);
			SetUpSlot(InputConfig.TimeSlower);

			SetUpSlot(InputConfig.Cancel);
			SetUpSlot(InputConfig.RaceHighlight);
			SetUpSlot(InputConfig.HighlightResources);
			SetUpSlot(InputConfig.HighlightRecipes);
			SetUpSlot(InputConfig.RainpunkOverlay);
			SetUpSlot(InputConfig.BlightOverlay);
			SetUpSlot(InputConfig.MoveBuilding);
			SetUpSlot(InputConfig.SleepBuilding);
			SetUpSlot(InputConfig.BuildingRotation);
			SetUpSlot(InputConfig.CopyBuilding);
			SetUpSlot(InputConfig.ContinuousConstruction);
			SetUpSlot(InputConfig.MoveToNextBuilding);
			SetUpSlot(InputConfig.MoveToPrevBuilding);
			SetUpSlot(InputConfig.RemovalButton);
			SetUpSlot(InputConfig.MarkingTrees);
			SetUpSlot(InputConfig.ClearingTreesMarking);
			SetUpSlot(InputConfig.RecipesPopup);
			SetUpSlot(InputConfig.ConsumptionPopup);
			SetUpSlot(InputConfig.ResetRecipesPopup);
			SetUpSlot(InputConfig.OrdersPopup);
			SetUpSlot(InputConfig.TradeRoutesPopup);
			SetUpSlot(InputConfig.HideUI);
			SetUpSlot(InputConfig.SubmitReport);

			if (Build.isExperimental) {
				SetUpSlot(InputConfig.DevConsole);
			}
		}

		void SetUpBuildings()
		{
			// One slot is set up for each building shortcut action that BuildingsShortcutsService
			// reports.
			for (int i = 0; i < BuildingsShortcutsService.InputActionsAmount; i++) {
				SetUpBuildingSlot();
			}
		}

		void SetUpMouseSlot(ReactiveProperty<int> property, string labelText, string tooltipText = null) {
			// Post-increment uses the current index and then advances the counter, so the four
			// mouse calls use indices 0 to 3.
			this.GetOrCreate(mouseSlots, usedMouseSlots++)
				.SetUp(property, labelText, tooltipText);
		}

		void SetUpSlot(InputAction action) {
			this.GetOrCreate(slots, usedSlots++)
				.SetUp(action, OnChangeRequested);
		}
		
		void SetUpBuildingSlot() {
			// The same index goes to GetOrCreate and to SetUp, and it is only incremented in the
			// second use: the first call uses 0 for both and leaves the counter at 1.
			this.GetOrCreate(buildingsSlots, usedBuildingsSlots)
				.SetUp(usedBuildingsSlots++, OnChangeRequested);
		}

		void OnChangeRequested(InputAction action) {
			ShowChangePrompt(action).Forget();
		}

		/// <summary>
		/// InputConfig stays disabled for the whole prompt and is re-enabled whether the rebinding
		/// completed or was cancelled. Slots are rebuilt only on true, so the new binding shows in
		/// the rows.
		/// </summary>
		async UniTaskVoid ShowChangePrompt(InputAction action) {
			DisableInput();
			if (await prompt.Show(action)) {
				SetUpSlots();
			}
			EnableInput();
		}

		void ResetCounter() {
			usedSlots = 0;
			usedMouseSlots = 0;
			usedBuildingsSlots = 0;
		}

		void EnableInput() => InputConfig.Enable();
		void DisableInput() => InputConfig.Disable();

		void EditorSetUp() {
			EnsureComponent(prompt, out prompt, "KeyBindingPrompt");
			EnsureArray(slots, out slots);
			EnsureArray(mouseSlots, out mouseSlots);
			EnsureArray(buildingsSlots, out buildingsSlots);
			SetActive(false);
		}
	}
}
