/*
 * Runs a villager's farm job. Depending on the season, the villager plants fields (Bloom),
 * harvests them into the farm (Clearance) or plows them (Storm), and hauls goods from the farm's
 * production storage to the nearest storage. Each job is an async chain of steps. The chain writes
 * its current phase into a serializable FarmerState registered with StateService, and most steps
 * check that phase before acting, so Restore can re-enter a chain after loading and skip work
 * already done. Timed work advances by polling UpdateWork through WaitUntil, using rates taken
 * from the farm. On cancellation each step's catch block undoes anims, worker claims, locks or
 * carried goods, then rethrows. Season changes and wither requests reach StopFieldwork through
 * subscriptions created in both constructors and disposed in Dispose.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Services;
using UnityEngine;
using static Rendania.Services.Serviceable;

namespace Rendania.Characters.Villagers
{
    public class Farmer : Role
    {
        /// <summary>
        /// Declaration order matters: the code compares phases with &lt; and &gt;, so each later
        /// member counts as further along. Idle is an alias of None, value 0, and the other phase
        /// enums follow the same pattern.
        /// </summary>
        public enum PlantingPhase
        {
            None,
            Idle = None,
            GoingToField,
            Planting
        }

        public enum HarvestingPhase
        {
            None,
            Idle = None,
            GoingToField,
            Harvesting,
            GoingToFarm
        }

        public enum StoringPhase
        {
            None,
            Idle = None,
            GoingToFarm,
            ReturningToStorage
        }

        public enum PlowingPhase
        {
            None,
            Idle = None,
            GoingToField,
            Plowing
        }

        public const string FieldsLock = "FarmsLock";

        /// <summary>
        /// Holds every piece of progress that must survive a save: ids, phases, recipe and work
        /// timing. The phase properties below read and write straight through it.
        /// </summary>
        private FarmerState state = null;

        /// <summary>
        /// Not serialized; it is resolved from state.currentFarm in JoinFarm or in Restore.
        /// </summary>
        private Farm farm = null;

        /// <summary>
        /// Both subscription handles are disposed in Dispose.
        /// </summary>
        private IDisposable seasonChangeHandle;

        private IDisposable witherRequestedHandle;


        protected override ActorRoleState State => state;

        public PlantingPhase Planting
        {
            get => state.plantingPhase;
            private set => state.plantingPhase = value;
        }

        public HarvestingPhase Harvesting
        {
            get => state.harvestingPhase;
            private set => state.harvestingPhase = value;
        }

        public StoringPhase Storing
        {
            get => state.storingPhase;
            private set => state.storingPhase = value;
        }

        public PlowingPhase Plowing
        {
            get => state.plowingPhase;
            private set => state.plowingPhase = value;
        }

        /// <summary>
        /// Stays within 0..1 because UpdateWork clamps it.
        /// </summary>
        public float WorkProgress => state.workProgress;


        /// <summary>
        /// Used for a new hire. The state must exist before JoinFarm runs, because JoinFarm writes
        /// currentFarm into it.
        /// </summary>
        public Farmer(
            Villager villager,
            int farmId,
            int workplaceIndex) : base(villager)
        {
            state = new FarmerState(villager.Id);
            StateService.Register(state);

            JoinFarm(
                BuildingsService.GetFarm(farmId),
                workplaceIndex);

            PrepareForEvents();
        }

        /// <summary>
        /// Used when loading. It reuses the deserialized state and neither registers it nor joins a
        /// farm; the farm field stays null until Restore resolves it.
        /// </summary>
        public Farmer(
            Villager villager,
            FarmerState state) : base(villager)
        {
            this.state = state;
            PrepareForEvents();
        }


        #region Utilities

        private void PrepareForEvents()
        {
            seasonChangeHandle = CalendarService.OnSeasonChanged.Subscribe(StopFieldwork);
            witherRequestedHandle = GameBlackboardService.OnCropsWitherRequested.Subscribe(StopFieldwork);
        }

        private void JoinFarm(
            Farm farm,
            int workplaceIndex)
        {
            this.farm = farm;
            state.currentFarm = farm.Id;
            farm.Join(workplaceIndex, villager);
        }

        #endregion


        #region Tasks

        /// <summary>
        /// Unloading the farm takes priority over field work. The season checks exclude each other
        /// because Season holds one value. Starting a field job sets its GoingToField phase before
        /// the first await, so the final check sees a busy farmer and only unloads when no field
        /// was found.
        /// </summary>
        public override void LookForNewTask()
        {
            if (ShouldUnloadFarm())
            {
                ExecuteStoringGoods().Forget();
                return;
            }

            if (CalendarService.Season == Season.Bloom && farm.AnyRecipeActive())
            {
                LookForPlantingWork();
            }

            if (CalendarService.Season == Season.Clearance)
            {
                LookForHarvestingWork();
            }

            if (CalendarService.Season == Season.Storm)
            {
                LookForPlowingWork();
            }

            if (farm.CanBeUnloaded() && IsIdle())
            {
                ExecuteStoringGoods().Forget();
                return;
            }
        }

        /// <summary>
        /// Resolves the farm from its saved id, then restarts each chain whose phase is past None.
        /// The steps inside each chain skip whatever they had already finished.
        /// </summary>
        public override void Restore()
        {
            base.Restore();
            farm = BuildingsService.GetFarm(state.currentFarm);

            if (Planting > PlantingPhase.None)
            {
                ExecutePlanting(GetField()).Forget();
            }

            if (Harvesting > HarvestingPhase.None)
            {
                ExecuteHarvestingAndStoring(GetField()).Forget();
            }

            if (Storing > StoringPhase.None)
            {
                ExecuteStoringGoods().Forget();
            }

            if (Plowing > PlowingPhase.None)
            {
                ExecutePlowing(GetField()).Forget();
            }
        }

        #region Planting

        /// <summary>
        /// Stores the field id before starting so that Restore can find the field through GetField.
        /// </summary>
        private void LookForPlantingWork()
        {
            Farmfield unseededField = BuildingsFinderService.FindUnseededFarmfield(villager, farm);
            if (unseededField == null)
            {
                return;
            }

            state.currentFarmfield = unseededField.state.id;
            ExecutePlanting(unseededField).Forget();
        }

        /// <summary>
        /// On cancellation it tells the field that planting broke off, frees the field and clears
        /// the state, then rethrows.
        /// </summary>
        private async UniTaskVoid ExecutePlanting(Farmfield farmfield)
        {
            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} will start to plant {farmfield}");
            }

            try
            {
                PrepareToPlant(farmfield);
                await GoToPlant(farmfield);
                await Plant(farmfield);
                CleanUpAfterPlanting(farmfield);

                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} finished planting at {farmfield}");
                }
            }
            catch (OperationCanceledException)
            {
                farmfield.PlantingBreaked();
                CleanUpAfterPlanting(farmfield);
                throw;
            }
        }

        /// <summary>
        /// Skipped when resuming, because the worker claim and the recipe are already in state.
        /// Otherwise it picks a random recipe from the farm, stamps it with the current game time,
        /// claims the field and saves the recipe id. It does not advance the phase; GoToPlant does
        /// that.
        /// </summary>
        private void PrepareToPlant(Farmfield farmfield)
        {
            if (Planting > PlantingPhase.None)
            {
                return;
            }

            RecipeState recipeState = farm.GetRandomRecipe();
            recipeState.lastPicked = GameTime;
            farmfield.SetWorker(villager.state.id);
            state.recipe = recipeState.model;
        }

        /// <summary>
        /// Skipped once planting itself has started.
        /// </summary>
        private async UniTask GoToPlant(Farmfield farmfield)
        {
            if (Planting > PlantingPhase.GoingToField)
            {
                return;
            }

            Planting = PlantingPhase.GoingToField;
            await GoTo(farmfield, AnimHookType.Planting, Token);
        }

        /// <summary>
        /// The recipe is looked up from the id saved in state, so this also works after a load.
        /// </summary>
        private async UniTask Plant(Farmfield farmfield)
        {
            FarmRecipeModel recipe = Settings.GetFarmRecipe(state.recipe);

            try
            {
                // Timing is reset only when entering this phase fresh. A resumed planting keeps
                // its saved progress.
                if (Planting < PlantingPhase.Planting)
                {
                    SetWorkingTime(recipe.plantingTime);
                }

                Planting = PlantingPhase.Planting;
                SwitchAnim(recipe.plantingAnimFlag, true);
                farmfield.ShowPlanting(recipe);
                // Polls UpdatePlanting until progress reaches 1.
                await WaitUntil(UpdatePlanting, Token);
                farmfield.Plant(farm, recipe, villager);
                SwitchAnim(recipe.plantingAnimFlag, false);
            }
            catch (OperationCanceledException)
            {
                SwitchAnim(recipe.plantingAnimFlag, false);
                throw;
            }
        }

        /// <summary>
        /// Returns the farmer to idle for planting and releases the field.
        /// </summary>
        private void CleanUpAfterPlanting(Farmfield farmfield)
        {
            Planting = PlantingPhase.None;
            farmfield.ClearWorker(villager.state.id);
            state.currentFarmfield = 0;
            state.recipe = null;
        }

        #endregion


        #region Harvesting

        /// <summary>
        /// Records the field id before starting, as planting does.
        /// </summary>
        private void LookForHarvestingWork()
        {
            Farmfield plantedField = BuildingsFinderService.FindPlantedFarmfield(villager, farm);
            if (plantedField == null)
            {
                return;
            }

            state.currentFarmfield = plantedField.state.id;
            ExecuteHarvestingAndStoring(plantedField).Forget();
        }

        /// <summary>
        /// The harvesting phase is cleared only after the goods reach the farm. A restore in
        /// GoingToFarm therefore re-enters here, and ExecuteHarvesting returns at once.
        /// </summary>
        private async UniTaskVoid ExecuteHarvestingAndStoring(Farmfield farmfield)
        {
            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} will start to harvest {farmfield}");
            }

            await ExecuteHarvesting(farmfield);
            await StoreInFarm();
            Harvesting = HarvestingPhase.None;
        }

        /// <summary>
        /// Returns early in GoingToFarm. At that point currentFarmfield was already cleared, so the
        /// field passed in by Restore may be null and is never touched.
        /// </summary>
        private async UniTask ExecuteHarvesting(Farmfield farmfield)
        {
            if (Harvesting > HarvestingPhase.Harvesting)
            {
                return;
            }

            try
            {
                PrepareToHarvest(farmfield);
                await GoToHarvest(farmfield);
                await Harvest(farmfield, farmfield.GetRecipe());
                // Unlike planting, this cleanup leaves the Harvesting phase alone; StoreInFarm
                // moves it on to GoingToFarm.
                CleanUpAfterHarvesting(farmfield);

                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} finished harvesting {farmfield}");
                }
            }
            catch (OperationCanceledException)
            {
                farmfield.HarvestingBreaked();
                CleanUpAfterHarvesting(farmfield);
                throw;
            }
        }

        /// <summary>
        /// The recipe comes from the field's own production, not from state.
        /// </summary>
        private async UniTask Harvest(Farmfield farmfield, FarmRecipeModel recipe)
        {
            try
            {
                // Timing is reset only when entering this phase fresh, so a resumed harvest keeps
                // its progress.
                if (Harvesting < HarvestingPhase.Harvesting)
                {
                    SetWorkingTime(recipe.harvestTime);
                }

                Harvesting = HarvestingPhase.Harvesting;
                farmfield.ShowHarvesting();
                SwitchAnim(recipe.harvestingAnimFlag, true);
                await WaitUntil(UpdateHarvesting, Token);
                // Takes the carried good before the anim stops, so a cancellation after this point
                // leaves goods in hand.
                CollectHarvestedGood(farmfield);
                SwitchAnim(recipe.harvestingAnimFlag, false);
            }
            catch (OperationCanceledException)
            {
                SwitchAnim(recipe.harvestingAnimFlag, false);
                throw;
            }
        }

        /// <summary>
        /// Walks only if the farmer has not yet reached the Harvesting phase.
        /// </summary>
        private async UniTask GoToHarvest(Farmfield farmfield)
        {
            if (Harvesting <= HarvestingPhase.GoingToField)
            {
                Harvesting = HarvestingPhase.GoingToField;
                await GoTo(farmfield, AnimHookType.Harvesting, Token);
            }
        }

        /// <summary>
        /// Skipped when resuming. Otherwise it claims the field and copies the recipe that was
        /// planted there.
        /// </summary>
        private void PrepareToHarvest(Farmfield farmfield)
        {
            if (Harvesting > HarvestingPhase.None)
            {
                return;
            }

            farmfield.SetWorker(villager.state.id);
            state.recipe = farmfield.state.production.recipe;
        }

        /// <summary>
        /// Reads the carried amount from the field's production state, the product scaled by its
        /// multiplier, before calling farmfield.Harvest.
        /// </summary>
        private void CollectHarvestedGood(Farmfield farmfield)
        {
            FarmfieldProductionState production = farmfield.state.production;
            SetCarriedGood(production.product * production.multiplier);
            farmfield.Harvest(Id, farm);
        }

        /// <summary>
        /// The phase is set before walking so that a restore resumes the trip to the farm.
        /// </summary>
        private async UniTask StoreInFarm()
        {
            Harvesting = HarvestingPhase.GoingToFarm;
            await GoToFarm();
            StoreGoodsInFarm();
        }

        private async UniTask GoToFarm()
        {
            try
            {
                await GoTo(farm, Token);
            }
            catch (OperationCanceledException)
            {
                // If the trip is cancelled, the goods in hand go into the farm's production
                // storage instead of being held.
                DisposeCarriedGoodTo(farm.ProductionStorage);
                throw;
            }
        }

        private void StoreGoodsInFarm()
        {
            StoreWithSound(CarriedGood, farm.ProductionStorage);
            DisposeCarriedGood();
        }

        /// <summary>
        /// Frees the field and clears the field and recipe ids, leaving the phase to the caller.
        /// </summary>
        private void CleanUpAfterHarvesting(Farmfield field)
        {
            field.ClearWorker(villager.state.id);
            state.currentFarmfield = 0;
            state.recipe = null;
        }

        #endregion


        #region Goods delivery form farm to storage

        /// <summary>
        /// Two legs: fetch from the farm, then deliver to the nearest storage. The phase is cleared
        /// only after delivery.
        /// </summary>
        private async UniTaskVoid ExecuteStoringGoods()
        {
            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} is going to deliver goods from {farm} to storage");
            }

            await GoToFarmForGoods();
            await StoreCollectedGood();
            Storing = StoringPhase.None;
        }

        /// <summary>
        /// Skipped once the farmer is heading back to storage. The good is locked only on a fresh
        /// start, when the phase is still None, so a resumed trip does not lock a second time.
        /// </summary>
        private async UniTask GoToFarmForGoods()
        {
            if (Storing > StoringPhase.GoingToFarm)
            {
                return;
            }

            try
            {
                if (Storing < StoringPhase.GoingToFarm)
                {
                    LockGood();
                }

                Storing = StoringPhase.GoingToFarm;
                await GoTo(farm, Token);
            }
            catch (OperationCanceledException)
            {
                // Drops the reservation held under this role's Id.
                farm.ProductionStorage.Release(Id);
                throw;
            }
        }

        /// <summary>
        /// Reserves the first stored good, up to the farmer's capacity, under this role's Id.
        /// Take(Id) in GoToStorage later collects exactly this reservation.
        /// </summary>
        private void LockGood()
        {
            farm.ProductionStorage.Lock(Id, farm.ProductionStorage.GetFirstStoredGood(GetMaxCapacity()));
        }

        private async UniTask StoreCollectedGood()
        {
            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} is going to storage with {CarriedGood}");
            }

            await GoToStorage();
            StoreCarriedGoodInStorage();
        }

        private async UniTask GoToStorage()
        {
            try
            {
                // The good is taken only on first entry. A restore in ReturningToStorage does not
                // take it again.
                if (Storing < StoringPhase.ReturningToStorage)
                {
                    SetCarriedGood(farm.ProductionStorage.Take(Id));
                }

                Storing = StoringPhase.ReturningToStorage;
                await GoToNearestStorage(Token);
            }
            catch (OperationCanceledException)
            {
                // If cancelled on the way, the carried good goes back into the farm's production
                // storage.
                DisposeCarriedGoodTo(farm.ProductionStorage);
                throw;
            }
        }

        /// <summary>
        /// Stores the good and then empties the farmer's hands.
        /// </summary>
        private void StoreCarriedGoodInStorage()
        {
            StoreWithSound(CarriedGood);
            DisposeCarriedGood();
        }

        #endregion


        #region Plowing

        /// <summary>
        /// Records the field id for Restore, as the other jobs do.
        /// </summary>
        private void LookForPlowingWork()
        {
            Farmfield plantedField = BuildingsFinderService.FindUnplowedFarmfield(villager, farm);
            if (plantedField == null)
            {
                return;
            }

            state.currentFarmfield = plantedField.state.id;
            ExecutePlowing(plantedField).Forget();
        }

        /// <summary>
        /// Unlike planting and harvesting, a cancellation here only cleans up; the field receives
        /// no separate notice.
        /// </summary>
        private async UniTaskVoid ExecutePlowing(Farmfield farmfield)
        {
            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} will start to plow {farmfield}");
            }

            try
            {
                PrepareToPlowing(farmfield);
                await GoToPlowing(farmfield);
                await Plow(farmfield);
                CleanUpAfterPlowing(farmfield);

                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} finished plowing at {farmfield}");
                }
            }
            catch (OperationCanceledException)
            {
                CleanUpAfterPlowing(farmfield);
                throw;
            }
        }

        /// <summary>
        /// Plowing needs no recipe, only the worker claim on the field.
        /// </summary>
        private void PrepareToPlowing(Farmfield farmfield)
        {
            if (Plowing > PlowingPhase.None)
            {
                return;
            }

            farmfield.SetWorker(villager.state.id);
        }

        private async UniTask GoToPlowing(Farmfield farmfield)
        {
            if (Plowing > PlowingPhase.GoingToField)
            {
                return;
            }

            Plowing = PlowingPhase.GoingToField;
            await GoTo(farmfield, AnimHookType.Planting, Token);
        }

        /// <summary>
        /// The duration comes from the farm model's plowingTime rather than from a recipe. As with
        /// the other jobs, timing is reset only on fresh entry.
        /// </summary>
        private async UniTask Plow(Farmfield farmfield)
        {
            try
            {
                if (Plowing < PlowingPhase.Plowing)
                {
                    SetWorkingTime(farm.model.plowingTime);
                }

                Plowing = PlowingPhase.Plowing;
                SwitchAnim("Using", true);
                await WaitUntil(UpdatePlowing, Token);
                farmfield.Plow();
                SwitchAnim("Using", false);
            }
            catch (OperationCanceledException)
            {
                SwitchAnim("Using", false);
                throw;
            }
        }

        private void CleanUpAfterPlowing(Farmfield farmfield)
        {
            Plowing = PlowingPhase.None;
            farmfield.ClearWorker(villager.state.id);
            state.currentFarmfield = 0;
        }

        #endregion


        /// <summary>
        /// The three Update methods read the farm's rate on every poll, so a rate change takes
        /// effect in the middle of the work.
        /// </summary>
        private bool UpdatePlanting()
        {
            return UpdateWork(farm.GetPlantingRate());
        }

        private bool UpdateHarvesting()
        {
            return UpdateWork(farm.GetHarvestingRate());
        }

        private bool UpdatePlowing()
        {
            return UpdateWork(farm.GetPlowingRate());
        }

        /// <summary>
        /// Sets both the start time and the last update to now, so the first delta UpdateWork
        /// measures starts from this call.
        /// </summary>
        private void SetWorkingTime(float duration)
        {
            state.workStartTime = GameTime;
            state.lastWorkUpdate = GameTime;
            state.workRawDuration = duration;
            state.workProgress = 0;
        }

        /// <summary>
        /// Progress grows by delta × (1/duration) × rate. For example, a duration of 10 with a rate
        /// of 1.5 over 2 seconds adds 2 × 0.1 × 1.5 = 0.3. The method returns true once progress
        /// reaches 1, and a rate of 0 stalls the work.
        /// </summary>
        private bool UpdateWork(float ratio)
        {
            float oneSecondRatio = 1 / state.workRawDuration;
            float deltaTime = GameTime - state.lastWorkUpdate;
            state.workProgress = Mathf.Clamp01(state.workProgress + deltaTime * oneSecondRatio * ratio);
            state.lastWorkUpdate = GameTime;
            return state.workProgress >= 1;
        }

        /// <summary>
        /// Reacts only while the farmer is walking to a field or working on one. Storing, and the
        /// harvest's trip to the farm, are left to finish.
        /// </summary>
        private void StopFieldwork()
        {
            if (Planting == PlantingPhase.Planting || Planting == PlantingPhase.GoingToField)
            {
                ReactToRemovedFarmfield();
            }

            if (Harvesting == HarvestingPhase.Harvesting || Harvesting == HarvestingPhase.GoingToField)
            {
                ReactToRemovedFarmfield();
            }

            if (Plowing == PlowingPhase.Plowing || Plowing == PlowingPhase.GoingToField)
            {
                ReactToRemovedFarmfield();
            }
        }

        /// <summary>
        /// A field id of 0 or less means no field is assigned.
        /// </summary>
        private Farmfield GetField()
        {
            if (state.currentFarmfield <= 0)
            {
                return null;
            }

            return BuildingsService.GetFarmfield(state.currentFarmfield);
        }

        /// <summary>
        /// The farmer counts as idle only when all four job phases are None.
        /// </summary>
        protected override bool IsIdle()
        {
            return Planting == PlantingPhase.None &&
                   Harvesting == HarvestingPhase.None &&
                   Storing == StoringPhase.None &&
                   Plowing == PlowingPhase.None;
        }

        /// <summary>
        /// An empty production storage never triggers unloading. Otherwise the farm's own rule, or
        /// the Storm season, forces it.
        /// </summary>
        private bool ShouldUnloadFarm()
        {
            if (farm.ProductionStorage.IsEmpty())
            {
                return false;
            }

            if (farm.ShouldBeUnloaded() || CalendarService.Season == Season.Storm)
            {
                return true;
            }

            return false;
        }

        #endregion


        #region Reaction

        /// <summary>
        /// Stops the action only when the farmer's hands are empty, so goods being carried can
        /// still be dropped off. It then clears the farm id and releases the role.
        /// </summary>
        public void ReactToRemovedFarm()
        {
            if (CarriedGood.amount <= 0)
            {
                StopCurrentAction();
            }

            state.currentFarm = 0;

            Release();
        }

        public void ReactToRemovedFarmfield()
        {
            if (CarriedGood.amount <= 0)
            {
                StopCurrentAction();
            }
        }

        #endregion


        #region Clean up

        /// <summary>
        /// Cancels running work before leaving the farm and dropping the subscriptions, then
        /// unregisters the state.
        /// </summary>
        public override void Dispose()
        {
            CancelCurrentAsyncAction();
            LeaveFarm();
            seasonChangeHandle.Dispose();
            witherRequestedHandle.Dispose();
            StateService.Unregister(state);
        }

        /// <summary>
        /// Resets every phase and the field id. The recipe and the farm id are kept.
        /// </summary>
        public override void OnActionCancelled()
        {
            Storing = StoringPhase.None;
            Planting = PlantingPhase.None;
            Harvesting = HarvestingPhase.None;
            Plowing = PlowingPhase.None;
            state.currentFarmfield = 0;
        }

        private void LeaveFarm()
        {
            // The null check covers a farm that was never resolved.
            farm?.Leave(villager);
            state.currentFarm = 0;
        }

        #endregion


        #region Getters/Setters

        /// <summary>
        /// Returns null when no planting or harvesting job holds a recipe.
        /// </summary>
        public FarmRecipeModel GetCurrentRecipe()
        {
            if (state.recipe is not null)
            {
                return Settings.GetFarmRecipe(state.recipe);
            }

            return null;
        }

        public Farmfield GetCurrentFarmfield()
        {
            if (state.currentFarmfield <= 0)
            {
                return null;
            }

            return BuildingsService.GetFarmfield(state.currentFarmfield);
        }

        public override string GetState()
        {
            return JSON.ToJson(state);
        }

        #endregion
    }


    /// <summary>
    /// Serialized with Newtonsoft.Json. An id of 0 means none, and the work* fields are game-time
    /// values written by SetWorkingTime and UpdateWork.
    /// </summary>
    [Serializable]
    public class FarmerState : ActorRoleState
    {
        public int currentFarm = 0;
        public int currentFarmfield = 0;
        public string recipe = null;
        public Farmer.PlantingPhase plantingPhase = Farmer.PlantingPhase.None;
        public Farmer.HarvestingPhase harvestingPhase = Farmer.HarvestingPhase.None;
        public Farmer.StoringPhase storingPhase = Farmer.StoringPhase.None;
        public Farmer.PlowingPhase plowingPhase = Farmer.PlowingPhase.None;
        public float workStartTime;
        public float workRawDuration;
        public float workProgress;
        public float lastWorkUpdate;

        [Newtonsoft.Json.JsonConstructor]
        FarmerState()
        {
        }

        public FarmerState(int villagerId) : base(villagerId)
        {
        }
    }
}
