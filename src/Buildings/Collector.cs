/*
 * Runs a worker-staffed building that turns its active recipes into goods kept in its own storage.
 * SetUp binds the model and state and hands the state's goods collection to the attached
 * BuildingStorage. A villager first gets a slot from CreatePotentialProduction, which picks a
 * random active recipe and puts the production at that villager's index in state.production.
 * StartProduction stamps the start time, UpdateProduction advances every started, unfinished slot,
 * and FinishProduction or ProductionBreaked empties the slot again. The view's production display
 * is switched off only once no started slot remains.
 */
using Cysharp.Threading.Tasks;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.UI;
using Rendania.View.Cameras;
using Pathfinding;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    [RequireComponent(typeof(CollectorView), typeof(BuildingStorage))]
    public class Collector : ProductionBuilding
    {
        /// <summary>
        /// Filled in the editor by EnsureComponent in EditorSetUp; every storage call in this class
        /// goes through it.
        /// </summary>
        [SerializeField] private BuildingStorage productionStorage = null;

        public CollectorState state;
        public CollectorModel model;
        public CollectorView view;


        public override BuildingState BuildingState => state;
        public override BuildingView BuildingView => view;
        public override BuildingModel BuildingModel => model;
        public override string Profession => model.profession.Name;
        public override int[] Workers => state.workers;
        public override WorkplaceModel[] Workplaces => model.workplaces;
        protected override ProductionBuildingView ProductionView => view;
        public override BuildingStorage ProductionStorage => productionStorage;
        public override ProductionBuildingState ProductionBuildingState => state;
        public override UpgradableBuildingState UpgradableState => state;
        public override UpgradableBuildingModel UpgradableModel => model;


        public void SetUp(CollectorModel model, CollectorState state)
        {
            this.model = model;
            this.state = state;

            // Gives the storage the collection held in the state together with the model's
            // maxStorage, so the storage must be set up before any Store or Register call reaches
            // it.
            ProductionStorage.SetUp(this, state.productionStorage, model.maxStorage);
        }

        public void Restore(CollectorModel model, CollectorState state)
        {
            SetUp(model, state);
            RestoreBuilding();
        }

        protected override void Register()
        {
            GameMB.BuildingsService.Register(this);
            RegisterStorage();
            UpdateWorkersIndicator();
        }

        protected override void UpdateWorkersIndicator()
        {
            // The indicator shows only for a finished, awake building with no workers at all; a
            // building still under construction or sleeping never shows it, even when it is empty.
            view.ShowWorkers(state.finished && !state.isSleeping && CountWorkers() == 0);
        }


        public bool CanStartProduction()
        {
            return AnyRecipeActive();
        }

        /// <summary>
        /// False for an empty recipe list as well as for one where every recipe is switched off.
        /// </summary>
        private bool AnyRecipeActive()
        {
            return state.recipes.Any(r => r.active);
        }


        public CollectorRecipeModel GetRecipe(CollectorProductionState production)
        {
            return MB.Settings.GetCollectorRecipe(production.recipe);
        }

        public float GetProductionTime(CollectorProductionState production)
        {
            // The recipe's base productionTime is handed to the effects service together with this
            // building and the recipe, which returns the adjusted time.
            return GameMB.EffectsService.GetBuildingProductionTime(this, GetRecipe(production), GetRecipe(production).productionTime);
        }


        /// <summary>
        /// The assertions run only when DebugModes.Assertions is on; otherwise a slot that already
        /// holds a production is simply overwritten.
        /// </summary>
        public CollectorProductionState CreatePotentialProduction(Villager villager)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(CanStartProduction());
                Assert.IsNull(state.production[GetIndexOf(villager)], $"[{villager}] is trying to create new production but his slot already has some production");
            }

            var production = CreateProduction(villager);
            state.production[GetIndexOf(villager)] = production;
            return production;
        }

        public CollectorProductionState CreateProduction(Villager villager)
        {
            return CreateProduction(GetRandomRecipe(), villager);
        }

        /// <summary>
        /// Scans the recipe list cyclically from a random start, so each active recipe can be
        /// chosen; with 4 recipes, a start of 2 and only recipe 0 active, it checks 2, 3, then 0
        /// and returns recipe 0. An empty list or no active recipe reaches the throw.
        /// </summary>
        private CollectorRecipeModel GetRandomRecipe()
        {
            var randomness = UnityEngine.Random.Range(0, state.recipes.Count);
            for (int i = 0; i < state.recipes.Count; i++)
            {
                var index = (randomness + i) % state.recipes.Count;
                if (state.recipes[index].active)
                    return MB.Settings.GetCollectorRecipe(state.recipes[index].model);
            }
            throw new Exception($"Trying to create production in {this} but there is not enough goods for anything!");
        }

        /// <summary>
        /// The product comes from the recipe, while the multiplier comes from the villager doing
        /// the work.
        /// </summary>
        private CollectorProductionState CreateProduction(CollectorRecipeModel recipe, Villager villager)
        {
            return new CollectorProductionState
            {
                worker = villager.Id,
                recipe = recipe.Name,
                product = GetProductionFor(recipe),
                multiplier = GetProductionMultiplier(villager),
            };
        }

        /// <summary>
        /// Returns null when that worker's slot holds no production.
        /// </summary>
        public CollectorProductionState GetProductionFor(int villagerId)
        {
            return state.production[GetIndexOf(villagerId)];
        }

        public void StartProduction(CollectorProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(production);
                Assert.IsTrue(state.production.Contains(production));
            }

            // Start time is the current game time; the base productionTime of the recipe is passed
            // along with it.
            production.SetAsStarted(GameMB.GameTime, GetRecipe(production).productionTime);
            // Writes the production back into its worker's slot; the assertion above expects it to
            // be there already.
            state.production[GetIndexOf(production.worker)] = production;
            
            view.ShowProduction();
        }

        public void FinishProduction(CollectorProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(production);
                Assert.IsTrue(state.production.Contains(production));
            }

            // The stored good is the recipe's product scaled by the worker's multiplier.
            Store(production.product * production.multiplier);
            DispatchProductionFinished(production);
            // The slot is cleared only after the good is stored and the finish is dispatched.
            ProductionStopped(production);
        }

        /// <summary>
        /// Besides the storage, every produced good is also reported to the stats and production
        /// services.
        /// </summary>
        private void Store(Good good)
        {
            ProductionStorage.Store(good);
            GameMB.StatsService.GoodProduced(good);
            GameMB.ProductionService.GoodProduced(good, model);
        }

        public Good GetProductionFor(CollectorRecipeModel recipe)
        {
            return GetProduction(recipe.producedGood.ToGood(), recipe);
        }

        public void ProductionBreaked(CollectorProductionState production)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(state.production.Contains(production));

            ProductionStopped(production);
        }

        private void ProductionStopped(CollectorProductionState production)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(state.production.Contains(production));

            state.production[GetIndexOf(production)] = null;
            // Productions created but not yet started do not count, so the view stops as soon as
            // the last started one ends.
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
            DisposeStorage();

            // The state is unregistered only once placed, the same condition under which it would
            // have been registered.
            if (state.placed)
                GameMB.StateService.Unregister(state);
        }

        private void DisposeStorage()
        {
            ProductionStorage.Dispose();
        }

        private void RegisterStorage()
        {
            ProductionStorage.Register();
        }

        private void ClearWorkers()
        {
            // A worker id of 0 or less marks an empty workplace; only occupied ones get their
            // collector worker told of the removal.
            foreach (var w in state.workers)
                if (w > 0)
                    GetVillagerRole<CollectorWorker>(w).ReactToRemovedCollector();
        }

        protected override void OnPicked()
        {
            UI.CollectorPanel.Instance.Show(this);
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

        private int GetIndexOf(CollectorProductionState productionState)
        {
            return Array.IndexOf(state.production, productionState);
        }

        private int CountOngoingProductions()
        {
            // A slot counts only when it holds a production that has been started.
            return state.production.Sum(p => p == null || !p.WasStarted ? 0 : 1);
        }


        public void SwitchProductionOf(RecipeState recipe)
        {
            // Switching off the last active recipe makes CanStartProduction false, and
            // GetRandomRecipe would then throw.
            recipe.active = !recipe.active;
        }

        public override void UpdateProduction()
        {
            // Slots that are empty, not started or already finished are skipped; the rest advance
            // by the rate for their recipe name.
            foreach (var production in state.production)
                if (production != null && production.WasStarted && !production.IsFinished)
                    production.Update(GameMB.GameTime, GetProductionRate(production.recipe));
        }


        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(productionStorage, out productionStorage);
            this.EnsureComponent(view, out view);
        }
    }
}
