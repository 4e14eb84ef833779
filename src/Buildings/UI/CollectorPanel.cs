/*
 * Panel for a Collector. Show binds the production-building base, stores the collector, and sets
 * up the storage panel, one recipe button per recipe state, and the tabs. It then runs OnUpdate.
 * OnUpdate asks the collector to update its production and then fills one production slot per
 * worker entry, hiding the slots left over. Awake publishes the panel through the static Instance.
 */
using System.Collections.Generic;
using DG.Tweening;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.View.HUD;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class CollectorPanel: ProductionBuildingPanel
    {
        /// <summary>
        /// Assigned in Awake, so it holds whichever CollectorPanel awoke last.
        /// </summary>
        public static CollectorPanel Instance;

        [SerializeField] BuildingStoragePanel storagePanel;
        [SerializeField] List<CollectorProductionSlot> productionSlots;
        [SerializeField] List<CollectorRecipeSlot> recipesButtons;

        Collector current;

        protected void Awake()
        {
            Instance = this;
        }


        public void Show(Collector collector)
        {
            SetUpProductionBuilding(collector);
            // The collector must be stored before the setup steps below, since each of them reads
            // current.
            current = collector;

            SetUpStoragePanel();
            SetUpProductionButtons();
            SetUpTabs();
            OnUpdate();
        }


        void SetUpStoragePanel()
        {
            storagePanel.SetUp(current.ProductionStorage);
        }


        void SetUpProductionButtons()
        {
            int maxCount = 0;
            // Buttons follow the order of current.state.recipes, and buttons beyond the recipe
            // count are hidden.
            foreach (var recipe in current.state.recipes)
            {
                this.GetOrCreate(recipesButtons, maxCount++)
                    .SetUp(current, recipe);
            }

            this.HideRest(recipesButtons, maxCount);
        }


        protected override void OnUpdate()
        {
            UpdateProduction();
            UpdateProductionSlots();
        }


        void UpdateProduction()
        {
            current.UpdateProduction();
        }


        void UpdateProductionSlots()
        {
            int maxCount = 0;
            // Slot index follows the worker's position in current.Workers. Entries with no worker
            // still use up an index and hide their slot.
            foreach (int id in current.Workers)
            {
                this.GetOrCreate(productionSlots, maxCount++)
                    .UpdateSlot(current, GetWorker(id));
            }

            this.HideRest(productionSlots, maxCount);
        }


        CollectorWorker GetWorker(int id)
        {
            // Ids of zero or less stand for an empty worker place and map to null.
            return id > 0 ? VillagersService.GetVillager(id).GetRole<CollectorWorker>() : null;
        }


        protected override void ShowProductionFinished(int index, int multiplier)
        {
            // The index is used directly as a slot index, matching the order used in
            // UpdateProductionSlots.
            this.GetOrCreate(productionSlots, index).ShowProductionFinished(multiplier);
        }


        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(storagePanel, out storagePanel, "Content/StoragePanel");
            this.EnsureArray(productionSlots, out productionSlots);
            this.EnsureArray(recipesButtons, out recipesButtons);
        }
    }
}
