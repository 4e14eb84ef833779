/*
 * Runs a villager role tied to one collector building, with two pipelines: working at the
 * collector on a production and hauling its output to storage. Each pipeline has its own phase
 * enum in CollectorWorkerState, with Idle as an alias of None, and Restore resumes every pipeline
 * whose phase is set. When idle, a mandatory unload comes first, then a new production, then an
 * optional unload. Production goes to the collector, starts the production once and stays inside
 * until it reports finished. Hauling locks a good in the collector's production storage, walks
 * there, takes it and stores it at the nearest storage, and each cancellation handler hands locks
 * or goods back.
 */
using System;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Characters.Villagers
{
    public class CollectorWorker : Role
    {
        private CollectorWorkerState state;
        private Collector collector;

        protected override ActorRoleState State => state;

        public ProducingPhase Producing
        {
            get => state.producingPhase;
            private set => state.producingPhase = value;
        }

        /// <summary>
        /// Phases are compared with &lt; and &gt;, so their order must follow the steps. Idle
        /// shares the value of None.
        /// </summary>
        public enum ProducingPhase
        {
            None,
            Idle = None,
            GoingToCollector,
            Producing
        }

        public StoringPhase Storing
        {
            get => state.storingPhase;
            private set => state.storingPhase = value;
        }

        public enum StoringPhase
        {
            None,
            Idle = None,
            GoingToCollector,
            ReturningToStorage
        }

        /// <summary>
        /// Joins the collector before registering state, so the collector id is already set when
        /// the state is registered.
        /// </summary>
        public CollectorWorker(Villager villager, string profession, int collectorId, int workplaceIndex)
            : base(villager)
        {
            state = new CollectorWorkerState(villager.Id, profession);
            JoinCollector(Serviceable.BuildingsService.GetCollector(collectorId), workplaceIndex);
            Serviceable.StateService.Register(state);
        }

        public CollectorWorker(Villager villager, CollectorWorkerState state) : base(villager)
        {
            this.state = state;
        }

        private void JoinCollector(Collector collector, int workplaceIndex)
        {
            this.collector = collector;
            state.collector = collector.Id;
            collector.Join(workplaceIndex, villager);
        }

        public override void LookForNewTask()
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(IsIdle());
                Assert.IsTrue(CarriedGood.IsNone());
            }
            // Unloading the collector when it is full has priority. An optional unload runs only
            // when no production can start.
            if (collector.ShouldBeUnloaded()) { ExecuteStoringGoods().Forget(); }
            else if (collector.CanStartProduction())
            {
                ExecuteProducingGoods(collector.CreatePotentialProduction(villager)).Forget();
            }
            else if (collector.CanBeUnloaded()) { ExecuteStoringGoods().Forget(); }
        }

        public override void Restore()
        {
            base.Restore();
            collector = Serviceable.BuildingsService.GetCollector(state.collector);
            if (DebugModes.Assertions)
            {
                // A worker saved while returning to storage must have been carrying the taken
                // good.
                Assert.IsFalse(Storing == StoringPhase.ReturningToStorage && CarriedGood.IsNone());
            }
            // Each phase is checked separately, so a set Producing phase and a set Storing phase
            // each resume their own pipeline.
            if (Producing > 0) { ExecuteProducingGoods(collector.GetProductionFor(Id)).Forget(); }
            if (Storing > 0) { ExecuteStoringGoods().Forget(); }
        }

        private async UniTaskVoid ExecuteProducingGoods(CollectorProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(production, $"{this} has invalid production state");
            }
            if (DebugModes.DeepLogs) { this.Log($"{this} is going to {collector} in order to produce {production}"); }
            try
            {
                await GoToCollector(production);
                await Produce(production);
            }
            catch (OperationCanceledException)
            {
                // Tells the collector the production was interrupted, so it can clear this
                // worker's production.
                collector.ProductionBreaked(production);
                throw;
            }
        }

        private async UniTask GoToCollector(CollectorProductionState production)
        {
            // A worker already in the Producing phase is at the collector, so the walk is skipped.
            if (Producing > ProducingPhase.GoingToCollector) { return; }
            try
            {
                if (Producing == ProducingPhase.None)
                {
                    // This Assert runs whether or not DebugModes.Assertions is on.
                    Assert.IsTrue(collector.CanStartProduction(), "Can't start any production!");
                }
                Producing = ProducingPhase.GoingToCollector;
                await GoTo(collector, Token);
            }
            catch (OperationCanceledException)
            {
                if (DebugModes.DeepLogs) { this.Log($"{this} breaked going to the {collector}"); }
                throw;
            }
        }

        private async UniTask Produce(CollectorProductionState production)
        {
            this.Log($"{this} starting to produce in {collector}");
            try
            {
                PrepareForProduce(production);
                // Keeps the worker inside until the production's IsProductionFinished check
                // passes, then the collector finalizes the production.
                await GoInside(collector, production.IsProductionFinished, Token);
                collector.FinishProduction(production);
                Producing = ProducingPhase.None;
                if (DebugModes.DeepLogs) { this.Log($"{this} finished {production} at {collector}"); }
            }
            catch (OperationCanceledException)
            {
                if (DebugModes.DeepLogs) { this.Log($"{this} breaked {production} at {collector}"); }
                throw;
            }
        }

        private void PrepareForProduce(CollectorProductionState production)
        {
            // Guards against starting the production twice when a restored worker resumes in the
            // Producing phase.
            if (Producing >= ProducingPhase.Producing) { return; }
            collector.StartProduction(production);
            Producing = ProducingPhase.Producing;
        }

        private async UniTaskVoid ExecuteStoringGoods()
        {
            if (DebugModes.DeepLogs) { this.Log($"{this} is going to deliver goods from {collector} to storage"); }
            await GoToCollectorForGoods();
            await StoreCollectedGood();
            // Resets only after the good is stored, so a save taken mid-haul resumes the haul.
            Storing = StoringPhase.None;
        }

        private async UniTask GoToCollectorForGoods()
        {
            if (Storing > StoringPhase.GoingToCollector) { return; }
            try
            {
                // Locks only on a fresh start. A restored GoingToCollector worker already holds
                // the lock.
                if (Storing < StoringPhase.GoingToCollector) { LockGood(); }
                Storing = StoringPhase.GoingToCollector;
                await GoTo(collector, Token);
            }
            catch (OperationCanceledException)
            {
                // Frees the lock held under this worker's Id so the output can be hauled by
                // someone else.
                collector.ProductionStorage.Release(Id);
                throw;
            }
        }

        private void LockGood()
        {
            // Locks the first stored good in the collector's production storage, sized by this
            // worker's carrying capacity.
            collector.ProductionStorage.Lock(Id,
                                             collector.ProductionStorage.GetFirstStoredGood(GetMaxCapacity()));
        }

        private async UniTask StoreCollectedGood()
        {
            if (DebugModes.DeepLogs) { this.Log($"{this} is going to storage with {CarriedGood}"); }
            await GoToStorage();
            StoreGoods();
        }

        private async UniTask GoToStorage()
        {
            try
            {
                // Takes the locked good only once. A restored ReturningToStorage worker already
                // carries it.
                if (Storing < StoringPhase.ReturningToStorage)
                {
                    SetCarriedGood(collector.ProductionStorage.Take(Id));
                }
                Storing = StoringPhase.ReturningToStorage;
                await GoToNearestStorage(Token);
            }
            catch (OperationCanceledException)
            {
                // Cancellation returns the carried good to the collector's production storage, not
                // to the main storage.
                DisposeCarriedGoodTo(collector.ProductionStorage);
                throw;
            }
        }

        private void StoreGoods()
        {
            // The carried good goes into storage, then the hands are cleared.
            StoreWithSound(CarriedGood);
            DisposeCarriedGood();
        }

        protected override bool IsIdle()
        {
            return Producing == ProducingPhase.None && Storing == StoringPhase.None;
        }

        /// <summary>
        /// Stops the current action, whose handlers return goods and locks, before clearing the
        /// collector id.
        /// </summary>
        public void ReactToRemovedCollector()
        {
            StopCurrentAction();
            Release();
            state.collector = 0;
        }

        /// <summary>
        /// Only the phases are reset here, because the cancellation handlers have already undone
        /// locks and productions.
        /// </summary>
        public override void OnActionCancelled()
        {
            Producing = ProducingPhase.None;
            Storing = StoringPhase.None;
        }

        public override void Dispose()
        {
            CancelCurrentAsyncAction();
            LeaveFarm();
            Serviceable.StateService.Unregister(state);
        }

        private void LeaveFarm()
        {
            // Null-conditional, because the collector may not have been resolved.
            collector?.Leave(villager);
            state.collector = 0;
        }

        public override string GetState()
        {
            return JSON.ToJson(state);
        }
    }

    [Serializable]
    public class CollectorWorkerState : ActorRoleState
    {
        /// <summary>
        /// Id of the collector. Zero after the worker leaves or the collector is removed.
        /// </summary>
        public int collector;
        public CollectorWorker.ProducingPhase producingPhase;
        public CollectorWorker.StoringPhase storingPhase;
        public string profession = "Missing";

        [JsonConstructor]
        private CollectorWorkerState() { }

        public CollectorWorkerState(int villagerId, string profession) : base(villagerId)
        {
            this.profession = profession;
        }
    }
}
