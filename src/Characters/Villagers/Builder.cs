/*
 * Runs a villager role that either hauls construction goods from storage to a building site or
 * works on a site until it is finished. Each pipeline records its progress in BuilderState's phase
 * fields, so Restore can re-enter StartDelivery or StartConstruction and skip the steps already
 * done. Delivery reserves space on the site, locks a good in storage, walks to storage, takes the
 * good, walks to the site and delivers it. Construction raises the site's builder count, walks
 * there, stays inside until the site reports finished, then lowers the count. Subscriptions to the
 * site's removal, sleep and move end the task early, and each cancellation handler undoes its own
 * step before rethrowing.
 */
using System;
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UniRx;
using UnityEngine.Assertions;

namespace Rendania.Characters.Villagers
{
    public class Builder : Role
    {
        /// <summary>
        /// Holds the persisted progress: the target building id plus one phase per pipeline. Both
        /// phases at None means idle.
        /// </summary>
        private BuilderState state;
        protected override ActorRoleState State => state;

        private DeliveryPhase Delivery
        {
            get => state.deliveryPhase;
            set => state.deliveryPhase = value;
        }

        private ConstructionPhase Construction
        {
            get => state.constructionPhase;
            set => state.constructionPhase = value;
        }

        private List<IDisposable> buildingChangedEvents = new List<IDisposable>();

        /// <summary>
        /// Phase values are compared with &lt; and &gt;, so declaration order must match the order
        /// of the steps.
        /// </summary>
        public enum ConstructionPhase
        {
            None,
            GoingToConstruction,
            Constructing,
        }

        public enum DeliveryPhase
        {
            None,
            GoingToStorage,
            GoingToConstruction,
        }

        /// <summary>
        /// Builds a fresh role and registers new state. The other constructor adopts
        /// already-registered state on load and does not register it again.
        /// </summary>
        public Builder(Villager villager) : base(villager)
        {
            state = new BuilderState(villager.Id);
            Serviceable.StateService.Register(state);
        }

        public Builder(Villager villager, BuilderState state) : base(villager)
        {
            this.state = state;
        }

        public override void Restore()
        {
            base.Restore();
            // A phase above None means a task was in progress when saved. Delivery is checked
            // first, so at most one pipeline resumes.
            if (Delivery > 0)
            {
                StartDelivery(GetDeliveryRestoredGood(), GetRestoredBuilding()).Forget();
            }
            else if (Construction > 0) { StartConstruction(GetRestoredBuilding()).Forget(); }
        }

        private Building GetRestoredBuilding()
        {
            // The saved id may point to a site still under construction or to a finished building,
            // so the constructions dictionary is searched first.
            return Serviceable.BuildingsService.Constructions.ContainsKey(state.building)
                       ? Serviceable.BuildingsService.GetConstruction(state.building)
                       : Serviceable.BuildingsService.GetBuilding(state.building);
        }

        private Good GetDeliveryRestoredGood()
        {
            // A good still in hand means the storage step was done. Otherwise the good is read
            // back from the storage lock held under this builder's Id, without taking it.
            return !CarriedGood.IsNone()
                       ? CarriedGood
                       : GetStorage().PeekLock(Id);
        }

