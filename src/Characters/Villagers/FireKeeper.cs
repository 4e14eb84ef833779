/*
 * Keeps a hearth supplied with fuel. When any fuel is stored and the hearth's remaining burn time
 * falls below its request threshold, the villager reserves the highest-priority burnable fuel,
 * walks to the nearest storage, takes it and carries it to the hearth. Progress is a single
 * DeliveryPhase kept in a serializable FireKeeperState, so Restore can resume the chain and each
 * leg skips what is already done. During a delivery the hearth's IsRemoved stream is watched, and
 * the task is abandoned if the hearth is removed.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Services;
using UniRx;
using UnityEngine;
using static Rendania.Services.Serviceable;

namespace Rendania.Characters.Villagers
{
    public class FireKeeper : Role
    {
        public enum DeliveryPhase
        {
            None,
            GoingToStorage,
            GoingToBuilding
        }

        public FireKeeperState state = null;

        private IDisposable buildingRemovedEvent = null;

        private Hearth hearth = null;


        protected override ActorRoleState State => state;

        private DeliveryPhase Delivery
        {
            get => state.deliveryPhase;
            set => state.deliveryPhase = value;
        }


        /// <summary>
        /// The state is created before JoinHearth, which writes the hearth id into it.
        /// </summary>
        public FireKeeper(
            Villager villager,
            int hearthId,
            int workplaceIndex) : base(villager)
        {
            this.state = new FireKeeperState(villager.Id);
            JoinHearth(BuildingsService.GetHearth(hearthId), workplaceIndex);
            StateService.Register(state);
        }

        /// <summary>
        /// Used when loading; the hearth is resolved later in Restore.
        /// </summary>
        public FireKeeper(
            Villager villager,
            FireKeeperState state) : base(villager)
        {
            this.state = state;
        }


        #region Utilities

        private void JoinHearth(Hearth hearth, int workplaceIndex)
        {
            this.hearth = hearth;
            state.hearth = hearth.Id;
            hearth.Join(workplaceIndex, villager);
        }

        #endregion


        #region Tasks

        public override void LookForNewTask()
        {
            //if there are no items to deliver cancel execution
            if (!GoodsService.IsAnyFuelStored())
            {
                return;
            }

            if (!ShouldDeliverFuel())
            {
                return;
            }

            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} found new delivery task to bring fuel to {hearth}");
            }

            // Order matters: the removal watch and the fuel reservation must exist before the
            // chain starts, because its cancellation handlers release them.
            WatchForBuildingRemoval(hearth);
            PrepareGood();
            ExecuteDelivery().Forget();
        }

        private bool ShouldDeliverFuel()
        {
            return hearth.state.burningTimeLeft < hearth.model.minBurningTimeToRequestFuel;
        }

        public override void Restore()
        {
            base.Restore();
            hearth = BuildingsService.GetHearth(state.hearth);

            if (Delivery == DeliveryPhase.None)
            {
                return;
            }

            WatchForBuildingRemoval(hearth);
            ExecuteDelivery().Forget();
        }

        /// <summary>
        /// Cancellation inside either leg undoes that leg's effects. FinishTask runs only after a
        /// completed delivery.
        /// </summary>
        public async UniTaskVoid ExecuteDelivery()
        {
            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} starting delivery task to bring fuel to {hearth}");
            }

            await GoToStorage();
            TakeFuel();
            await GoToHearth();
            DeliverItem();
            FinishTask();
        }

        private void DeliverItem()
        {
            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} delivered {CarriedGood} to {hearth}");
            }

            hearth.DeliverFuel(CarriedGood);
            DisposeCarriedGood();
        }

        /// <summary>
        /// Skipped once the farmer is heading to the hearth, so a restore does not take the fuel
        /// twice. It takes what PrepareGood reserved under this role's Id.
        /// </summary>
        private void TakeFuel()
        {
            if (Delivery > DeliveryPhase.GoingToStorage)
            {
                return;
            }

            SetCarriedGood(GetStorage().Take(Id));

            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} obtained {CarriedGood} for {hearth}");
            }
        }

        private async UniTask GoToHearth()
        {
            if (Delivery > DeliveryPhase.GoingToBuilding)
            {
                return;
            }

            try
            {
                Delivery = DeliveryPhase.GoingToBuilding;
                await GoTo(hearth, Token);
            }
            catch (OperationCanceledException)
            {
                // If cancelled on the way to the hearth, the carried fuel is returned to storage.
                DisposeCarriedGoodToStorage();
                throw;
            }
        }


        private async UniTask GoToStorage()
        {
            if (Delivery > DeliveryPhase.GoingToStorage)
            {
                return;
            }

            try
            {
                Delivery = DeliveryPhase.GoingToStorage;
                await GoToNearestStorage(Token);
            }
            catch (OperationCanceledException)
            {
                // If cancelled before the pickup, the reservation is released.
                ReleaseGood();
                throw;
            }
        }


        private void PrepareGood()
        {
            LockGood(FindBestPossibleFuel());
        }

        /// <summary>
        /// Checks fuels from highest to lowest hearth priority and picks the first one that can be
        /// burned and has at least one unit available. It throws if none qualify, which the
        /// stored-fuel check in LookForNewTask does not fully rule out.
        /// </summary>
        private Good FindBestPossibleFuel()
        {
            foreach (GoodModel fuelModel in GoodsService.Fuels
                                                        .OrderByDescending(g => HearthService.GetPriority(g.Name)))
            {
                if (HearthService.CanBeBurned(fuelModel.Name) && GetStorage().IsAvailable(fuelModel.Name, 1))
                {
                    return new Good(fuelModel.Name, GetAmountFuelToCarry(fuelModel));
                }
            }

            throw new Exception($"No fuel to complete deliver to {hearth}!");
        }

        /// <summary>
        /// Carries enough fuel to cover the burned time, with at least one unit. For example, a
        /// burned time of 25 and a burning time of 10 gives floor(2.5) = 2, while 5 and 10 gives 0,
        /// which is raised to 1. GetMaxAmountOf then caps the amount.
        /// </summary>
        private int GetAmountFuelToCarry(GoodModel fuelModel)
        {
            int amountNeeded = Mathf.Max(1, Mathf.FloorToInt(hearth.GetBurnedTime() / fuelModel.burningTime));
            return GetMaxAmountOf(new Good(fuelModel.Name, amountNeeded), amountNeeded);
        }

        private void FinishTask()
        {
            StopWatchingForBuildingRemoval();
            Delivery = DeliveryPhase.None;
        }

        #endregion


        #region Events reactions

        /// <summary>
        /// Cancels running work first, then leaves the hearth, stops watching it and unregisters
        /// the state.
        /// </summary>
        public override void Dispose()
        {
            CancelCurrentAsyncAction();
            LeaveMine();
            FinishTask();
            StateService.Unregister(state);
        }

        public override void OnActionCancelled()
        {
            Delivery = DeliveryPhase.None;
            StopWatchingForBuildingRemoval();
        }

        /// <summary>
        /// Abandons only the current delivery; the villager keeps the role.
        /// </summary>
        private void ReactToDestroyedTargetBuilding()
        {
            StopCurrentAction();
            FinishTask();
        }

        /// <summary>
        /// Used when the hearth is destroyed: it also releases the role.
        /// </summary>
        public void ReactToDestroyedHearth()
        {
            StopCurrentAction();
            FinishTask();
            Release();
        }

        #endregion


        #region Clean up

        private void LeaveMine()
        {
            hearth.Leave(villager);
        }

        #endregion


        #region Events utilities

        private void WatchForBuildingRemoval(Building building)
        {
            // Fires only when IsRemoved turns true. AddTo(villager) also ties the subscription's
            // lifetime to the villager.
            buildingRemovedEvent = building.IsRemoved
                                           .Where(v => v)
                                           .Subscribe(
                                               value => { ReactToDestroyedTargetBuilding(); })
                                           .AddTo(villager);
        }

        private void StopWatchingForBuildingRemoval()
        {
            buildingRemovedEvent?.Dispose();
            buildingRemovedEvent = null;
        }

        #endregion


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
    public class FireKeeperState : ActorRoleState
    {
        /// <summary>
        /// Id of the hearth; 0 means none.
        /// </summary>
        public int hearth = 0;
        public FireKeeper.DeliveryPhase deliveryPhase = FireKeeper.DeliveryPhase.None;

        [Newtonsoft.Json.JsonConstructor]
        FireKeeperState()
        {
        }

        public FireKeeperState(int villagerId) : base(villagerId)
        {
        }
    }
}
