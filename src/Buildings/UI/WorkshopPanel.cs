/*
 * Panel for one workshop: Show binds it as a production building, then fills storage, ingredients,
 * rainpunk, recipe buttons and tabs, and runs one update. Each update advances the workshop's
 * production model and redraws one slot per worker. Recipe buttons can be ordered by priority;
 * when a priority changes the list is rebuilt and the moved button plays an effect. Blackboard
 * events close the panel when the recipes popup is requested and open the rainpunk tab on request.
 */
namespace Rendania.Buildings.UI
{
    using Characters.Villagers;
    using Rendania.View;
    using Rendania.View.Popups.Recipes;
    using Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Rendania.Buildings.UI.Rainpunk;
    using UniRx;
    using UnityEngine;

    public class WorkshopPanel : ProductionBuildingPanel
    {
        /// <summary>
        /// Set in Awake, so it refers to the last panel that awoke.
        /// </summary>
        public static WorkshopPanel Instance;

        [SerializeField] SimpleVerticalResizer resizer;
        [SerializeField] WorkshopIngredientsStoragePanel ingredientsPanel;
        [SerializeField] BuildingRainpunkPanel rainpunkPanel;
        [SerializeField] BuildingStoragePanel storagePanel;
        [SerializeField] BuildingPanelTab rainpunkTab;
        [SerializeField] List<WorkshopProductionSlot> productionSlots;
        [SerializeField] List<WorkshopRecipeSlot> recipesButtons;

        private Workshop current;


        #region Set Up
        protected void Awake()
        {
            Instance = this;
        }

        protected override void Start()
        {
            base.Start();
            PrepareForEvents();
        }

        private void PrepareForEvents()
        {
            // Requesting the recipes popup closes this panel, but only while it is open.
            GameBlackboardService.RecipesPopupRequested
                .Where(_ => IsActive())
                .Subscribe(_ => Hide())
                    .AddTo(this);
            
            // Forces the rainpunk tab open whenever it is requested elsewhere.
            GameBlackboardService.OnRainpunkTabRequested
                .Subscribe(_ => rainpunkTab.ForceClick())
                .AddTo(this);
        }

        public void Show(Workshop workshop)
        {
            // Base setup runs first; current is assigned before the sub-panel steps below, which
            // all read it.
            SetUpProductionBuilding(workshop);
            current = workshop;

            SetUpStoragePanel();
            SetUpIngredientsPanel();
            SetUpRainpunkPanel();
            SetUpRecipesButtons();

            // Tabs come after the panels, and OnUpdate runs once so worker slots show on the first
            // frame.
            SetUpTabs();
            OnUpdate();
        }

        private void SetUpStoragePanel()
        {
            storagePanel.SetUp(current.ProductionStorage);
        }

        private void SetUpIngredientsPanel()
        {
            ingredientsPanel.SetUp(current);
        }

        private void SetUpRainpunkPanel()
        {
            // Rainpunk needs both the meta perk and a workshop with rainpunk; the same test drives
            // the tab.
            if (!ShouldRainpankBeEnabled())
            {
                rainpunkPanel.Hide();
                return;
            }

            rainpunkPanel.SetUp(current);
        }

        protected override void SetUpTabs()
        {
            base.SetUpTabs();
            SetUpRainpunkTab();
        }

        private void SetUpRainpunkTab()
        {
            tabsPanel.SwitchTab(rainpunkTab, ShouldRainpankBeEnabled());
        }

        private bool ShouldRainpankBeEnabled()
        {
            return MetaPerksService.IsRainpunkEnabled() && current.HasRainpunk();
        }

        #endregion

        #region Update

        private void SetUpRecipesButtons()
        {
            int index = 0;

            // Buttons are reused or created by index and any extra ones hidden, so a workshop with
            // fewer recipes hides the rest.
            foreach (var state in GetOrderedRecipes())
            {
                this.GetOrCreate(recipesButtons, index++)
                    .SetUp(current, state, OnPrioChanged);
            }

            resizer.Resize(index);
            this.HideRest(recipesButtons, index);
        }

        private void OnPrioChanged(WorkshopRecipeState state)
        {
            // fromIndex is read before the rebuild and toIndex after; moving from position 2 to 0
            // gives 2 > 0, so slot 0 plays the moved-down particle. When ordering is off both are
            // equal and nothing plays.
            int fromIndex = recipesButtons.FindIndex(r => r.State == state);
            SetUpRecipesButtons();
            int toIndex = Array.IndexOf(GetOrderedRecipes().ToArray(), state);

            if (fromIndex > toIndex)
                recipesButtons[toIndex].ShowMovedDownParticle();

            if (fromIndex < toIndex)
                recipesButtons[toIndex].ShowMovedUpParticle();
        }

        private IEnumerable<WorkshopRecipeState> GetOrderedRecipes()
        {
            // With moving recipes on, higher priority comes first; the sort is stable, so equal
            // priorities keep workshop order.
            return MB.ClientPrefsService.MovingRecipesEnabled.Value
                ? current.state.recipes.OrderByDescending(o => o.prio)
                : current.state.recipes;
        }

        protected override void OnUpdate()
        {
            UpdateSlots();
        }

        private void UpdateSlots()
        {
            UpdateProduction();
            UpdateProductionSlots();
        }

        private void UpdateProduction()
        {
            // The model's production advances before the slots read its state.
            current.UpdateProduction();
        }

        private void UpdateProductionSlots()
        {
            int index = 0;
            
            // Workers holds villager ids per workplace; an id of 0 or less is an empty workplace
            // and yields a null worker, which the slot hides.
            foreach (int workerId in current.Workers)
            {
                this.GetOrCreate(productionSlots, index++)
                    .UpdateSlot(current, GetWorkshopWorker(workerId));
            }
            this.HideRest(productionSlots, index);
        }

        private WorkshopWorker GetWorkshopWorker(int id)
        {
            if (id <= 0) return null;

            return VillagersService.GetVillager(id).GetRole<WorkshopWorker>();
        }

        protected override void ShowProductionFinished(int index, int multiplier)
        {
            // GetOrCreate keeps a finish event for a not-yet-created slot index from failing.
            this.GetOrCreate(productionSlots, index).ShowProductionFinished(multiplier);
        }
        #endregion

        #region ClosePanel

        public override void Hide()
        {
            // The workshop's view releases its area before the panel hides.
            current.view.ReleaseArea(current);

            base.Hide();
        }

        #endregion

        #region Editor

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(storagePanel, out storagePanel, "Content/StoragePanel");
            this.EnsureComponent(resizer, out resizer, "Content/RecipesPanel");
            this.EnsureComponent(ingredientsPanel, out ingredientsPanel, "Content/IngredientsStoragePanel");
            this.EnsureComponent(rainpunkPanel, out rainpunkPanel, "Content/RainpunkPanel");
            this.EnsureComponent(rainpunkTab, out rainpunkTab, "Content/TabsPanel/Rainpunk");
            this.EnsureArray(productionSlots, out productionSlots);
            this.EnsureArray(recipesButtons, out recipesButtons, "Content/RecipesPanel");
        }

        #endregion
    }
}
