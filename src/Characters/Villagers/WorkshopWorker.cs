/*
 * Drives a villager who works in a workshop through three jobs: fetching ingredients from a
 * storage, producing inside the workshop, and carrying finished goods to the nearest storage.
 * LookForNewTask starts one job when the worker is idle. Each job is an async sequence whose
 * progress is saved as a phase in WorkshopWorkerState, so Restore can resume a job after loading.
 * Every step checks that phase to skip work already done. When an OperationCanceledException
 * interrupts a step, the step releases its locks or carried goods and rethrows.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Services;
using Rendania.Services.Save;
using UniRx;
using UnityEngine.Assertions;


namespace Rendania.Characters.Villagers
{
    public class WorkshopWorker : Role
    {
        /// <summary>
        /// Exposes this role's saved state to the base Role.
        /// </summary>
        protected override ActorRoleState State => state;

        public DeliveryPhase Delivery { get => state.deliveryPhase; set => state.deliveryPhase = value; }
        public ProducingPhase Producing { get => state.producingPhase; set => state.producingPhase = value; }
        public StoringPhase Storing { get => state.storingPhase; set => state.storingPhase = value; }

        private WorkshopWorkerState state;
        private Workshop workshop;

        private IDisposable storageRemovedEvent;


        /// <summary>
        /// None and Idling share the value 0, and the later phases are declared in job order. A
        /// comparison such as Delivery &gt; GoingToStorage therefore means the worker is already
        /// past the fetching step.
        /// </summary>
        public enum DeliveryPhase { None, Idling = None, GoingToStorage, GoingToWorkshop }
        public enum ProducingPhase { None, Idling = None, GoingToWorkshop, Producing }
        public enum StoringPhase { None, Idling = None, GoingToWorkshop, ReturningToStorage }


        /// <summary>
        /// Used for a new worker. It creates fresh state, joins the workshop at the given workplace
        /// and registers the state with StateService, which Dispose later unregisters.
        /// </summary>
        public WorkshopWorker(Villager villager, string profession, int workshopId, int workplaceIndex) : base(villager)
        {
            state = new WorkshopWorkerState(villager.Id, profession);
            JoinWorkshop(BuildingsService.GetWorkshop(workshopId), workplaceIndex);
            StateService.Register(state);
        }


        /// <summary>
        /// Used when loading. The workshop field stays null until Restore looks it up from
        /// state.workshop.
        /// </summary>
        public WorkshopWorker(Villager villager, WorkshopWorkerState state) : base(villager)
        {
            this.state = state;
        }


        private void JoinWorkshop(Workshop workshop, int workplaceIndex)
        {
            this.workshop = workshop;
            state.workshop = workshop.Id;
            workshop.Join(workplaceIndex, villager);
        }


        public override void LookForNewTask()
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(IsIdle());
                Assert.IsTrue(CarriedGood.IsNone());
            }

            // Unloading takes precedence when the workshop demands it. Otherwise the order is:
            // fetch a needed good, then produce, then optionally unload. If none applies, the
            // worker stays idle.
            if (workshop.ShouldBeUnloaded())
            {
                ExecuteStoringGoods().Forget();
                return;
            }

            var goodRequest = GetBestGoodToObtain();
            if (!goodRequest.IsNone())
            {
                ExecuteDelivery(goodRequest).Forget();
            }
            else if (workshop.CanStartProduction())
            {
                ExecuteProducingGoods(workshop.CreatePotentialProduction(villager)).Forget();
            }
            else if (workshop.CanBeUnloaded())
            {
                ExecuteStoringGoods().Forget();
            }
        }


        public override void Restore()
        {
            base.Restore();
            workshop = BuildingsService.GetWorkshop(state.workshop);

            if (DebugModes.Assertions)
            {
                // Past these phases the worker must hold a good, so restoring with empty hands
                // would break the later steps.
                Assert.IsFalse(Delivery == DeliveryPhase.GoingToWorkshop && CarriedGood.IsNone());
                Assert.IsFalse(Storing == StoringPhase.ReturningToStorage && CarriedGood.IsNone());
            }

            // Each job whose phase is not None is restarted. The job methods then read the saved
            // phase and continue from where they stopped.
            if (Delivery > DeliveryPhase.None)
            {
                ExecuteDelivery(RestoreDeliveryGood()).Forget();
            }

            if (Producing > ProducingPhase.None)
            {
                ExecuteProducingGoods(workshop.GetProductionFor(Id)).Forget();
            }

            if (Storing > StoringPhase.None)
            {
                ExecuteStoringGoods().Forget();
            }
        }


        private GoodRequest RestoreDeliveryGood()
        {
            // Once the worker is past GoingToStorage the good is already in hand, so the request
            // is rebuilt from CarriedGood. Before that point the good is still locked in the
            // storage under this worker's Id and is read back with PeekLockedGood.
            if (Delivery > DeliveryPhase.GoingToStorage)
            {
                return new GoodRequest(CarriedGood.name, CarriedGood.amount, state.targetStorage, workshop.Id);
            }
            else
            {
                return new GoodRequest(GetTargetStorage().Goods.PeekLockedGood(Id), state.targetStorage, workshop.Id);
            }
        }


        private async UniTaskVoid ExecuteDelivery(GoodRequest goodRequest)
        {
            if (goodRequest.IsNone()) return;

            // Saved so that restore and the release helpers can find the source storage again.
            state.targetStorage = goodRequest.fromId;

            try
            {
                // The removal watch covers both the fetch and the walk back. The finally block
                // disposes it on completion and on cancellation alike.
                WatchForBuildingRemoval(GetTargetStorageOwner());
                await CollectRequiredGoods(goodRequest.good);
                await DeliverToWorkshop(goodRequest.good);
            }
            finally
            {
                StopWatchingForBuildingRemoval();
            }
        }


        private async UniTask CollectRequiredGoods(Good good)
        {
            // A worker already carrying the good skips straight to the workshop.
            if (Delivery > DeliveryPhase.GoingToStorage) return;

            if (DebugModes.DeepLogs) this.Log($"{this} is going to storage for {good} to produce in {workshop}");

            try
            {
                // The lock is taken only on a fresh start, because a restored GoingToStorage phase
                // still holds its lock from before the save.
                if (Delivery == DeliveryPhase.None)
                {
                    GetTargetStorage().Lock(Id, good);
                }

                Delivery = DeliveryPhase.GoingToStorage;
                await GoTo(GetTargetStorageOwner(), Token);

                if (DebugModes.DeepLogs) this.Log($"{this} obtained {good} for  {workshop}");
            }
            catch (OperationCanceledException)
            {
                if (DebugModes.DeepLogs) this.Log($"{this} breaked going to storage for {good} to produce in {workshop}");
                // Drops this worker's lock. The helper falls back to the main storage if the
                // target storage no longer exists.
                GetStorageToReleaseGoods().SafeRelease(Id);
                throw;
            }
        }


        private async UniTask DeliverToWorkshop(Good good)
        {
            if (DebugModes.DeepLogs) this.Log($"{this} is going to {workshop} with {good}");

            try
            {
                // A restored GoingToWorkshop phase already carries the good, so it is not taken
                // twice.
                if (Delivery < DeliveryPhase.GoingToWorkshop)
                {
                    SetCarriedGood(GetTargetStorage().Take(Id));
                }

                Delivery = DeliveryPhase.GoingToWorkshop;
                await GoTo(workshop, Token);

                // The ingredient is added before the carried good is cleared and the phase resets
                // to None.
                workshop.state.ingredientsStorage.Add(good);
                DisposeCarriedGood();
                Delivery = DeliveryPhase.None;
            }
            catch (OperationCanceledException)
            {
                if (DebugModes.DeepLogs) this.Log($"{this} breaked while going to {workshop} with {good}");

                // On cancellation the carried good goes back to the source storage, or to the main
                // storage if the source is gone, and then the hands are emptied.
                GetStorageToReleaseGoods().Store(good);
                DisposeCarriedGood();
                throw;
            }
        }


        /// <summary>
        /// The worker's maximum carrying capacity limits how much a single request may fetch.
        /// </summary>
        private GoodRequest GetBestGoodToObtain() => workshop.GetBestGoodToObtain(GetMaxCapacity());


        private Building GetTargetStorageOwner() => BuildingsService.GetBuilding(state.targetStorage);
        private IStorage GetTargetStorage() => StorageService.GetStorage(state.targetStorage);
        private IStorage GetStorageToReleaseGoods() => StorageService.GetStorage(state.targetStorage) ?? StorageService.Main;


        private void WatchForBuildingRemoval(Building building)
        {
            // Only a true IsRemoved value cancels the action. AddTo also ties the subscription to
            // the villager's lifetime.
            storageRemovedEvent = building.IsRemoved.Where(v => v).Subscribe(StopCurrentAction).AddTo(villager);
        }


        private void StopWatchingForBuildingRemoval()
        {
            storageRemovedEvent?.Dispose();
            storageRemovedEvent = null;
        }


        private async UniTaskVoid ExecuteProducingGoods(WorkshopProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(production, $"{this} has invalid production state");
            }
            
            if (DebugModes.DeepLogs) this.Log($"{this} is going to {workshop} in order to produce {production}");

            try
            {
                await GoToWorkshop(production);
                await Produce(production);
            }
            catch (OperationCanceledException)
            {
                // The workshop is told the production broke, whether cancellation hit during the
                // walk or during production.
                workshop.ProductionBreaked(production);
                throw;
            }
        }


        private async UniTask GoToWorkshop(WorkshopProductionState production)
        {
            // A worker restored while already producing skips the walk.
            if (Producing > ProducingPhase.GoingToWorkshop) return;

            try
            {
                if (Producing == ProducingPhase.None)
                {
                    if (DebugModes.Assertions)
                    {
                        Assert.IsTrue(workshop.CanStartProduction(), "Can't start any production!");
                    }

                    // Ingredients are consumed when the walk starts, not on arrival. A restored
                    // GoingToWorkshop phase does not remove them again.
                    workshop.state.ingredientsStorage.Remove(production.ingredients);
                }

                Producing = ProducingPhase.GoingToWorkshop;
                await GoTo(workshop, Token);
            }
            catch (OperationCanceledException)
            {
                if (DebugModes.DeepLogs) this.Log($"{this} breaked going to the {workshop}");
                throw;
            }
        }



        private async UniTask Produce(WorkshopProductionState production)
        {
            if (DebugModes.DeepLogs) this.Log($"{this} starting to produce in {workshop}");

            try
            {
                PrepareForProduce(production);

                if (DebugModes.DeepLogs) this.Log($"{this} will produce for {workshop.GetProductionTime(production)} sec");

                // The worker goes inside with production.IsProductionFinished passed along.
                // FinishProduction runs only after this await completes without cancellation.
                await GoInside(workshop, production.IsProductionFinished, Token);
                workshop.FinishProduction(production);
                Producing = ProducingPhase.None;

                if (DebugModes.DeepLogs) this.Log($"{this} finished {production} at {workshop}");
            }
            catch (OperationCanceledException)
            {
                this.Log($"{this} breaked {production} at {workshop}");
                throw;
            }
        }


        private void PrepareForProduce(WorkshopProductionState production)
        {
            // A restored Producing phase does not start the production a second time.
            if (Producing >= ProducingPhase.Producing) return;

            workshop.StartProduction(production);
            Producing = ProducingPhase.Producing;
        }


        /// <summary>
        /// There is no catch here because each step rolls back its own changes on cancellation.
        /// Storing resets to None only after the goods are stored.
        /// </summary>
        private async UniTaskVoid ExecuteStoringGoods()
        {
            if (DebugModes.DeepLogs) this.Log($"{this} is going to deliver goods from {workshop} to storage");

            await GoToWorkshopForGoods();
            await StoreCollectedGood();
            Storing = StoringPhase.None;
        }


        private async UniTask GoToWorkshopForGoods()
        {
            if (Storing > StoringPhase.GoingToWorkshop) return;

            try
            {
                // Only a fresh start locks a good; restored phases already hold their lock.
                if (Storing < StoringPhase.GoingToWorkshop) LockGood();
                Storing = StoringPhase.GoingToWorkshop;
                await GoTo(workshop, Token);
            }
            catch (OperationCanceledException)
            {
                // Frees the finished goods this worker had locked in the workshop.
                workshop.ProductionStorage.Release(Id);
                throw;
            }
        }


        private void LockGood()
        {
            // Locks the first stored finished good, limited to the worker's maximum capacity.
            workshop.ProductionStorage.Lock(Id, workshop.ProductionStorage.GetFirstStoredGood(GetMaxCapacity()));
        }


        private async UniTask StoreCollectedGood()
        {
            await GoToStorage();
            StoreGoods();
        }


        private async UniTask GoToStorage()
        {
            try
            {
                if (Storing < StoringPhase.ReturningToStorage)
                {
                    // Takes the locked goods unless a restored ReturningToStorage phase already
                    // carries them.
                    SetCarriedGood(workshop.ProductionStorage.Take(Id));
                }

                if (DebugModes.DeepLogs) this.Log($"{this} is going to storage with {CarriedGood}");

                Storing = StoringPhase.ReturningToStorage;
                await GoToNearestStorage(Token);
            }
            catch (OperationCanceledException)
            {
                // Cancelling the walk returns the carried goods to the workshop's production
                // storage.
                DisposeCarriedGoodTo(workshop.ProductionStorage);
                throw;
            }
        }


        private void StoreGoods()
        {
            StoreWithSound(CarriedGood);
            DisposeCarriedGood();
        }


        /// <summary>
        /// The worker counts as idle only when all three phases are None.
        /// </summary>
        protected override bool IsIdle() => Delivery == DeliveryPhase.None && Producing == ProducingPhase.None && Storing == StoringPhase.None;


        public void ReactToRemovedWorkplace()
        {
            // After stopping the current action and calling Release, the saved workshop id is
            // cleared to 0.
            StopCurrentAction();
            Release();
            state.workshop = 0;

        }

        public override void OnActionCancelled()
        {
            // All three phases reset, so after a cancellation IsIdle is true and LookForNewTask
            // can start fresh.
            Delivery = DeliveryPhase.None;
            Producing = ProducingPhase.None;
            Storing = StoringPhase.None;
        }


        public override void Dispose()
        {
            // Cancels any running job, leaves the workshop and unregisters the state that
            // StateService holds.
            CancelCurrentAsyncAction();
            LeaveFarm();
            StateService.Unregister(state);
        }


        private void LeaveFarm()
        {
            // The null-conditional covers a worker whose workshop field was never set.
            workshop?.Leave(villager);
            state.workshop = 0;
        }


        public override string GetState() => JSON.ToJson(state);
    }


    [Serializable]
    public class WorkshopWorkerState : ActorRoleState
    {
        /// <summary>
        /// Holds "Missing" until the public constructor sets a real profession.
        /// </summary>
        public string profession = "Missing";
        public int targetStorage;
        public int workshop;

        public WorkshopWorker.DeliveryPhase deliveryPhase;
        public WorkshopWorker.ProducingPhase producingPhase;
        public WorkshopWorker.StoringPhase storingPhase;


        /// <summary>
        /// Parameterless constructor for Newtonsoft.Json, used when deserializing saved worker
        /// state.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        WorkshopWorkerState() { }


        public WorkshopWorkerState(int villagerId, string profession) : base(villagerId)
        {
            this.profession = profession;
        }
    }
}
