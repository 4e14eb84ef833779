/*
 * A popup that lets the player choose one world-map modifier for a field and returns the choice
 * asynchronously. A ModifierPickRequest published on the world blackboard opens it. The search bar
 * then calls Rebuild with each filtered list; Rebuild refreshes the slots and keeps the current
 * pick only if it is still in the list. Slot clicks toggle a single pick, and confirm is enabled
 * only while a pick exists. Confirm completes the request's task with the picked modifier; closing
 * any other way completes it with null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using UniRx;
using System.Linq;
using Rendania.Model.Goals;
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.Popups;

namespace Rendania.WorldMap.UI.ModifierPick
{
    public class ModifierPickPopup : Popup, IWorldObject
    {
        [SerializeField] private Button hideButton;
        [SerializeField] private Button confirmButton;
        [SerializeField] private ModifiersSearchBar searchBar;
        [SerializeField] private Rendania.View.GridLayout layout;
        [SerializeField] private List<ModifierPickSlot> slots;

        private ModifierPickRequest request;
        private ModifierPickSlot currentSlot;
        private ModifierModel currentModel;

        protected override void Start()
        {
            StartButtons();
            PrepareForEvents();
            base.Start();
        }

        private void StartButtons()
        {
            hideButton.AddCallback(Hide);
            confirmButton.AddCallback(Confirm);
        }

        private void PrepareForEvents()
        {
            this.GetWorldBlackboardService().ModifierPickPopupRequested.Subscribe(Show).AddTo(this);
        }

        private void Show(ModifierPickRequest request)
        {
            this.request = request;
            // Cleared before the search bar is set up, because searchBar.SetUp refreshes
            // immediately and Rebuild would otherwise highlight a pick from the previous request.
            ClearPick();
            SetUpSearchBar();
            UpdateConfirmButton();
            AnimateShow();
        }

        private void SetUpSearchBar()
        {
            searchBar.SetUp(Rebuild);
        }

        /// <summary>
        /// Order matters. ResetResult drops a pick that was filtered out before slots are drawn,
        /// and FindCurrentSlot then finds whichever reused slot now holds the pick.
        /// </summary>
        private void Rebuild(List<ModifierModel> modifiers)
        {
            ResetResult(modifiers);
            RebuildSlots(modifiers);
            FindCurrentSlot();
            UpdateConfirmButton();
        }

        private void RebuildSlots(List<ModifierModel> modifiers)
        {
            var i = 0;
            foreach(var modifier in modifiers)
            {
                this.GetOrCreate(slots, i++).SetUp(modifier, request.field, modifier == currentModel, OnSlotClicked);
            }

            this.HideRest(slots, i);
            layout.Rebuild(slots);
        }
        
        private void FindCurrentSlot()
        {
            // ActiveSelf skips hidden slots from HideRest that may still hold an older model.
            currentSlot = slots.FirstOrDefault(s => s.ActiveSelf && s.GetModel() == currentModel);
        }

        private void ResetResult(List<ModifierModel> modifiers)
        {
            if (!modifiers.Contains(currentModel))
            {
                currentModel = null;
            }
        }

        private void OnSlotClicked(ModifierPickSlot slot)
        {
            // Clicking the picked slot again unpicks it; clicking another slot moves the single
            // pick there.
            if (IsPicked(slot.GetModel()))
            {
                currentSlot = null;
                currentModel = null;
                slot.Unpick();
            }
            else
            {
                // currentSlot is null when nothing is picked or when the picked modifier's slot
                // was not found after a rebuild.
                currentSlot?.Unpick();
                
                currentModel = slot.GetModel();
                slot.Pick();
                
                currentSlot = slot;
            }

            UpdateConfirmButton();
        }

        private bool IsPicked(ModifierModel model)
        {
            return currentModel == model;
        }

        private void ClearPick()
        {
            currentModel = null;
        }

        private void UpdateConfirmButton()
        {
            confirmButton.interactable = currentModel != null;
        }

        private void Confirm()
        {
            // FinishTask runs before ClearPick so the task receives the picked model. Hide then
            // calls FinishTask again with null, but TrySetResult on an already completed source
            // returns false, so the first result stands.
            FinishTask();
            ClearPick();
            Hide();
        }

        private void FinishTask()
        {
            request.task.TrySetResult(currentModel);
        }

        /// <summary>
        /// Hiding clears any pick before finishing the task, so the awaiting code gets null.
        /// </summary>
        public override void Hide()
        {
            // request stays null until the first Show, so a Hide before that only hides the popup.
            if (request != null)
            {
                ClearPick();
                FinishTask();
            }
            base.Hide();
        }

        protected override GameObject GetMainParent() => content.gameObject;
        
        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureArray(slots, out slots);
            this.EnsureComponent(layout, out layout);
            this.EnsureComponent(hideButton, out hideButton, "Content/HideButton");
            this.EnsureComponent(confirmButton, out confirmButton, "Content/ConfirmButton");
            this.EnsureComponent(searchBar, out searchBar, "Content/SearchBar");
        }
    }
}
