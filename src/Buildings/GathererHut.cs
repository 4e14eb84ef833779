/*
 * Runs a gatherer hut. Each worker slot holds at most one production, which is created from the
 * best available recipe, started against a chosen resource deposit and advanced on each update.
 * When it finishes, it becomes goods stored in the hut's BuildingStorage.
 * GathererHutResourceFinder decides whether any active recipe has a gatherable deposit in range
 * and which recipe to pick next, while the state arrays tie workers and productions to slots.
 * SetUp must run first because it binds storage to state and creates the finder. Removal releases
 * carts, workers, storage and state. Replacement moves the same state to a new prefab and
 * reassigns the workers some frames later.
 */
using Cysharp.Threading.Tasks;
using Rendania.Characters.Villagers;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Services;
using Rendania.Buildings.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    [RequireComponent(typeof(GathererHutView))]
    [RequireComponent(typeof(BuildingStorage))]
    public class GathererHut : ProductionBuilding
    {
        public GathererHutState state;
        public GathererHutModel model;
        public GathererHutView view;

        private GathererHutResourceFinder resourceFinder;

        [SerializeField]
        private BuildingStorage productionStorage;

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

        /// <summary>
        /// ProductionStorage is set up over state.storage with model.maxStorage. The finder reads
        /// this hut's recipe states live, so it is created only after state is assigned.
        /// </summary>
        public void SetUp(GathererHutModel model, GathererHutState state)
        {
            this.model = model;
            this.state = state;

            ProductionStorage.SetUp(this, state.storage, model.maxStorage);

            resourceFinder = new GathererHutResourceFinder(this);
        }

        public void Restore(GathererHutModel model, GathererHutState state)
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

        /// <summary>
        /// The missing-workers indicator shows only on a finished, awake hut with no workers.
        /// </summary>
        protected override void UpdateWorkersIndicator()
        {
            view.ShowWorkers(state.finished && !state.isSleeping && CountWorkers() == 0);
        }

        public bool CanStartProduction()
        {
            return resourceFinder.AnyResourceAvailable();
        }

        public GathererHutRecipeModel GetRecipeModel(GathererHutProductionState production)
            => Settings.GetGathererHutRecipe(production.recipe);


        /// <summary>
        /// Effect-adjusted duration, unlike the raw recipe time that StartProduction passes to the
        /// production.
        /// </summary>
        public float GetProductionTime(GathererHutProductionState production)
        {
            return GameMB.EffectsService.GetBuildingProductionTime(this, GetRecipeModel(production), GetRecipeModel(production).productionTime);
        }


        /// <summary>
        /// Expects the villager's slot to be empty and some recipe to be gatherable. The new
        /// production is written into that slot before it is returned.
        /// </summary>
        public GathererHutProductionState CreateNewProduction(int villager)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(CanStartProduction());
                Assert.IsNull(state.production[GetIndexOf(villager)], $"[{villager}] is trying to create new production but his slot already has some production");
            }

            var newProduction = CreateProduction(villager);
            state.production[GetIndexOf(villager)] = newProduction;
            return newProduction;
        }

        /// <summary>
        /// Stamps the chosen recipe with the current game time. Among equal-priority recipes the
        /// finder then prefers the one picked longest ago, so they rotate.
        /// </summary>
        private GathererHutProductionState CreateProduction(int villager)
        {
            var recipeState = state.recipes[resourceFinder.GetNextRecipeIndex()];
            recipeState.lastPicked = GameMB.GameTime;
            return CreateProduction(GetRecipeModel(recipeState), villager);
        }

        private GathererHutProductionState CreateProduction(GathererHutRecipeModel recipe, int villager)
        {
            return new GathererHutProductionState
                   {
                       worker = villager,
                       recipe = recipe.Name,
                       refGood = recipe.refGood.ToGood(),
                       multiplier = GetProductionMultiplier(GameMB.VillagersService.GetVillager(villager)),
                   };
        }


        /// <summary>
        /// The main product is computed now from the deposit and the recipe. The deposit name is
        /// kept so FinishProduction can look up the deposit's extra outputs later.
        /// </summary>
        public void StartProduction(GathererHutProductionState production, ResourceDepositModel deposit)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(state.production.Contains(production));
                Assert.IsTrue(production.startTime == 0);
            }

            production.SetAsStarted(GameMB.GameTime, GetRecipeModel(production).productionTime, deposit.Name, GetMainProduct(production, deposit));
            view.ShowProduction();
        }


        public void GatheringCompleted(GathererHutProductionState production)
        {
            DispatchProductionFinished(production);
        }


        public void FinishProduction(GathererHutProductionState production)
        {
            if (DebugModes.Assertions) Assert.IsTrue(state.production.Contains(production));
            StoreProducedGoods(production, GetRecipeModel(production), GetDepositModel(production));
            ProductionStopped(production);
        }


        /// <summary>
        /// The main product is stored scaled by the multiplier. Each entry in the deposit's
        /// extraProduction rolls its own chance and, on success, also stores its good scaled by the
        /// same multiplier.
        /// </summary>
        private void StoreProducedGoods(GathererHutProductionState production, GathererHutRecipeModel recipe, ResourceDepositModel deposit)
        {
            Store(production.mainProduct * production.multiplier);
            foreach (var refChance in deposit.extraProduction)
                if (refChance.Random())
                    Store(GetProduction(refChance.ToGood(), recipe, true) * production.multiplier);
        }

        private Good GetMainProduct(GathererHutProductionState production, ResourceDepositModel deposit)
            => GetProduction(deposit.production.ToGood(), GetRecipeModel(production), false);

        /// <summary>
        /// Every stored good is also reported to stats and production tracking, so storing without
        /// this helper would skip those counts.
        /// </summary>
        private void Store(Good good)
        {
            ProductionStorage.Store(good);
            GameMB.StatsService.GoodProduced(good);
            GameMB.ProductionService.GoodProduced(good, model);
        }


        /// <summary>
        /// Counts slots with a started production. Slots reserved by CreateNewProduction but not
        /// yet started are not counted.
        /// </summary>
        private int CountOngoingProductions() => state.production.Sum(p => p != null && p.WasStarted ? 1 : 0);

        public GathererHutProductionState GetProductionFor(int villagerId) => state.production[GetIndexOf(villagerId)];

        public void ProductionBreaked(GathererHutProductionState production)
        {
            if (DebugModes.Assertions) Assert.IsTrue(state.production.Contains(production));

            ProductionStopped(production);
        }


        /// <summary>
        /// Frees the slot. The production animation stops only when no other slot still has a
        /// started production.
        /// </summary>
        private void ProductionStopped(GathererHutProductionState production)
        {
            if (DebugModes.Assertions) Assert.IsTrue(state.production.Contains(production));

            state.production[GetIndexOf(production)] = null;

            if (CountOngoingProductions() == 0)
                view.StopProduction();
        }

        protected override void Unregister()
        {
            GameMB.BuildingsService.Unregister(this);
        }

        /// <summary>
        /// Base removal runs first, then carts, workers and storage are released. State is
        /// unregistered only if the hut had been placed.
        /// </summary>
        protected override void OnRemoved()
        {
            base.OnRemoved();
            ClearCarts();
            ClearWorkers();
            DisposeStorage();
            if (state.placed) GameMB.StateService.Unregister(state);
        }

        private void DisposeStorage() => ProductionStorage.Dispose();

        private void RegisterStorage() => ProductionStorage.Register();

        /// <summary>
        /// A slot with id 0 is empty; each assigned gatherer is told its hut is gone.
        /// </summary>
        private void ClearWorkers()
        {
            foreach (var id in state.workers)
                if (id > 0)
                    GetVillagerRole<Gatherer>(id).ReactToRemovedGathererHut();
        }

        protected override void OnPicked()
        {
            GathererHutPanel.Instance.Show(this);
            view.ShowArea(this);
        }

        protected override void OnUnpick()
        {
            view.HideArea(this);
        }

        protected override void OnPlacingStarted()
        {
            view.ShowPlacingStarted(this);
        }

        protected override void OnPlaced()
        {
            view.ShowPlaced(this);
        }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }


        public bool HasFullDepositWithNearby(GathererHutRecipeModel recipe)
        {
            return HasFullDepositNearby(recipe);
        }

        /// <summary>
        /// Deposits are grouped by produced good name. A missing group means no deposit; otherwise
        /// any gatherable deposit within range is enough.
        /// </summary>
        private bool HasFullDepositNearby(GathererHutRecipeModel recipe)
        {
            if (!GameMB.DepositsService.AvailableDeposits.ContainsKey(recipe.GetProducedGood())) return false;
            foreach (var deposit in GameMB.DepositsService.AvailableDeposits[recipe.GetProducedGood()])
                if (deposit.CanBeGathered(recipe) && GameMB.DepositsService.InDistance(this, deposit))
                    return true;

            return false;
        }

        private int GetIndexOf(GathererHutProductionState production) => Array.IndexOf(state.production, production);

        public GathererHutRecipeModel GetRecipeModel(RecipeState state) => Settings.GetGathererHutRecipe(state.model);

        private ResourceDepositModel GetDepositModel(GathererHutProductionState production) => Settings.GetResourceDeposit(production.depositModel);

        /// <summary>
        /// The finder skips inactive recipes, so toggling changes what workers gather next without
        /// touching running productions.
        /// </summary>
        public void SwitchProductionOf(RecipeState recipe)
        {
            recipe.active = !recipe.active;
        }

        /// <summary>
        /// Only started, unfinished productions advance, each at the rate of its own recipe.
        /// </summary>
        public override void UpdateProduction()
        {
            foreach (var production in state.production)
            {
                if (production != null && production.WasStarted && !production.IsFinished)
                    production.Update(GameMB.GameTime, GetProductionRate(production.recipe));
            }
        }

        /// <summary>
        /// Worker ids are copied before Remove runs. The new prefab then restores from this same
        /// state object after its recipes are reset for the replacement model, builders are zeroed,
        /// delivery reservations are released and the model name is switched.
        /// </summary>
        protected override void OnReplaced(BuildingModel replacement)
        {
            var workers = Workers.ToList();
            var replacementModel = replacement as GathererHutModel;
            var newBuilding = Instantiate(replacementModel.prefab);
            Remove(false);
            state.recipes = GameMB.RecipesService.CreateInitialRecipes(replacement.Name);
            state.builders = 0;
            state.deliveredGoods.UnreserveAllSpace();
            state.model = replacement.Name;
            RegisterState();
            newBuilding.Restore(replacementModel, state);
            RestoreWorkers(newBuilding, workers).Forget();
        }

        /// <summary>
        /// Waits 30 frames, then puts each old worker into the same workplace index on the new
        /// building, if that villager can still take a profession and the index exists. Example:
        /// three workers moving into a model with two workplaces leave the third unassigned. After
        /// 5 more frames the workers indicator is refreshed. Both waits use the game controller's
        /// token.
        /// </summary>
        private async UniTaskVoid RestoreWorkers(Building newBuilding, List<int> workers)
        {
            await Tasks.DelayFrame(30, GameMB.GameController.GetToken());
            var productionBuilding = newBuilding as ProductionBuilding;
            for (var i = 0; i < workers.Count; i++)
            {
                if (GameMB.VillagersService.CanBeAssignedProfession(workers[i]) && productionBuilding.Workplaces.HasIndex(i))
                    GameMB.VillagersService.SetProfession(GameMB.VillagersService.GetVillager(workers[i]), productionBuilding.Profession, productionBuilding, i, false);
            }

            await Tasks.DelayFrame(5, GameMB.GameController.GetToken());
            UpdateWorkersIndicator();
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            EnsureComponent(productionStorage, out productionStorage);
            EnsureComponent(view, out view);
        }
    }
}
