/*
 * Shows construction progress for a building that is not yet finished: one slot per cost good
 * (delivered amount against required amount), a progress bar with a percentage, and a priority
 * panel. SetUp and Update both check the building's finished flag and lock the panel's activation
 * once it is set. Until then, Update rebuilds the slots and the progress bar every frame. Update
 * reads the stored building, so SetUp has to run before the panel updates.
 */
using Rendania.View;
using Rendania.View.HUD;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using Rendania.Model;

namespace Rendania.Buildings.UI
{
    public class BuildingConstructionPanel : GameMB
    {
        [SerializeField] private ActivationLock activation;
        [SerializeField] private TMP_Text progressText;
        [SerializeField] private Slider progressBar;
        [SerializeField] private ConstructionPriorityPanel priorityPanel;
        [SerializeField] private List<RangeGoodSlot> ingredientsSlots;

        private Building building;

        private GoodsCollection DeliveredGoods => building.BuildingState.deliveredGoods;

        /// <summary>
        /// A finished building only locks the panel and skips the slot and priority set-up.
        /// Otherwise the activation lock is released at the end.
        /// </summary>
        public void SetUp(Building building)
        {
            this.building = building;

            if (IsConstructionFinished())
            {
                Hide();
                return;
            }

            SetUpSlots();
            SetUpPriority();
            SetActivation();
        }

        private void SetActivation()
        {
            activation.Release(this);
        }

        private void SetUpPriority()
        {
            priorityPanel.SetUp(building);
        }

        protected virtual void Update()
        {
            if (IsConstructionFinished())
            {
                Hide();
                return;
            }

            SetUpSlots();
            UpdateProgressBar();
        }

        private void SetUpSlots()
        {
            int i = 0;
            foreach (Good ingredient in GameMB.ConstructionService.GetConstructionCostFor(building.BuildingModel))
            {
                // Each slot shows how much of that good has been delivered against the amount the
                // construction cost requires.
                this.GetOrCreate(ingredientsSlots, i++).SetUp(new Good(ingredient.name, DeliveredGoods.GetAmount(ingredient.name)), ingredient.amount, false);
            }
            this.HideRest(ingredientsSlots, i);
        }

        private void UpdateProgressBar()
        {
            progressBar.value = building.BuildingState.buildingProgress;
            // The value is floored and clamped to 0..100. For example, progress 0.456 gives
            // floor(45.6) = 45, and a progress above 1 still shows 100.
            progressText.text = MB.TextsService.GetPercentage(Mathf.Clamp(Mathf.FloorToInt(building.BuildingState.buildingProgress * 100), 0, 100));
        }

        private bool IsConstructionFinished()
        {
            return building.BuildingState.finished;
        }

        /// <summary>
        /// Uses the same activation lock, held by this panel, that SetActivation releases.
        /// </summary>
        private void Hide()
        {
            activation.Lock(this);
        }

        protected virtual void EditorSetUp()
        {
            this.EnsureComponent(progressBar, out progressBar, "ConstructionProgressBar");
            this.EnsureComponent(progressText, out progressText, "ConstructionProgressBar/ProgressText");
            this.EnsureComponent(priorityPanel, out priorityPanel, "PriorityPanel");
            this.EnsureComponent(activation, out activation);
            this.EnsureArray(ingredientsSlots, out ingredientsSlots);
        }
    }
}
