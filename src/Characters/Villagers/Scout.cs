/*
 * Runs one villager's jobs at a single relic. LookForNewTask chooses among three jobs: carry
 * finished rewards to storage, work at the relic until the investigation is done, or bring
 * required goods from storage to the relic. Each job has its own phase enum stored in ScoutState,
 * and the role counts as idle only when all three are None. Every step skips parts its phase has
 * already passed, so Restore can restart a saved job in place. Locks and reservations on storage
 * goods, relic space and relic rewards are taken at the start of a job and handed back in catch
 * blocks when it is cancelled.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Services;
using static Rendania.Services.Serviceable;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Characters.Villagers
{
    public class Scout : Role
    {
        /// <summary>
        /// All three phases and the relic id are read and written through this state, so each
        /// change is saved.
        /// </summary>
        private ScoutState state;
        protected override ActorRoleState State => state;
        
        private Relic relic;
        public DeliveryPhase Delivery
        {
            get => state.deliveryPhase;
            private set => state.deliveryPhase = value;
        }
        public WorkingPhase Working
        {
            get => state.producingPhase;
            private set => state.producingPhase = value;
        }
        public StoringPhase Storing
        {
            get => state.storingPhase;
            private set => state.storingPhase = value;
        }


        /// <summary>
        /// Constructor for a new hire: creates and registers state and joins the relic slot. The
        /// loading constructor below leaves relic null until Restore.
        /// </summary>
        public Scout(Villager villager, string profession, int relicId, int workplaceIndex) : base(villager)
        {
            state = new ScoutState(villager.Id, profession);
            JoinRelic(BuildingsService.GetRelic(relicId), workplaceIndex);
            StateService.Register(state);
        }
        
        public Scout(Villager villager, ScoutState state) : base(villager)
        {
            this.state = state;
        }

        private void JoinRelic(Relic relic, int workplaceIndex)
        {
            this.relic = relic;
            state.relic = relic.Id;
            relic.Join(workplaceIndex, villager);
        }

        public override void LookForNewTask()
        {
            if (DebugModes.Assertions) {
                Assert.IsTrue(IsIdle());
                Assert.IsTrue(CarriedGood.IsNone());            
            }

            // Priority order: rewards go first, then work if the relic allows it, and deliveries
            // only once the investigation has started.
            if (relic.AnyRewardsToDeliver()) {
                ExecuteStoringGoods().Forget();
                return;
            }

            if (relic.CanStartWorking())
            {
                ExecuteWorking().Forget();
                return;
            }
            
            if (relic.IsInvestigationStarted()) {
                TryDelivery();
            }
        }

        public override void Restore()
        {
            base.Restore();
            relic = BuildingsService.GetRelic(state.relic);

            if (DebugModes.Assertions) {
                // Any phase that means walking with a good in hand must have a carried good after
                // loading.
                Assert.IsFalse(Delivery == DeliveryPhase.GoingToRelic && CarriedGood.IsNone());
                Assert.IsFalse(Storing == StoringPhase.ReturningToStorage && CarriedGood.IsNone());
            }
            
            // The three phase checks are independent, so a saved state with several non-zero
            // phases starts one task for each.
            if (Delivery > 0) {
                ExecuteDelivery(RestoreDeliveryGood()).Forget();
            }

            if (Working > 0) {
                ExecuteWorking().Forget();
            }
            
            if (Storing > 0) {
                ExecuteStoringGoods().Forget();
            }
        }

        private Good RestoreDeliveryGood()
        {
            // Before pickup, the good is still locked in storage under this Id, so it is peeked
            // there; after pickup it is the carried good.
            if (Delivery <= DeliveryPhase.GoingToStorage) {
                return GetStorage().PeekLock(Id);
            }

            return CarriedGood;
        }

        #region Deliver

        private void TryDelivery()
        {
            // When no required good is both reservable and in storage, the role stays idle.
            var good = GetBestGoodToObtain();
            if (good.IsNone()) {
                return;
            }

            ExecuteDelivery(good).Forget();
        }
        
        /// <summary>
        /// The catch frees the relic space reserved in CollectRequiredGoods, after the inner step
        /// has done its own cleanup.
        /// </summary>
        private async UniTaskVoid ExecuteDelivery(Good good)
        {
            try {
                await CollectRequiredGoods(good);
                await DeliverToRelic(good);
            }
            catch (OperationCanceledException) {
                UnreservePlaceFor(good);
                throw;
            }
        }

        private async UniTask CollectRequiredGoods(Good good)
        {
            if (Delivery > DeliveryPhase.GoingToStorage) {
                return;
            }
            
            if (DebugModes.DeepLogs) {
                this.Log($"{this} is going to storage for {good} to deliver to {relic}");
            }
            
            try {
                // Locking and reserving happen only on a fresh start; a run resumed at
                // GoingToStorage already holds both.
                if (Delivery == DeliveryPhase.None)
                {
                    LockGood(good);
                    ReservePlaceFor(good);
                }

                Delivery = DeliveryPhase.GoingToStorage;
                await GoToNearestStorage(Token);
                
                if (DebugModes.DeepLogs) {
                    this.Log($"{this} obtained {good} for {relic}");
                }
            }
            catch (OperationCanceledException) {
                if (DebugModes.DeepLogs) {
                    this.Log($"{this} breaked going to storage for {good} to produce in {relic}");
                }
                
                // ReleaseGood runs before the rethrow, so the outer catch still gets to unreserve
                // the relic space.
                ReleaseGood();
                throw;
            }
        }

        private async UniTask DeliverToRelic(Good good)
        {
            if (DebugModes.DeepLogs) {
                this.Log($"{this} is going to {relic} with {good}");
            }

            try {
                // The locked good moves from storage into hand only on the first pass; a resumed
                // GoingToRelic already carries it, as Restore asserts.
                if (Delivery < DeliveryPhase.GoingToRelic) {
                    SetCarriedGood(GetStorage().Take(Id));
                }
                
                Delivery = DeliveryPhase.GoingToRelic;
                await GoTo(relic, AnimHookType.Construction, Token);
                // The delivered amount is the planned good, not a recount of the hand; the in-hand
                // item is then disposed and the phase reset.
                relic.DeliverRelicGood(good);
                DisposeCarriedGood();
                Delivery = DeliveryPhase.None;
            }
            catch (OperationCanceledException) {
                if (DebugModes.DeepLogs) {
                    this.Log($"{this} breaked while going to {relic} with {good}");
                }

                // On cancellation the good goes back into storage before the hand is emptied.
                GetStorage().Store(good);
                DisposeCarriedGood();
                throw;
            }
        }
        
        private void ReservePlaceFor(Good good)
        {
            // BuildingState because we need initialized places!
            relic.BuildingState.deliveredGoods.ReserveSpace(good);
        }
        
        private void UnreservePlaceFor(Good good)
        {
            // Skipped when the relic reference was never resolved.
            if (relic != null) {
                relic.BuildingState.deliveredGoods.UnreserveSpace(good);
            }
        }

        /// <summary>
        /// Walks the relic's required groups in order and returns the first picked good with
        /// reservable relic space and at least one unit in storage. The amount is GetMaxAmountOf
        /// capped by the unreserved space left; Good.None means nothing qualifies.
        /// </summary>
        private Good GetBestGoodToObtain()
        {
            var goodsList = relic.GetRequriedGoods();
            
            foreach (var group in goodsList)
            {
                var goodRef = relic.GetCurrentDecisionPickedGoodFor(group);

                if (relic.state.deliveredGoods.CanReserveAny(goodRef.Name) && GetStorage().IsAvailable(goodRef.Name, 1)) {
                    return new Good(goodRef.Name, GetMaxAmountOf(goodRef.ToGood(), relic.BuildingState.deliveredGoods.GetUnreservedSpaceLeft(goodRef.Name)));
                }
            }
            return Good.None;
        }
        #endregion

        #region Work
        /// <summary>
        /// There is no catch here; Work's own catch undoes the villagersInside count and the
        /// animation.
        /// </summary>
        private async UniTaskVoid ExecuteWorking()
        {
            if (DebugModes.DeepLogs) {
                this.Log($"{this} is going to {relic} in order to work on it");
            }
            
            await GoToRelic();
            await Work();
        }
        
        private async UniTask GoToRelic()
        {
            if (Working > WorkingPhase.GoingToRelic) {
                return;
            }
            
            // Set before walking so a save during the walk resumes walking.
            Working = WorkingPhase.GoingToRelic;
            await GoTo(relic, relic.GetWorkersAnimType(), Token);
        }

        private async UniTask Work()
        {
            this.Log($"{this} will statart investigating {relic}");
            try
            {
                // Counting happens only on first entry, so resuming in Working does not count the
                // villager twice; FinishWorking decrements on both completion and cancellation.
                if (Working < WorkingPhase.Working) {
                    relic.BuildingState.villagersInside++;
                }

                Working = WorkingPhase.Working;
                // The work animation is switched on here and off again in FinishWorking.
                View.Show(relic.GetWorkersAnimFlag(), true);
                // Waits until the relic marks its investigation finished or the token cancels.
                await WaitUntil(IsWorkCompleted, Token);
                FinishWorking();   
            }
            catch (OperationCanceledException) {
                this.Log($"{this} was forced to break the investigation!");
                FinishWorking();  
                throw;
            }
        }
        
        private bool IsWorkCompleted() =>
            relic.state.investigationFinished;

        private void FinishWorking()
        {
            if (relic != null) {
                relic.BuildingState.villagersInside--;
            }
            View.Show(relic.GetWorkersAnimFlag(), false);
            Working = WorkingPhase.None;
        }
        #endregion

        #region Store goods

        /// <summary>
        /// Storing goes back to None only after the good has been stored.
        /// </summary>
        private async UniTaskVoid ExecuteStoringGoods()
        {
            if (DebugModes.DeepLogs) {
                this.Log($"{this} is going to deliver goods from {relic} to storage");
            }

            await GoToRelicForGoods();
            await StoreCollectedGood();
            Storing = StoringPhase.None;
        }

        private async UniTask GoToRelicForGoods()
        {
            if (Storing > StoringPhase.GoingToRelic) {
                return;
            }

            try {
                // Only a fresh start locks rewards; a resume at GoingToRelic keeps the lock
                // already held under this Id.
                if (Storing < StoringPhase.GoingToRelic) {
                    LockGood();
                }
                Storing = StoringPhase.GoingToRelic;
                await GoTo(relic, Token);
            }
            catch (OperationCanceledException) {
                relic.state.rewards.Release(Id);
                throw;
            }
        }

        /// <summary>
        /// Locks up to capacity from the front of the rewards under this Id, with capacity at least
        /// 1 as set by Role.
        /// </summary>
        private void LockGood() =>
            relic.state.rewards.Lock(Id, relic.state.rewards.PeekFirst(GetMaxCapacity()));

        private async UniTask StoreCollectedGood()
        {
            await GoToStorage();
            StoreGoods();
        }
        
        
        private async UniTask GoToStorage()
        {
            try {
                if (Storing < StoringPhase.ReturningToStorage) {
                    // The reward is shown in hand at the relic, but taken out of rewards only
                    // after reaching storage, so a cancellation on the way can release the lock
                    // and leave it at the relic.
                    SetCarriedGood(relic.state.rewards.PeekLockedGood(Id));
                }
                
                if (DebugModes.DeepLogs) {
                    this.Log($"{this} is going to storage with {CarriedGood}");   
                }
                
                Storing = StoringPhase.ReturningToStorage;
                await GoToNearestStorage(Token);
                relic.state.rewards.Take(Id);
            }
            catch (OperationCanceledException) {
                // Empties the hand and unlocks, so the reward stays at the relic for a later trip.
                DisposeCarriedGood();
                relic.state.rewards.Release(Id);
                throw;
            }
        }

        private void StoreGoods()
        {
            StoreWithSound(CarriedGood);
            DisposeCarriedGood();
        }

        
        #endregion
        
        
        /// <summary>
        /// Any job still in progress keeps the scout busy.
        /// </summary>
        protected override bool IsIdle() =>
            Delivery == DeliveryPhase.None &&
            Working == WorkingPhase.None &&
            Storing == StoringPhase.None;

        public void ReactToRemovedWorkplace()
        {
            StopCurrentAction();
            Release();
            state.relic = 0;
        }

        /// <summary>
        /// Resets all three phases at once, whichever job was running.
        /// </summary>
        public override void OnActionCancelled()
        {
            Delivery = DeliveryPhase.None;
            Working = WorkingPhase.None;
            Storing = StoringPhase.None;
        }

        public override void Dispose()
        {
            CancelCurrentAsyncAction();
            LeaveFarm();
            StateService.Unregister(state);
        }
        
        private void LeaveFarm()
        {
            relic?.Leave(villager);
            state.relic = 0;
        }

        public override string GetState() =>
            JSON.ToJson(state);
        

        

        
        /// <summary>
        /// As with the other phase enums, the order gives the &lt; and &gt; checks their meaning,
        /// and Idling aliases None.
        /// </summary>
        public enum DeliveryPhase
        {
            None,
            Idling = None,
            GoingToStorage,
            GoingToRelic
        }
        
        public enum StoringPhase
        {
            None,
            Idling = None,
            GoingToRelic,
            ReturningToStorage
        }
        
        public enum WorkingPhase
        {
            None,
            Idling = None,
            GoingToRelic,
            Working
        }
    }
    
    [Serializable]
    public class ScoutState : ActorRoleState
    {
        public int relic;
        public Scout.DeliveryPhase deliveryPhase;
        /// <summary>
        /// The Working property reads and writes this field, even though it is named
        /// producingPhase.
        /// </summary>
        public Scout.WorkingPhase producingPhase;
        public Scout.StoringPhase storingPhase;
        public string profession = "Missing";

        [Newtonsoft.Json.JsonConstructor]
        private ScoutState() {
        }

        public ScoutState(int villagerId, string profession) : base(villagerId) {
            this.profession = profession;
        }
    }

}
