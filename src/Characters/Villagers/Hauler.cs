/*
 * Hauler role working from a base storage that carries out two kinds of task. A delivery takes a
 * good that an ingredients storage requests, locks it in the source storage, carries it and adds
 * it to the requesting building. A storing task takes goods from a production building's output
 * storage to the nearest storage. LookForNewTask tries deliveries first; if there are none, it
 * looks for a production building to unload, first among those holding at least five of one good.
 * Ids and both phases live in HaulerState, so Restore can resume either task at the step where it
 * stopped. While a task runs, subscriptions watch the target buildings and abort the task when one
 * is removed, goes to sleep or is moved. On cancellation, locks are released or carried goods are
 * put back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Rendania.Buildings;
using Rendania.Model;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Rendania.Services;
using UniRx;

namespace Rendania.Characters.Villagers
{
    public class Hauler : Role
    {
        /// <summary>
        /// The phases are stored in state so that they persist; the hauler counts as idle only when
        /// both are None.
        /// </summary>
        public DeliveryPhase Delivery { get => state.deliveryPhase; set => state.deliveryPhase = value; }
        public StoringPhase Storing { get => state.storingPhase; set => state.storingPhase = value; }

        private HaulerState state;

        private Storage storage;
        /// <summary>
        /// Subscriptions made by WatchForBuildingRemoval; StopWatchingForBuildingRemoval disposes
        /// and clears all of them.
        /// </summary>
        private List<IDisposable> interruptionEvents = new List<IDisposable>();
        /// <summary>
        /// Reused work lists for the target searches; each search clears its list first, so results
        /// never carry over.
        /// </summary>
        private List<BuildingIngredientsStorage> storagesCache = new List<BuildingIngredientsStorage>();
        private List<ProductionBuilding> productionBuildingsCache = new List<ProductionBuilding>();

        protected override ActorRoleState State => state;

        /// <summary>
        /// haulersBseId is the id of the base storage the hauler joins at workplaceIndex.
        /// </summary>
        public Hauler(Villager villager, string profession, int haulersBseId, int workplaceIndex)
            : base(villager)
        {
            state = new HaulerState(villager.Id, profession);

            JoinBase(Serviceable.BuildingsService.GetStorage(haulersBseId), workplaceIndex);

            Serviceable.StateService.Register(state);
        }

        public Hauler(Villager villager, HaulerState state)
            : base(villager)
        {
            this.state = state;
        }

        private void JoinBase(Storage storage, int workplaceIndex)
        {
            this.storage = storage;

            state.storage = storage.Id;
            storage.Join(workplaceIndex, villager);
        }

        public override void LookForNewTask()
        {
            if (DebugModes.Assertions)
            {
                // A new task may only start when the hauler is idle and empty-handed.
                Assert.IsTrue(IsIdle());
                Assert.IsTrue(CarriedGood.IsNone());
            }

            // Deliveries take priority over unloading production buildings.
            var request = GetBestGoodToObtain();
            if (!request.IsNone())
            {
                ExecuteDelivery(request);
                return;
            }

            // The first pass keeps only buildings holding at least 5 of a single good, and the
            // second pass with 0 drops that filter; a building holding only 3 stone is picked only
            // in the second pass.
            var building = GetBuildingToUnload(5);
            if (building == null)
            {
                building = GetBuildingToUnload(0);
            }
            if (building != null)
            {
                ExecuteStoringGoods(building).Forget();
                return;
            }
        }

        public override void Restore()
        {
            base.Restore();
            storage = Serviceable.BuildingsService.GetStorage(state.storage);

            if (DebugModes.Assertions)
            {
                // Invariants of a saved game: in either carrying phase the hauler must have a good
                // in hand.
                Assert.IsFalse(Delivery == DeliveryPhase.GoingToServedBuilding && CarriedGood.IsNone());
                Assert.IsFalse(Storing == StoringPhase.ReturningToStorage && CarriedGood.IsNone());
            }

            // Each phase above None resumes its task; the phase guards inside skip the steps that
            // are already done.
            if (Delivery > DeliveryPhase.None)
            {
                ExecuteDelivery(RestoreDeliveryGood());
            }
            if (Storing > StoringPhase.None)
            {
                ExecuteStoringGoods(GetTargetProductionBuilding()).Forget();
            }
        }

        private GoodRequest RestoreDeliveryGood()
        {
            // Past GoingToStorage the good is already in hand, so the request is rebuilt from
            // CarriedGood; otherwise it is still locked in the source storage and is read back
            // with PeekLockedGood under this Id.
            return Delivery > DeliveryPhase.GoingToStorage
                ? new GoodRequest(CarriedGood.name, CarriedGood.amount, state.targetStorage, state.servedBuilding)
                : new GoodRequest(GetTargetStorage().Goods.PeekLockedGood(Id), state.targetStorage, state.servedBuilding);
        }

        private void ExecuteDelivery(GoodRequest goodRequest)
        {
            // The served building is recorded only on a fresh start; the delivery itself then runs
            // without being awaited.
            SetAsDelivering(goodRequest.toId);
            StartDelivery(goodRequest).Forget();
        }

        public async UniTaskVoid StartDelivery(GoodRequest goodRequest)
        {
            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} starting delivery task to bring {goodRequest.good} to {GetTargetBuilding()}");
            }

            try
            {
                // targetStorage must be set before watching, because GetTargetStorageOwner
                // resolves the source building from it.
                state.targetStorage = goodRequest.fromId;
                // Both the destination and the source building are watched, so a change to either
                // aborts the delivery.
                WatchForBuildingRemoval(GetTargetBuilding());
                WatchForBuildingRemoval(GetTargetStorageOwner());

                await CollectRequiredGoods(goodRequest.good);
                await DeliverToBuilding(goodRequest.good);
            }
            finally
            {
                // The finally block drops the subscriptions on success, on cancellation and on any
                // other exception.
                StopWatchingForBuildingRemoval();
            }
        }

        private async UniTask CollectRequiredGoods(Good good)
        {
            // Once the good is carried there is nothing to collect, so a restored delivery in
            // GoingToServedBuilding goes straight to the destination.
            if (Delivery > DeliveryPhase.GoingToStorage) return;

            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} is going to storage for {good} to produce in {GetTargetBuilding()}");
            }

            try
            {
                // The lock is taken only on a fresh start; a delivery restored in GoingToStorage
                // already holds it.
                if (Delivery == DeliveryPhase.None)
                {
                    GetTargetStorage().Lock(Id, good);
                }

                Delivery = DeliveryPhase.GoingToStorage;
                await GoTo(GetTargetStorageOwner(), Token);

                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} obtained {good} for  {GetTargetBuilding()}");
                }
            }
            catch (OperationCanceledException)
            {
                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} breaked going to storage for {good} to produce in {GetTargetBuilding()}");
                }

                // On cancellation the lock is released in the source storage, or in the main
                // storage if the source no longer exists.
                GetStorageToReleaseGoods().SafeRelease(Id);
                throw;
            }
        }

        private async UniTask DeliverToBuilding(Good good)
        {
            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} is going to {GetTargetBuilding()} with {good}");
            }

            try
            {
                // The good is taken out of the source storage only if the hauler is not already
                // carrying it from a restored phase.
                if (Delivery < DeliveryPhase.GoingToServedBuilding)
                {
                    SetCarriedGood(GetTargetStorage().Take(Id));
                }

                Delivery = DeliveryPhase.GoingToServedBuilding;
                await GoTo(GetTargetBuilding(), Token);

                // The ingredients storage is looked up by the servedBuilding id.
                GetTargetIngredientsStorage().Add(good);

                DisposeCarriedGood();
                // The good is dropped before Delivery returns to None, so the hauler is idle and
                // empty-handed again.
                Delivery = DeliveryPhase.None;
            }
            catch (OperationCanceledException)
            {
                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} breaked while going to {GetTargetBuilding()} with {good}");
                }

                // A cancelled carry puts the good back into the source storage, or into the main
                // storage if the source is gone, then empties the hands.
                GetStorageToReleaseGoods().Store(good);
                DisposeCarriedGood();

                throw;
            }
        }

        private void SetAsDelivering(int id)
        {
            // Keeps servedBuilding unchanged when a restored delivery is already in progress.
            if (Delivery > DeliveryPhase.None) return;

            state.servedBuilding = id;
            Delivery = DeliveryPhase.None;
        }

        private async UniTaskVoid ExecuteStoringGoods(ProductionBuilding served)
        {
            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} is going to deliver goods from {served} to storage");
            }

            try
            {
                // servedBuilding is saved first, so Restore can find the building through
                // GetTargetProductionBuilding.
                state.servedBuilding = served.Id;
                WatchForBuildingRemoval(served);

                await GoForGoods(served);
                await StoreCollectedGood(served);

                // Storing goes back to None only after the goods are stored, so an interrupted run
                // resumes instead of starting over.
                Storing = StoringPhase.None;
                StopWatchingForBuildingRemoval();
            }
            catch (OperationCanceledException)
            {
                StopWatchingForBuildingRemoval();
                throw;
            }
        }

        private async UniTask GoForGoods(ProductionBuilding served)
        {
            // In ReturningToStorage the goods are already in hand, so the walk to the building is
            // skipped.
            if (Storing > StoringPhase.GoingToServedBuilding) return;

            try
            {
                // The good is locked only when the task starts fresh; a task restored in
                // GoingToServedBuilding already holds the lock.
                if (Storing < StoringPhase.GoingToServedBuilding)
                {
                    LockGood(served);
                }

                Storing = StoringPhase.GoingToServedBuilding;
                await GoTo(served, Token);
            }
            catch (OperationCanceledException)
            {
                // On cancellation the lock on the building's output is released, so other workers
                // can take those goods.
                served.ProductionStorage.Release(Id);
                throw;
            }
        }

        private void LockGood(ProductionBuilding served)
        {
            // Picks the first stored good through GetFirstStoredGood, with the hauler's max
            // capacity as the argument, and locks it under this Id.
            served.ProductionStorage.Lock(Id, served.ProductionStorage.GetFirstStoredGood(GetMaxCapacity()));
        }

        private async UniTask StoreCollectedGood(ProductionBuilding served)
        {
            await GoToStorage(served);
            StoreGoods();
        }

        private async UniTask GoToStorage(ProductionBuilding served)
        {
            try
            {
                // The locked good is taken only if it is not already carried from a restored
                // ReturningToStorage phase.
                if (Storing < StoringPhase.ReturningToStorage)
                {
                    SetCarriedGood(served.ProductionStorage.Take(Id));
                }

                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} is going to storage with {CarriedGood}");
                }

                Storing = StoringPhase.ReturningToStorage;
                await GoToNearestStorage(Token);
            }
            catch (OperationCanceledException)
            {
                // A cancelled trip returns the carried good to the building's output storage.
                DisposeCarriedGoodTo(served.ProductionStorage);
                throw;
            }
        }

        private void StoreGoods()
        {
            StoreWithSound(CarriedGood);
            DisposeCarriedGood();
        }

        private GoodRequest GetBestGoodToObtain()
        {
            // Keeps the ingredients storages whose owner is within range of the base, sorts them
            // by distance from the hauler, and returns the first non-empty request; when none is
            // found it returns default.
            storagesCache.Clear();

            foreach (var ingredientsStorage in Serviceable.StorageService.IngredientsStorages.Values)
            {
                if (storage.InDistance(ingredientsStorage.owner))
                {
                    storagesCache.Add(ingredientsStorage);
                }
            }

            storagesCache.Sort(SortByDistsance);

            foreach (var building in storagesCache)
            {
                var goodRequest = building.GetCurrentRequest(GetMaxCapacity());
                if (!goodRequest.IsNone())
                {
                    return goodRequest;
                }
            }

            return default;
        }

        private ProductionBuilding GetBuildingToUnload(int minGoods)
        {
            productionBuildingsCache.Clear();
            foreach (var building in Serviceable.BuildingsService.ProductionBuildings)
            {
                // Buildings without an output storage are skipped; range is measured from the base
                // storage, not from the hauler.
                if (building.ProductionStorage != null
                    && HasMinGoods(building.ProductionStorage, minGoods)
                    && storage.InDistance(building))
                {
                    productionBuildingsCache.Add(building);
                }
            }
            productionBuildingsCache.Sort(SortByDistsance);

            foreach (var building in productionBuildingsCache)
            {
                // Besides passing the filters, a building must report CanBeUnloaded or
                // ShouldBeUnloaded.
                if (building.CanBeUnloaded() || building.ShouldBeUnloaded())
                {
                    return building;
                }
            }

            return null;
        }

        private bool HasMinGoods(BuildingStorage storage, int minGoods)
        {
            // Any single good can meet the threshold: with goods {stone: 4, wood: 6} and minGoods
            // 5, the result is true because of the wood; a minGoods of 0 or less accepts any
            // storage.
            return minGoods <= 0 || storage.Goods.goods.Values.Any(amount => amount >= minGoods);
        }

        private int SortByDistsance(BuildingIngredientsStorage x, BuildingIngredientsStorage y)
        {
            return GetSimpleDistance(x.owner).CompareTo(GetSimpleDistance(y.owner));
        }

        private int SortByDistsance(ProductionBuilding x, ProductionBuilding y)
        {
            return GetSimpleDistance(x).CompareTo(GetSimpleDistance(y));
        }

        /// <summary>
        /// Straight-line distance from the hauler's current position to the entrance, not the
        /// length of a path.
        /// </summary>
        private float GetSimpleDistance(Building building)
        {
            return Vector3.Distance(Position, building.Entrance);
        }

        private void FinishTask()
        {
            // Clears the served building, both phases and the subscriptions; targetStorage keeps
            // its last value.
            state.servedBuilding = 0;
            Delivery = DeliveryPhase.None;
            Storing = StoringPhase.None;
            StopWatchingForBuildingRemoval();

            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} finished his tasks. Is idle? {IsIdle()}");
            }
        }

        private Building GetTargetStorageOwner() => Serviceable.BuildingsService.GetBuilding(state.targetStorage);
        private IStorage GetTargetStorage() => Serviceable.StorageService.GetStorage(state.targetStorage);
        /// <summary>
        /// Falls back to the main storage so that released or returned goods always have a storage
        /// to go to.
        /// </summary>
        private IStorage GetStorageToReleaseGoods()
        {
            var oldStorage = Serviceable.StorageService.GetStorage(state.targetStorage);
            if (oldStorage is null)
            {
                var defaultStorage = Serviceable.StorageService.Main;
                return defaultStorage;
            }
            else
            {
                return oldStorage;
            }
        }
        private Building GetTargetBuilding() => Serviceable.BuildingsService.GetBuilding(state.servedBuilding);
        private ProductionBuilding GetTargetProductionBuilding() => GetTargetBuilding() as ProductionBuilding;
        private BuildingIngredientsStorage GetTargetIngredientsStorage() => Serviceable.StorageService.GetIngredientsStorage(state.servedBuilding);

        private void WatchForBuildingRemoval(Building building)
        {
            // Three triggers, each calling ReactToRemovedTargetBuilding: IsRemoved becomes true,
            // IsSleeping becomes true, or a finished move reports this building; AddTo(villager)
            // also binds each subscription to the villager.
            interruptionEvents.Add(
                building.IsRemoved
                .Where(v => v)
                .Subscribe(_ => ReactToRemovedTargetBuilding())
                .AddTo(villager));
            interruptionEvents.Add(
                building.IsSleeping
                .Where(v => v)
                .Subscribe(_ => ReactToRemovedTargetBuilding())
                .AddTo(villager));
            interruptionEvents.Add(
                Serviceable.GameBlackboardService.BuildingMoveFinished
                .Where(b => b == building)
                .Subscribe(_ => ReactToRemovedTargetBuilding())
                .AddTo(villager));
        }

        private void StopWatchingForBuildingRemoval()
        {
            foreach (var subscription in interruptionEvents)
            {
                subscription.Dispose();
            }

            interruptionEvents.Clear();
        }

        public void ReactToRemovedTargetBuilding()
        {
            // Stops the current action first, then clears the task data so the hauler becomes
            // idle.
            StopCurrentAction();
            FinishTask();
        }

        protected override bool IsIdle() => Delivery == DeliveryPhase.None && Storing == StoringPhase.None;

        public void ReactToRemovedWorkplace()
        {
            StopCurrentAction();
            // Stops work and releases the villager, then clears the base id; the storage field
            // keeps its old reference.
            Release();

            state.storage = 0;
        }

        public override void OnActionCancelled()
        {
            Delivery = DeliveryPhase.None;
            Storing = StoringPhase.None;
        }

        public override void Dispose()
        {
            // Cancels first, so no task continues after the hauler leaves its base and its state
            // is unregistered.
            CancelCurrentAsyncAction();
            LeaveBase();

            Serviceable.StateService.Unregister(state);
        }

        private void LeaveBase()
        {
            storage?.Leave(villager);
            state.storage = 0;
        }

        public override string GetState()
        {
            return JSON.ToJson(state);
        }

        /// <summary>
        /// Phase order matters, because the code compares phases with &lt; and &gt;; Finished is
        /// another name for None.
        /// </summary>
        public enum DeliveryPhase
        {
            None,
            Finished = None,
            GoingToStorage,
            GoingToServedBuilding
        }

        public enum StoringPhase
        {
            None,
            Finished = None,
            GoingToServedBuilding,
            ReturningToStorage
        }
    }

    [Serializable]
    public class HaulerState : ActorRoleState
    {
        public string profession = "Missing";
        /// <summary>
        /// targetStorage is the delivery's source, storage is the base, and servedBuilding is the
        /// building being delivered to or unloaded.
        /// </summary>
        public int targetStorage;
        public int storage;
        public int servedBuilding;
        public Hauler.DeliveryPhase deliveryPhase;
        public Hauler.StoringPhase storingPhase;

        [JsonConstructor]
        private HaulerState() { }

        public HaulerState(int villagerId, string profession) : base(villagerId)
        {
            this.profession = profession;
        }
    }
}
