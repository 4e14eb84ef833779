/*
 * Drives the mine's building panel. Show sets up the shared production-building parts, then the
 * storage panel, recipe buttons and tabs, and runs one update. Each OnUpdate advances the mine's
 * production, then redraws one worker slot per workplace and one recipe button per recipe the mine
 * can gather. The static Instance is assigned in Awake, so it points to the last panel awakened.
 */
using Rendania.Characters.Villagers;
using Rendania.Model.State;
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Buildings.UI {
    public class MinePanel : ProductionBuildingPanel {

        public static MinePanel Instance;

        [SerializeField] BuildingStoragePanel storagePanel;
        [SerializeField] BuildingPanelTab upgradesTab;
        [SerializeField] List<MineProductionSlot> productionSlots;
        [SerializeField] List<MineRecipeSlot> recipesButtons;

        Mine current;

        void Awake() {
            Instance = this;
        }

        public void Show(Mine mine) {
            SetUpProductionBuilding(mine);
            current = mine;
            SetUpStoragePanel();
            SetUpProductionRecipes();
            SetUpTabs();
            OnUpdate();
        }

        void SetUpStoragePanel() {
            storagePanel.SetUp(current.ProductionStorage);
        }

        protected override void OnUpdate() {
            UpdateProduction();
            UpdateProductionSlots();
            SetUpProductionRecipes();
        }

        void UpdateProduction() {
            current.UpdateProduction();
        }

        void SetUpProductionRecipes() {

            int index = 0;
            foreach(RecipeState recipe in current.state.recipes) {

                if(current.CanGather(recipe)) {
                    this.GetOrCreate(recipesButtons, index++).SetUp(current, recipe);
                }

            }
            this.HideRest(recipesButtons, index);

        }

        void UpdateProductionSlots() {

            int index = 0;
            foreach(int worker in current.Workers) {
                // Workers holds one id per workplace. GetWorker turns ids of zero or below into
                // null, and a slot given null hides itself.
                this.GetOrCreate(productionSlots, index++).UpdateSlot(current, GetWorker(worker));
            }
            this.HideRest(productionSlots, index);

        }

        Miner GetWorker(int id) {
            return id <= 0
                ? null
                : GameMB.VillagersService.GetVillager(id).GetRole<Miner>();
        }

        protected override void ShowProductionFinished(int index, int multiplier) {
            // The finished-production effect goes to the worker slot with the same workplace
            // index.
            this.GetOrCreate(productionSlots, index).ShowProductionFinished(multiplier);
        }

        protected override void SetUpTabs() {
            base.SetUpTabs();
            SetUpRainpunkTab();
        }

        private void SetUpRainpunkTab() {
            // The upgrades tab is switched according to whether the mine upgrades meta perk is
            // unlocked.
            tabsPanel.SwitchTab(upgradesTab, MB.MetaPerksService.AreMineUpgradesUnlocked());
        }

        protected override void EditorSetUp() {
            base.EditorSetUp();
            this.EnsureComponent(ref storagePanel, "Content/StoragePanel");
            this.EnsureComponent(ref upgradesTab, "Content/TabsPanel/Upgrades");
            this.EnsureArray(ref productionSlots);
            this.EnsureArray(ref recipesButtons);
        }

    }
}
