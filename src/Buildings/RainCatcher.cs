/*
 * Runs a worker building that collects water. Each workplace slot in the state holds at most one
 * production, which is created for a villager from the current season's recipe, then started,
 * advanced on each update, and finally stored in main storage or dropped before its slot is
 * cleared. The model, state and view are wired in by SetUp or Restore, and the overridden
 * properties read them directly, so one of those must run first. Removing the building notifies
 * workers, clears carts and unregisters the state if the building was placed.
 */
using System;
using System.Linq;
using Rendania.Buildings.UI;
using Rendania.Characters.Villagers;
using Rendania.Model;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    [RequireComponent(typeof(RainCatcherView))]
    public class RainCatcher : ProductionBuilding
    {
        public RainCatcherState state;
        public RainCatcherModel model;
        public RainCatcherView view;

        public override BuildingState BuildingState => state;
        public override BuildingView BuildingView => view;
        public override BuildingModel BuildingModel => model;

        public override string Profession => model.profession.Name;
        public override int[] Workers => state.workers;
        public override WorkplaceModel[] Workplaces => model.workplaces;
        protected override ProductionBuildingView ProductionView => view;
        public override ProductionBuildingState ProductionBuildingState => state;
        public override UpgradableBuildingState UpgradableState => state;
        public override UpgradableBuildingModel UpgradableModel => model;

        protected override bool ShouldShowEntrance => true;

        /// <summary>
        /// Only assigns the references and does no registration. Restore adds the base
        /// RestoreBuilding step after it.
        /// </summary>
        public void SetUp(RainCatcherModel model, RainCatcherState state)
        {
            this.model = model;
            this.state = state;
        }

        public void Restore(RainCatcherModel model, RainCatcherState state)
        {
            SetUp(model, state);
            RestoreBuilding();
        }

        #region Building lifetime

        protected override void Register()
        {
            GameMB.BuildingsService.Register(this);
            // The workers indicator is refreshed right after registering, so the view matches the
            // current worker count.
            UpdateWorkersIndicator();
        }

        protected override void UpdateWorkersIndicator()
        {
            // The indicator shows only when the building is finished, awake and has no workers.
            // For example, finished, awake and 0 workers shows it, while 1 worker hides it.
            view.ShowWorkers(state.finished && !state.isSleeping && CountWorkers() == 0);
        }

        #endregion

        #region Production

        public bool CanStartProduction()
        {
            // The tank checked follows the season, because the water type comes from the current
            // season's recipe.
            return !GameMB.RainpunkService.AreTanksFull(GetCurrentWaterType());
        }

        public RainCatcherRecipeModel GetRecipe(RainCatcherProductionState production)
        {
            // The recipe is looked up by the name saved in the production, so a production keeps
            // the recipe it was created with even after the season changes.
            return MB.Settings.GetRainCatcherRecipe(production.recipe);
        }

        public float GetProductionTime(RainCatcherProductionState production)
        {
            // The recipe's base time is passed through the effects service, which may adjust it
            // for this building and recipe.
            return GameMB.EffectsService.GetBuildingProductionTime(this, GetRecipe(production),
                GetRecipe(production).productionTime);
        }

        public RainCatcherProductionState CreatePotentialProduction(Villager villager)
        {
            // These checks run only when DebugModes.Assertions is on.
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(CanStartProduction());
                Assert.IsNull(state.production[GetIndexOf(villager)],
                    $"[{villager}] is trying to create new production but his slot already has some production");
            }

            // The production is only reserved in the villager's slot here. StartProduction must be
            // called to begin it.
            var production = CreateProduction(villager);
            state.production[GetIndexOf(villager)] = production;

            return production;
        }

        public RainCatcherProductionState CreateProduction(Villager villager)
        {
            return CreateProduction(GetCurrentRecipe(), villager);
        }

        private RainCatcherProductionState CreateProduction(RainCatcherRecipeModel recipe, Villager villager)
        {
            // The product and multiplier are fixed when the production is created, so later recipe
            // or effect changes do not alter it.
            return new RainCatcherProductionState
            {
                worker = villager.Id,
                recipe = recipe.Name,
                product = GetProductionFor(recipe),
                multiplier = GetProductionMultiplier(villager, 0f),
            };
        }

        public RainCatcherProductionState GetProductionFor(int villagerId)
        {
            // Returns null when the villager's slot holds no production.
            return state.production[GetIndexOf(villagerId)];
        }

        public void StartProduction(RainCatcherProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(production);
                Assert.IsTrue(state.production.Contains(production));
            }

            // Stamps the current game time and the recipe's base time, then writes the production
            // back into the slot found by its worker id.
            production.SetAsStarted(GameMB.GameTime, GetRecipe(production).productionTime);
            state.production[GetIndexOf(production.worker)] = production;
            view.ShowProduction();
        }

        public void FinishProduction(RainCatcherProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(production);
                Assert.IsTrue(state.production.Contains(production));
            }

            // The stored good is the product scaled by the multiplier recorded at creation. The
            // slot is cleared only after listeners are told the production finished.
            Store(production.product * production.multiplier);
            DispatchProductionFinished(production);
            ProductionStopped(production);
        }

        private void Store(Good good)
        {
            // Goods go straight to main storage, matching the model's lack of production storage,
            // and are counted in stats and production tracking.
            GameMB.StorageService.Main.Store(good);
            GameMB.StatsService.GoodProduced(good);
            GameMB.ProductionService.GoodProduced(good, model);
        }

        public Good GetProductionFor(RainCatcherRecipeModel recipe)
        {
            return GetProduction(recipe.GetGood(), recipe, false);
        }

        /// <summary>
        /// A broken production is discarded without storing any goods.
        /// </summary>
        public void ProductionBreaked(RainCatcherProductionState production)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(state.production.Contains(production));

            ProductionStopped(production);
        }

        private void ProductionStopped(RainCatcherProductionState production)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(state.production.Contains(production));

            // The slot is freed by position. The view stops only once no started production
            // remains, so reserved but unstarted slots do not keep it running.
            state.production[GetIndexOf(production)] = null;

            if (CountOngoingProductions() == 0)
                view.StopProduction();
        }

        protected override void Unregister()
        {
            GameMB.BuildingsService.Unregister(this);
        }

        protected override void OnRemoved()
        {
            base.OnRemoved();
            ClearWorkers();
            ClearCarts();

            // The state is unregistered only when the placed flag is set.
            if (state.placed)
                GameMB.StateService.Unregister(state);
        }

        private void ClearWorkers()
        {
            foreach (int villager in state.workers)
            {
                // Ids of 0 or less mark empty worker slots and are skipped.
                if (villager > 0)
                    this.GetVillagerRole<RainCatcherWorker>(villager).ReactToRemovedRainCatcher();
            }
        }

        protected override void OnPicked()
        {
            RainCatcherPanel.Instance.Show(this);
        }

        protected override void OnPlacingStarted()
        {
            view.ShowPlacingStarted(this);
        }

        protected override void OnPlaced()
        {
            view.ShowPlaced();
        }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }

        private int GetIndexOf(RainCatcherProductionState productionState)
        {
            // Returns -1 when the production is not in any slot.
            return Array.IndexOf(state.production, productionState);
        }

        private int CountOngoingProductions()
        {
            // Counts only started productions. For example, slots [null, created but not started,
            // started] give 1.
            return state.production.Sum(p => p == null || !p.WasStarted ? 0 : 1);
        }

        #endregion

        #region Recipes

        public void SwitchProductionOf(RecipeState recipe)
        {
            // Only flips the recipe state's active flag.
            recipe.active = !recipe.active;
        }

        #endregion

        public override void UpdateProduction()
        {
            for (var i = 0; i < state.production.Length; i++)
            {
                var production = state.production[i];
                // Empty, unstarted and already finished slots are skipped. Finished ones stay
                // until FinishProduction clears them.
                if (production == null || !production.WasStarted || production.IsFinished)
                    continue;

                production.Update(GameMB.GameTime, GetProductionRate(production.recipe));
            }
        }
        
        public RainCatcherRecipeModel GetCurrentRecipe()
        {
            // The recipe depends on the current season, so it can differ between two calls made
            // across a season change.
            return model.GetRecipeFor(GameMB.CalendarService.Season);
        }

        public WaterModel GetCurrentWaterType()
        {
            return GetCurrentRecipe().water;
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            // Fills the view reference when the building is set up in the editor.
            this.EnsureComponent(view, out view, null, 0);
        }
    }
}
