/*
 * Edits one building-shortcut slot. A dropdown picks which building the slot's input action
 * places, and a button hands that action to a callback supplied by the caller. SetUp reads the
 * slot's action and building from BuildingsShortcutsService, rebuilds the option list, selects the
 * matching entry and shows the action's bound keys. The dropdown list is the service's
 * PossibleBuildings shifted by one, with a 'none' entry at position 0. Dropdown positions and
 * building indices therefore differ by one throughout.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using Rendania.MVC;
using Rendania.Services;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Rendania.View.Popups.GameMenu
{
    public class BuildingKeyBindingSlot : MB
    {
        [SerializeField] TMP_Dropdown dropdown;
        [SerializeField] TMP_Text currentKeyText;
        [SerializeField] Button button;

        int index;
        BuildingModel currentBuilding;
        InputAction action;
        Action<InputAction> onClick;

        /// <summary>
        /// Listeners are attached once here, and the dropdown subscription is tied to this
        /// component's lifetime through AddTo.
        /// </summary>
        void Start()
        {
            button.onClick.AddListener(OnClick);
            dropdown.onValueChanged.AsObservable().Subscribe(OnValueChanged).AddTo(this);
        }

        /// <summary>
        /// Order matters here. The action and the building must be loaded before the options and
        /// the selected value, and the options must exist before the value is set.
        /// </summary>
        public void SetUp(int index, Action<InputAction> onClick)
        {
            this.index = index;
            this.onClick = onClick;

            SetUpAction();
            SetUpCurrentBuilding();
            SetUpOptions();
            SetUpDropdownValue();
            SetUpCurrentKeybind();
        }

        void SetUpAction()
        {
            action = MB.BuildingsShortcutsService.GetInputActionFor(index);
        }

        void SetUpCurrentBuilding()
        {
            currentBuilding = MB.BuildingsShortcutsService.GetBuildingFor(index);
        }

        void SetUpOptions()
        {
            var options = MB.BuildingsShortcutsService.PossibleBuildings
                .Select(b => new TMP_Dropdown.OptionData(b.displayName.Text)).ToList();
            options.Insert(0, new TMP_Dropdown.OptionData(GetText(Texts.None)));
            dropdown.options = options;
        }

        void SetUpDropdownValue()
        {
            dropdown.value = GetCurrentDropdownValue();
        }
        
        /// <summary>
        /// Maps the building to its dropdown position: no building gives 0, and a building at
        /// PossibleBuildings index 2 gives 3. A building missing from the list makes IndexOf return
        /// -1, which also yields 0.
        /// </summary>
        int GetCurrentDropdownValue()
        {
            return currentBuilding == null ? 0 : MB.BuildingsShortcutsService.PossibleBuildings.IndexOf(currentBuilding) + 1;
        }

        void SetUpCurrentKeybind()
        {
            currentKeyText.text = MB.InputService.GetBindingsName(action);
        }

        void OnClick()
        {
            onClick(action);
        }

        /// <summary>
        /// Reverses the offset: value 0 clears the slot, and value 3 assigns PossibleBuildings[2].
        /// </summary>
        void OnValueChanged(int value)
        {
            MB.BuildingsShortcutsService.SetBuildingFor(index, value == 0 ? null : MB.BuildingsShortcutsService.PossibleBuildings[value-1]);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(dropdown, out dropdown, "Dropdown");
            this.EnsureComponent(button, out button, "Button");
            this.EnsureComponent(currentKeyText, out currentKeyText, "Button/Text");
        }
    }
}
