/*
 * Lets the player pick a harvest slot and turns that choice into the current harvest request.
 * lastClicked remembers the chosen slot across mode changes. HarvestMode turning on marks that
 * slot and publishes its request. Turning the mode off unmarks the slot and forgets it. Clicks
 * either switch slots or tell ModeService to unselect.
 */
using Rendania.Controller.Editor;
using Rendania.Services;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.View.HUD
{
    public class HarvestPanel : GameMB
    {

        [SerializeField] private HarvestSlot[] slots;

        private HarvestSlot lastClicked;

        #region Setup

        private void Start()
        {
            PrepareForEvents();

            CallWhenGameReady(SetUpSlots);
        }

        private void PrepareForEvents()
        {
            ModeService.HarvestMode
                .Where(isOn => isOn)
                .Subscribe(_ => ModeOn())
                .AddTo(this);

            ModeService.HarvestMode
                .Where(isOn => !isOn)
                .Subscribe(_ => ModeOff())
                .AddTo(this);
        }

        #endregion

        #region Events

        private void ModeOn()
        {
            // ModeOn expects a slot to have been clicked first; this check enforces that only when
            // assertions are enabled.
            if (DebugModes.Assertions)
                Assert.IsNotNull(lastClicked);

            lastClicked.Pick();
            SetHarvestRequest(lastClicked);
        }

        private void ModeOff()
        {
            lastClicked?.UnPick();
            lastClicked = null;
        }

        #endregion

        private void SetUpSlots()
        {
            foreach (var slot in slots)
                slot.SetUp(OnClick);
        }

        private void OnClick(HarvestSlot slot)
        {
            // Clicking the remembered slot again only reports the unselection to ModeService.
            // Clearing the slot is left to ModeOff.
            if (lastClicked == slot)
            {
                ModeService.HarvestSlotUnselected();
                return;
            }

            // When the mode is already on, the new slot is marked and its request is published at
            // once. Otherwise this happens in ModeOn.
            if (ModeService.HarvestMode.Value)
            {
                slot.Pick();
                SetHarvestRequest(slot);
            }
            lastClicked?.UnPick();
            // lastClicked is assigned before HarvestSlotSelected, so if that call turns
            // HarvestMode on, ModeOn finds the new slot.
            lastClicked = slot;


            ModeService.HarvestSlotSelected();
        }

        private void SetHarvestRequest(HarvestSlot slot) => ResourcesService.CurrentHarvestRequest.Value = new HarvestRequest(slot.Model, slot.IsCancel);

        private void EditorSetUp() => EnsureArray(slots, out slots);
    }
}