        public override void LookForNewTask()
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(IsIdle());
                // A nonzero building here would mean FinishTask or OnActionCancelled did not run
                // after the last task.
                Assert.AreEqual(0, state.building, "Builder has some building in his state but is already idle!");
            }
            var building = Serviceable.BuildingsFinderService.FindBuildingForConstruction();
            if (building == null) { return; }
            StartConstructionTask(building);
        }

        private void StartConstructionTask(Building building)
        {
            // A site with every good already delivered only needs labour. Otherwise this builder
            // fetches goods for it.
            if (building.AllGoodsDelivered()) { HelpWithConstruction(building); }
            else { HelpWithDelivery(building); }
        }

        private void HelpWithDelivery(Building building)
        {
            SetAsDelivering(building);
            StartDelivery(GetGoodToDeliver(building), building).Forget();
        }

        public async UniTaskVoid StartDelivery(Good good, Building building)
        {
            // On a restore, the phase checks below skip the steps already finished. For example, a
            // save taken in GoingToConstruction resumes with the walk to the site.
            if (DebugModes.DeepLogs) { this.Log($"{this} starting delivery task to bring {good} to {building.Name}"); }
            try
            {
                // Subscribes before any await, so removing, sleeping or moving the site cancels
                // the walk.
                WatchForBuildingRemoval(building);
                // Reserves only on a fresh start, because a restored delivery already holds its
                // reservation in the site's saved state.
                if (Delivery == DeliveryPhase.None) { ReservePlaceFor(good, building); }
                if (Delivery <= DeliveryPhase.GoingToStorage)
                {
                    await GoToStorage(good);
                }
                await GoToConstructionSite(building);
                DeliverItem(building);
                FinishTask();
            }
            catch (OperationCanceledException)
            {
                // Drops the reservation so other builders can fill that space. The exception is
                // rethrown so the caller's cancellation handling still runs.
                if (building != null) { UnreservePlaceFor(good, building); }
                throw;
            }
        }

        private void ReservePlaceFor(Good good, Building building)
        {
            building.BuildingState.deliveredGoods.ReserveSpace(good);
        }

        private void UnreservePlaceFor(Good good, Building building)
        {
            building.BuildingState.deliveredGoods.UnreserveSpace(good);
        }

        private async UniTask GoToStorage(Good good)
        {
            try
            {
                // Locks the good only on a fresh start. A restored builder already owns the lock
                // that GetDeliveryRestoredGood peeked at.
                if (Delivery == DeliveryPhase.None) { LockGood(good); }
                Delivery = DeliveryPhase.GoingToStorage;
                await GoToNearestStorage(Token);
                TakeMaterials();
            }
            catch (OperationCanceledException)
            {
                // Releases the storage lock so the good becomes available to other villagers
                // again.
                ReleaseGood();
                throw;
            }
        }

        private void TakeMaterials()
        {
            // Takes whatever the storage has locked under this builder's Id, which is the good
            // chosen in GetGoodToDeliver.
            SetCarriedGood(GetStorage().Take(Id));
            if (DebugModes.DeepLogs) { this.Log($"{this} obtained {CarriedGood} from storage"); }
        }

        private async UniTask GoToConstructionSite(Building building)
        {
            try
            {
                Delivery = DeliveryPhase.GoingToConstruction;
                await GoTo(building, AnimHookType.Construction, Token);
            }
            catch (OperationCanceledException)
            {
                // The builder is carrying the good at this point, so cancelling hands it back to
                // storage instead of losing it.
                DisposeCarriedGoodToStorage();
                throw;
            }
        }

        private void DeliverItem(Building building)
        {
            // The site's limit can shrink between reservation and arrival. In that case only part
            // of the load fits.
            if (!CanStoreCarriedGood(building))
            {
                StorePartialy(building);
                return;
            }
            building.Deliver(CarriedGood);
            DisposeCarriedGood();
        }

        private void StorePartialy(Building building)
        {
            // Example: carrying 5 of a good with 3 of room left delivers 3 to the site and stores
            // the other 2 through StoreWithSound.
            int capacity = building.BuildingState.deliveredGoods.GetLimitLeft(CarriedGood.name);
            building.Deliver(new Good(CarriedGood.name, capacity));
            StoreWithSound(new Good(CarriedGood.name, CarriedGood.amount - capacity));
            DisposeCarriedGood();
        }

        private bool CanStoreCarriedGood(Building building)
        {
            return building.BuildingState.deliveredGoods.GetLimitLeft(CarriedGood.name) >= CarriedGood.amount;
        }

        private void SetAsDelivering(Building building)
        {
            // An ongoing delivery keeps its original target, so the id is not overwritten.
            if (Delivery > DeliveryPhase.None) { return; }
            state.building = building.Id;
            Delivery = DeliveryPhase.None;
        }

        private Good GetGoodToDeliver(Building building)
        {
            // Picks the first cost entry in cost-list order that the site can still reserve and
            // that has at least one unit in storage.
            foreach (var good in Serviceable.ConstructionService.GetConstructionCostFor(building.BuildingModel))
            {
                if (building.BuildingState.deliveredGoods.CanReserveAny(good.name)
                    && Serviceable.StorageService.GetStorage().IsAvailable(good.name, 1))
                {
                    // The amount is limited by the site's unreserved space, not by its total
                    // space, so parallel builders do not overfill it.
                    return new Good(good.name, GetMaxAmountOf(good,
                                                              building.BuildingState.deliveredGoods.GetUnreservedSpaceLeft(good.name)));
                }
            }
            // Throwing here means the caller started a delivery without any good being both needed
            // and in stock.
            throw new Exception($"{this} was suppose to deliver goods to {building} but he is not able to do it!");
        }

        private void HelpWithConstruction(Building building)
        {
            SetAsConstructing(building);
            StartConstruction(building).Forget();
        }

        public async UniTaskVoid StartConstruction(Building building)
        {
            if (DebugModes.DeepLogs) { this.Log($"Start construction task of {building}"); }
            try
            {
                WatchForBuildingRemoval(building);
                // Counts this builder on the site only on a fresh start, so a restored
                // construction does not count it twice.
                if (Construction == ConstructionPhase.None) { building.BuildingState.builders++; }
                if (Construction <= ConstructionPhase.GoingToConstruction)
                {
                    await GoToConstruction(building);
                }
                await Construct(building);
                // Each increment has exactly one matching decrement, either here on success or in
                // the cancellation handler.
                building.BuildingState.builders--;
                FinishTask();
            }
            catch (OperationCanceledException)
            {
                if (building != null) { building.BuildingState.builders--; }
                throw;
            }
        }

        private async UniTask GoToConstruction(Building building)
        {
            Construction = ConstructionPhase.GoingToConstruction;
            await GoTo(building, AnimHookType.Construction, Token);
        }

        private async UniTask Construct(Building building)
        {
            try
            {
                // Hides the villager inside the site. FinishBuilding undoes the view change and
                // the occupancy count on both exit paths.
                View.ShowBuilding(true);
                building.BuildingState.villagersInside++;
                // Polls the site's finished flag. The builder does not add progress itself here.
                await WaitUntil(() => IsConstructionCompleted(building), Token);
                FinishBuilding(building);
            }
            catch (OperationCanceledException)
            {
                FinishBuilding(building);
                throw;
            }
        }

        private void FinishBuilding(Building building)
        {
            if (building != null) { building.BuildingState.villagersInside--; }
            View.ShowBuilding(false);
        }

        private bool IsConstructionCompleted(Building building) { return building.BuildingState.finished; }

        /// <summary>
        /// Also clears the construction phase, so StartConstruction treats the task as fresh and
        /// counts this builder.
        /// </summary>
        private void SetAsConstructing(Building building)
        {
            state.building = building.Id;
            Construction = ConstructionPhase.None;
        }

        /// <summary>
        /// Registers three triggers for ending the task: the site becoming removed, the site
        /// becoming sleeping, or a finished move of this same building. AddTo(villager) also ties
        /// each subscription to the villager's lifetime.
        /// </summary>
        private void WatchForBuildingRemoval(Building building)
        {
            //Removal
            buildingChangedEvents.Add(building.IsRemoved.Where(v => v)
                                              .Subscribe(ReactToDestroyedConstructionSite)
                                              .AddTo(villager));
            buildingChangedEvents.Add(building.IsSleeping.Where(v => v)
                                              .Subscribe(ReactToDestroyedConstructionSite)
                                              .AddTo(villager));
            //Move
            buildingChangedEvents.Add(Serviceable.GameBlackboardService.BuildingMoveFinished
                                              .Where(b => b == building)
                                              .Subscribe(ReactToDestroyedConstructionSite)
                                              .AddTo(villager));
        }

        /// <summary>
        /// Disposes every subscription taken by WatchForBuildingRemoval. Callers use it so a
        /// finished or cancelled task no longer reacts to its old site.
        /// </summary>
        private void StopWatchingForBuildingRemoval()
        {
            foreach (var d in buildingChangedEvents) { d.Dispose(); }
            buildingChangedEvents.Clear();
        }

        /// <summary>
        /// Returns the role to the idle state that LookForNewTask asserts: no building id and both
        /// phases at None.
        /// </summary>
        private void FinishTask()
        {
            state.building = 0;
            Delivery = DeliveryPhase.None;
            Construction = ConstructionPhase.None;
            StopWatchingForBuildingRemoval();
            if (DebugModes.DeepLogs) { this.Log($"{this} finished his tasks. Is idle? {IsIdle()}"); }
        }

        public override void Dispose()
        {
            CancelCurrentAsyncAction();
            Serviceable.StateService.Unregister(state);
        }

        /// <summary>
        /// Resets state just as FinishTask does. After this, a restore would resume nothing.
        /// </summary>
        public override void OnActionCancelled()
        {
            StopWatchingForBuildingRemoval();
            state.building = 0;
            Delivery = DeliveryPhase.None;
            Construction = ConstructionPhase.None;
        }

        /// <summary>
        /// Stops the running action first and then clears state and subscriptions. The cancellation
        /// handlers above undo reservations and counters during the stop.
        /// </summary>
        public void ReactToDestroyedConstructionSite()
        {
            StopCurrentAction();
            FinishTask();
        }

        protected override bool IsIdle()
        {
            return Delivery == DeliveryPhase.None && Construction == ConstructionPhase.None;
        }

        public override string GetState()
        {
            return JSON.ToJson(state);
        }
    }

    [Serializable]
    public class BuilderState : ActorRoleState
    {
        /// <summary>
        /// Id of the target building. Zero means none.
        /// </summary>
        public int building;
        public Builder.DeliveryPhase deliveryPhase;
        public Builder.ConstructionPhase constructionPhase;

        /// <summary>
        /// Parameterless constructor used by Json.NET when state is loaded.
        /// </summary>
        [JsonConstructor]
        private BuilderState() { }

        public BuilderState(int villagerId) : base(villagerId) { }
    }
}
