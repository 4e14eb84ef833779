/*
 * Runs a villager role tied to one institution that keeps the institution supplied with ingredient
 * goods from storage. When idle, it picks the active need the institution holds least of, provided
 * the institution can store it and storage has it, then locks it, walks to storage, takes it and
 * carries it to the institution. The DeliveryPhase saved in ClerkState lets Restore resume
 * mid-trip, skipping the lock and the take once they are done. Cancellation releases the lock or
 * puts the carried good back into storage. Dispose leaves the institution and unregisters the
 * state.
 */
using System;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Characters.Villagers
{
    public class Clerk : Role
    {
        private ClerkState state;
        private Institution institution;

        protected override ActorRoleState State => state;

        public DeliveryPhase Delivery
        {
            get => state.deliveryPhase;
            private set => state.deliveryPhase = value;
        }

        public enum DeliveryPhase
        {
            None,
            GoingToStorage,
            GoingToInstitution,
            Delivering
        }

        /// <summary>
        /// Builds a fresh role, registers new state and claims the given workplace slot. The other
        /// constructor adopts loaded state, and Restore later resolves the institution from its
        /// saved id.
        /// </summary>
        public Clerk(Villager villager, string profession, int institutionId, int workplaceIndex) : base(villager)
        {
            state = new ClerkState(villager.Id, profession);
            Serviceable.StateService.Register(state);
            JoinInstitution(Serviceable.BuildingsService.GetInstitution(institutionId), workplaceIndex);
        }

        public Clerk(Villager villager, ClerkState state) : base(villager)
        {
            this.state = state;
        }

        private void JoinInstitution(Institution institution, int workplaceIndex)
        {
            this.institution = institution;
            state.institution = institution.Id;
            // The institution is told which villager occupies the workplace slot.
            institution.Join(workplaceIndex, villager);
        }

        public override void LookForNewTask()
        {
            if (DebugModes.Assertions) { Assert.IsTrue(IsIdle()); }
            // Checks first so that GetBestGoodToObtain always finds some need and never falls back
            // to its default good.
            if (!CanAnyIngredientBeDelivered()) { return; }

            ExecuteDelivery(GetBestGoodToObtain()).Forget();
        }

        public override void Restore()
        {
            base.Restore();
            institution = Serviceable.BuildingsService.GetInstitution(state.institution);
            // A phase above None means a trip was saved in progress, and ExecuteDelivery resumes
            // it with the restored good.
            if (Delivery > 0) { ExecuteDelivery(RestoreGood()).Forget(); }
        }

        private Good RestoreGood()
        {
            // From GoingToInstitution on, the good is already in hand. Before that, it is still
            // locked in storage under this clerk's Id.
            return Delivery >= DeliveryPhase.GoingToInstitution ? CarriedGood : GetStorage().PeekLock(Id);
        }

        private async UniTaskVoid ExecuteDelivery(Good good)
        {
            if (DebugModes.Assertions) { Assert.IsFalse(good.IsNone(), $"{this} is trying to deliver none as good"); }
            await CollectRequiredGoods(good);
            await DeliverToInstitution(good);
        }

        private async UniTask CollectRequiredGoods(Good good)
        {
            // A restored clerk already carrying the good skips the storage leg entirely.
            if (Delivery > DeliveryPhase.GoingToStorage) { return; }
            if (DebugModes.DeepLogs) { this.Log($"{this} is going to storage for {good} to produce in {institution}"); }
            try
            {
                // Locks only on a fresh start. A restored GoingToStorage clerk already holds its
                // lock.
                if (Delivery < DeliveryPhase.GoingToStorage) { LockGood(good); }
                Delivery = DeliveryPhase.GoingToStorage;
                await GoToNearestStorage(Token);
                if (DebugModes.DeepLogs) { this.Log($"{this} obtained {good} for  {institution}"); }
            }
            catch (OperationCanceledException)
            {
                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} breaked going to storage for {good} to produce in {institution}");
                }
                // Gives up the storage lock so the good can be claimed by others.
                ReleaseGood();
                throw;
            }
        }

        private async UniTask DeliverToInstitution(Good good)
        {
            if (DebugModes.DeepLogs) { this.Log($"{this} is going to {institution} with {good}"); }
            try
            {
                // Takes the locked good only when arriving from the storage leg. A restored
                // GoingToInstitution clerk keeps the good it carried.
                if (Delivery < DeliveryPhase.GoingToInstitution) { SetCarriedGood(GetStorage().Take(Id)); }
                Delivery = DeliveryPhase.GoingToInstitution;
                await GoTo(institution, Token);
                institution.Store(good);
                DisposeCarriedGood();
                // Resets the phase directly, which marks the clerk idle for its next
                // LookForNewTask.
                Delivery = DeliveryPhase.None;
            }
            catch (OperationCanceledException)
            {
                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} breaked while going to {institution} with {good}");
                }
                // Returns the undelivered good to storage and clears the hands, so nothing is lost
                // on cancellation.
                GetStorage().Store(good);
                DisposeCarriedGood();
                throw;
            }
        }

        private bool CanAnyIngredientBeDelivered()
        {
            // Applies the same three checks as GetBestGoodToObtain and answers only whether any
            // need passes them.
            foreach (var need in institution.needsCache.Values)
            {
                if (need.isActive
                    && institution.CanStoreIngredient(need.good.name)
                    && GetStorage().IsAvailable(need.good))
                {
                    return true;
                }
            }
            return false;
        }

        private Good GetBestGoodToObtain()
        {
            // Example: active needs A with 4 stored and B with 1 stored, both storable and in
            // stock, choose B. On a tie the earlier need is kept, because the comparison is
            // strict.
            int lowestAmount = int.MaxValue;
            Good best = default;
            foreach (var need in institution.needsCache.Values)
            {
                if (!need.isActive) { continue; }
                int amount = institution.storage.GetAmount(need.good.name);
                if (institution.CanStoreIngredient(need.good.name)
                    && GetStorage().IsAvailable(need.good)
                    && amount < lowestAmount)
                {
                    best = need.good;
                    lowestAmount = amount;
                }
            }
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(institution.GetMaxAmountToStore(best.name) > 0,
                              $"{this} is trying to store {best.name} but there is no more place for it!");
            }
            // The trip amount is limited by what the institution can still store.
            return new Good(best.name, GetMaxAmountOf(best, institution.GetMaxAmountToStore(best.name)));
        }

        public void ReactToRemovedInstitution()
        {
            // Stops the current trip, whose handlers return goods, before clearing the institution
            // id.
            StopCurrentAction();
            Release();
            state.institution = 0;
        }

        public override void Dispose()
        {
            CancelCurrentAsyncAction();
            LeaveInstitution();
            Serviceable.StateService.Unregister(state);
        }

        /// <summary>
        /// Only the phase is reset. The cancellation handlers have already returned goods and
        /// locks.
        /// </summary>
        public override void OnActionCancelled()
        {
            Delivery = DeliveryPhase.None;
        }

        private void LeaveInstitution()
        {
            // Null-conditional, because a clerk whose institution was never resolved has nothing
            // to leave.
            institution?.Leave(villager);
            state.institution = 0;
        }

        protected override bool IsIdle()
        {
            return Delivery == DeliveryPhase.None;
        }

        public override string GetState()
        {
            return JSON.ToJson(state);
        }
    }

    [Serializable]
    public class ClerkState : ActorRoleState
    {
        /// <summary>
        /// Id of the institution. Zero after the clerk leaves it or it is removed.
        /// </summary>
        public int institution;
        public Clerk.DeliveryPhase deliveryPhase;
        /// <summary>
        /// Defaults to "Missing" when the loaded state has no profession.
        /// </summary>
        public string profession = "Missing";

        [JsonConstructor]
        private ClerkState() { }

        public ClerkState(int villagerId, string profession) : base(villagerId)
        {
            this.profession = profession;
        }
    }
}
