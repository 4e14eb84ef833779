/*
 * Runs an institution that serves villager needs, some free and some paid for with a stored good.
 * RemapNeedsCache flattens recipe state into two caches: needsCache maps each consuming need to
 * its picked good and active flag, and freeNeedsCache lists active free needs. SetUp and every
 * recipe change rebuild them. Serve checks those caches, takes goods from storage with
 * chance-based skips and extra takes, then records the need and refreshes the view. The building
 * registers with the institutions service once construction finishes, and unregisters and notifies
 * its clerks on removal.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Characters.Villagers;
using Rendania.Services;
using UnityEngine;
using UnityEngine.Assertions;
using Rendania.Model;

namespace Rendania.Buildings
{
    [RequireComponent(typeof(InstitutionView), typeof(BuildingStorage))]
    public class Institution : ProductionBuilding, INeedProvider
    {
        public InstitutionState state;
        public InstitutionModel model;
        public InstitutionView view;
        public BuildingStorage storage;
        public BuildingBlight blight;

        /// <summary>
        /// Holds consuming needs even when their recipe is inactive, so HasRecipeFor stays true
        /// while a recipe is switched off.
        /// </summary>
        public readonly Dictionary<NeedModel, RecipeStatus> needsCache = new();
        /// <summary>
        /// Only active free needs; a switched-off free need appears in neither cache.
        /// </summary>
        public readonly List<NeedModel> freeNeedsCache = new();

        public Building Building => this;

        public override BuildingState BuildingState => state;

        public override BuildingView BuildingView => view;

        public override BuildingModel BuildingModel => model;

        public override UpgradableBuildingState UpgradableState => state;

        public override UpgradableBuildingModel UpgradableModel => model;

        public override string Profession => model.profession.Name;

        public override int[] Workers => state.workers;

        public override WorkplaceModel[] Workplaces => model.workplaces;

        public bool RequireEntrance => true;

        protected override ProductionBuildingView ProductionView => view;

        public override ProductionBuildingState ProductionBuildingState => state;

        #region Life

        public void SetUp(InstitutionModel model, InstitutionState state)
        {
            this.model = model;
            this.state = state;
            storage.SetUp(this, state.storage, int.MaxValue);
            blight.SetUp(this, state.blight);

            // Caches are built from the freshly bound state, so SetUp must come before any serving
            // query.
            RemapNeedsCache();
        }

        public void Restore(InstitutionModel model, InstitutionState state)
        {
            SetUp(model, state);
            RestoreBuilding();
        }

        protected override void Register()
        {
            GameMB.BuildingsService.Register(this);
            UpdateWorkersIndicator();
        }

        void RemapNeedsCache()
        {
            // Cleared first so entries from deactivated or changed recipes do not linger.
            needsCache.Clear();
            freeNeedsCache.Clear();

            // Relies on state.recipes matching model.recipes index for index, as InstitutionState
            // builds them in model order.
            for (int i = 0; i < model.recipes.Length; i++)
            {
                RemapNeed(state.recipes[i], model.recipes[i]);
            }
        }

        void RemapNeed(InstitutionRecipeState recipeState, InstitutionRecipeModel recipeModel)
        {
            if (!recipeModel.isGoodConsumed)
            {
                RemapFreeNeed(recipeState, recipeModel);
                return;
            }

            // pickedGood indexes the recipe's required goods; a later recipe for the same need
            // overwrites an earlier entry.
            needsCache[recipeModel.servedNeed] = new RecipeStatus(recipeModel.requiredGoods.goods[recipeState.pickedGood].ToGood(), recipeState.active);
        }

        void RemapFreeNeed(InstitutionRecipeState recipeState, InstitutionRecipeModel recipeModel)
        {
            if (!recipeState.active)
            {
                return;
            }

            freeNeedsCache.Add(recipeModel.servedNeed);
        }

        protected override void UpdateWorkersIndicator()
        {
            // The no-workers indicator shows only for a finished, awake building that has
            // workplaces and no one in them.
            view.ShowWorkers(state.finished && !state.isSleeping && Workplaces.Length > 0 && CountWorkers() == 0);
        }

        #endregion

        #region Public

        /// <summary>
        /// Free needs are always servable. A consuming need also needs an active recipe and its
        /// picked good in storage.
        /// </summary>
        public bool CanServe(NeedModel need)
        {
            if (IsFree(need))
            {
                return true;
            }

            // HasRecipeFor is checked first, since indexing needsCache with an unknown need would
            // throw.
            return HasRecipeFor(need) && needsCache[need].isActive && HasGoodsToStart(need);
        }

        public void Serve(Villager villager, NeedModel need)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(CanServe(need),
                    $"{villager} is trying to lock place in {this} for {need} but it can't serve it now!");
            }

            // Goods are taken before the need is recorded and the view refreshed, so the
            // stored-goods check in UpdateView sees the result.
            ConsumeGood(villager, need);
            OnNeedServed(need);
            UpdateView();
        }

        void ConsumeGood(Villager villager, NeedModel need)
        {
            if (IsFree(need))
            {
                return;
            }

            Consume(villager, need);
            ConsumeExtra(villager, need);
        }

        void ConsumeExtra(Villager villager, NeedModel need)
        {
            // Each extra take rechecks storage and goes through Consume, so the no-consumption
            // roll can skip it too.
            int extraConsumptionsCount = GetExtraConsumptionsCount(villager, need);
            for (int i = 0; i < extraConsumptionsCount; i++)
            {
                if (HasGoodsToStart(need))
                {
                    Consume(villager, need);
                }
            }
        }

        int GetExtraConsumptionsCount(Villager villager, NeedModel need)
        {
            float chance = GameMB.EffectsService.GetChanceForExtraConsumption(villager, need.category.Name);
            // The whole part is guaranteed and the fraction is rolled: a chance of 1.3 gives one
            // extra take plus a second one 30% of the time.
            return (int)chance + (RNG.Roll(chance % 1) ? 1 : 0);
        }

        void Consume(Villager villager, NeedModel need)
        {
            // A successful roll serves the need without taking anything.
            if (RNG.Roll(GameMB.EffectsService.GetChanceForNoConsumption(need.category.Name)))
            {
                return;
            }

            // Locks the picked good under the villager's id, then takes what that id locked.
            storage.Lock(villager.Id, needsCache[need].good);
            storage.Take(villager.Id);
        }

        void OnNeedServed(NeedModel need)
        {
            GameMB.StatsService.NeedSatisfied(need.Name);
            GameMB.ProductionService.NeedServed(need.Name);
        }

        public bool IsFree(NeedModel need)
        {
            return freeNeedsCache.Contains(need);
        }

        public bool HasRecipeFor(NeedModel need)
        {
            return needsCache.ContainsKey(need);
        }

        bool HasGoodsToStart(NeedModel need)
        {
            return storage.IsAvailable(needsCache[need].good);
        }

        #endregion

        #region Store

        public void Store(Good good)
        {
            storage.Store(good);
            UpdateView();
        }

        public bool CanStoreIngredient(string goodName)
        {
            return GetMaxAmountToStore(goodName) > 0;
        }

        public int GetMaxAmountToStore(string goodName)
        {
            // Negative when storage already holds more than the per-ingredient limit, which
            // CanStoreIngredient treats as full.
            return model.maxSpacePerIngredient - storage.GetAmount(goodName);
        }

        #endregion

        #region Visuals

        void UpdateView()
        {
            // Production is shown as running while any good is stored.
            view.UpdateProduction(storage.Goods.Sum() > 0);
        }

        #endregion

        #region Work

        protected override void Unregister()
        {
            GameMB.BuildingsService.Unregister(this);
        }

        protected override void OnConstructionFinished()
        {
            // Registration with the institutions service waits for construction; OnRemoved
            // unregisters only finished institutions to match.
            GameMB.InstitutionsService.Register(this);
        }

        protected override void OnRemoved()
        {
            base.OnRemoved();
            if (state.finished)
            {
                GameMB.InstitutionsService.Unregister(this);
            }

            ClearWorkers();
            ClearCarts();

            if (state.placed)
            {
                GameMB.StateService.Unregister(state);
            }
        }

        void ClearWorkers()
        {
            foreach (int worker in state.workers)
            {
                // Non-positive ids mark empty workplace slots.
                if (worker <= 0)
                {
                    continue;
                }

                this.GetVillagerRole<Clerk>(worker).ReactToRemovedInstitution();
            }
        }

        protected override void OnPicked()
        {
            base.OnPicked();
            UI.InstitutionPanel.Instance.Show(this);
        }

        protected override void OnPlacingStarted()
        {
            view.ShowPlacingStarted(this);
        }

        protected override void OnPlacingCanceled()
        {
            view.ShowPlacingCanceled();
        }

        protected override void OnPlaced()
        {
            view.ShowPlaced();
        }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }

        protected override void OnWorkerJoined()
        {
            GameMB.InstitutionsService.WorkerJoined(this);
        }

        protected override void OnWorkerLeft()
        {
            GameMB.InstitutionsService.WorkerLeft(this);
        }

        public void ChangeIngredientFor(InstitutionRecipeState recipState, int pickedGood)
        {
            recipState.pickedGood = pickedGood;
            // The cache holds the good chosen at remap time, so it must be rebuilt after the pick
            // changes.
            RemapNeedsCache();
        }

        public void SwitchProductionOf(RecipeState recipe)
        {
            recipe.active = !recipe.active;
            // Toggling changes which needs are active or free, so the caches are rebuilt.
            RemapNeedsCache();
        }

        protected override bool IsBuildingIdle()
        {
            // Never reported as idle.
            return false;
        }

        public override void UpdateProduction()
        {
        }

        #endregion

        #region Corruption

        public override bool HasBlight()
        {
            // Blight applies only when the model defines cysts and the blight condition is active.
            return model.cystsAmount > 0 && GameMB.ConditionsService.IsBlightActive();
        }

        public override BuildingBlight GetBuildingBlight()
        {
            return blight;
        }

        #endregion

        #region Editor

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(storage, out storage);
            this.EnsureComponent(view, out view);
            this.EnsureComponent(blight, out blight);
        }

        #endregion
    }
}
