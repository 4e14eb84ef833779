/*
 * Runs one villager's work at a single rain catcher. The villager takes a workplace slot, and
 * whenever it is idle and the catcher allows it, walks there and stays inside until the production
 * finishes. ExecuteProducingGoods calls GoToRainCatcher and then Produce. Each step reads the
 * saved phase and skips itself once the phase has passed it, so Restore can pick up a saved run at
 * the same step. If either step is cancelled, the catcher is told the production broke so it can
 * free the place it locked.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Services;
using static Rendania.Services.Serviceable;
using UnityEngine.Assertions;

namespace Rendania.Characters.Villagers
{
    public class RainCatcherWorker : Role
    {
        /// <summary>
        /// The phase and the catcher id live in this serializable state, registered with
        /// StateService, and Producing writes straight into it, so each phase change is part of
        /// what gets saved.
        /// </summary>
        private RainCatcherWorkerState state;
        protected override ActorRoleState State => state;

        private RainCatcher rainCatcher;
        public RainCatcherWorker.ProducingPhase Producing
        {
            get => state.producingPhase;
            private set => state.producingPhase = value;
        }
        
        /// <summary>
        /// Constructor for a new hire: creates fresh state, joins the catcher at the given slot and
        /// registers the state.
        /// </summary>
        public RainCatcherWorker(Villager villager, string profession, int rainCatcherId, int workplaceIndex) :
            base(villager)
        {
            state = new RainCatcherWorkerState(villager.Id, profession);
            JoinRainCatcher(BuildingsService.GetRainCatcher(rainCatcherId), workplaceIndex);
            StateService.Register(state);
        }
        
        /// <summary>
        /// Constructor for loading: reuses the saved state and leaves rainCatcher null until
        /// Restore resolves it from state.rainCatcher.
        /// </summary>
        public RainCatcherWorker(Villager villager, RainCatcherWorkerState state) : base(villager)
        {
            this.state = state;
        }

        /// <summary>
        /// Both the reference and the id are kept, because only the id is stored in the serialized
        /// state.
        /// </summary>
        private void JoinRainCatcher(RainCatcher rainCatcher, int workplaceIndex)
        {
            this.rainCatcher = rainCatcher;
            state.rainCatcher = rainCatcher.Id;
            rainCatcher.Join(workplaceIndex, villager);
        }

        public override void LookForNewTask()
        {
            if (DebugModes.Assertions) {
                Assert.IsTrue(IsIdle());
                Assert.IsTrue(CarriedGood.IsNone());            
            }
            
            // When the catcher cannot start production, nothing happens and the role stays idle.
            if (rainCatcher.CanStartProduction())
            {
                ExecuteProducingGoods(rainCatcher.CreatePotentialProduction(villager)).Forget();
            }
        }

        public override void Restore()
        {
            base.Restore();
            rainCatcher = BuildingsService.GetRainCatcher(state.rainCatcher);

            // A phase above 0 means the save happened mid-run, so the existing production is
            // fetched by this role's Id instead of creating a new one.
            if (Producing > 0) {
                ExecuteProducingGoods(rainCatcher.GetProductionFor(Id)).Forget();
            }
        }
        
        private async UniTaskVoid ExecuteProducingGoods(RainCatcherProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(production,
                    $"{this} has invalid production state");
            }
                
            if (DebugModes.DeepLogs) {
                this.Log(
                    $"{this} is going to {rainCatcher} in order to produce {production}");
            }
            
            // Cancellation from either step arrives here after that step's own logging, and the
            // rethrow lets it keep propagating.
            try {
                await GoToRainCatcher(production);
                await Produce(production);
            }
            catch (OperationCanceledException) {
                // if got cancelled in process we must return place we locked
                rainCatcher.ProductionBreaked(production);
                throw;
            }
        }

        private async UniTask GoToRainCatcher(RainCatcherProductionState production)
        {
            // already producing somewhere
            if (Producing > ProducingPhase.GoingToRainCatcher) {
                return;
            }

            try {
                // The check runs only on a fresh start; a run resumed at GoingToRainCatcher skips
                // it.
                if (Producing == ProducingPhase.None ) {
                    Assert.IsTrue(rainCatcher.CanStartProduction(),
                        "Can't start any production!");
                }
                
                // The phase is set before the walk starts, so a save taken during the walk resumes
                // walking.
                Producing = ProducingPhase.GoingToRainCatcher;
                await GoTo(rainCatcher, Token);
            }
            catch (OperationCanceledException) {
                if (DebugModes.DeepLogs) {
                    this.Log($"{this} breaked going to the {rainCatcher}");
                }

                throw;
            }
        }

        private async UniTask Produce(RainCatcherProductionState production)
        {
            this.Log($"{this} starting to produce in {rainCatcher}");
            try {
                PrepareForProduce(production);
                // GoInside is given production.IsProductionFinished, and FinishProduction runs
                // only after that await completes without cancellation.
                await GoInside(rainCatcher, production.IsProductionFinished, Token);
                rainCatcher.FinishProduction(production);
                // Returning to None makes IsIdle true again, so LookForNewTask can start the next
                // production.
                Producing = ProducingPhase.None;
                if (DebugModes.DeepLogs) {
                    this.Log($"{this} finished {production} at {rainCatcher}");
                }
            }
            catch (OperationCanceledException) {
                if (DebugModes.DeepLogs) {
                    this.Log(
                        $"{this} breaked {production} at {rainCatcher}");
                }
                
                throw;
            }
        }

        private void PrepareForProduce(RainCatcherProductionState production)
        {
            // On resume in the Producing phase, StartProduction is not called a second time for
            // the same production.
            if (Producing >= ProducingPhase.Producing) {
                return;
            }

            rainCatcher.StartProduction(production);
            
            Producing = ProducingPhase.Producing;
        }

        protected override bool IsIdle() =>
            Producing == ProducingPhase.None;

        /// <summary>
        /// Stops the current action, hands the villager back through Release, and clears the saved
        /// catcher id.
        /// </summary>
        public void ReactToRemovedRainCatcher()
        {
            StopCurrentAction();
            Release();
            state.rainCatcher = 0;
        }

        public override void OnActionCancelled()
        {
            Producing = ProducingPhase.None;
        }

        /// <summary>
        /// Cancels the running action first, then leaves the catcher and unregisters the state.
        /// </summary>
        public override void Dispose()
        {
            CancelCurrentAsyncAction();
            LeaveFarm();
            StateService.Unregister(state);
        }
        
        private void LeaveFarm()
        {
            // The null-conditional covers a loaded role whose Restore has not yet resolved the
            // catcher.
            rainCatcher?.Leave(villager);
            state.rainCatcher = 0;
        }

        public override string GetState() =>
            JSON.ToJson(state);
        
        /// <summary>
        /// Phases are compared with &lt; and &gt;, so they must stay in the order they happen;
        /// Idling aliases None (0), which the "&gt; 0" checks rely on.
        /// </summary>
        public enum ProducingPhase
        {
            None,
            Idling = None,
            GoingToRainCatcher,
            Producing
        }
    }

    [Serializable]
    public class RainCatcherWorkerState : ActorRoleState
    {
        public int rainCatcher;
        public RainCatcherWorker.ProducingPhase producingPhase;
        /// <summary>
        /// When deserialized data has no profession, the "Missing" initializer value stays.
        /// </summary>
        public string profession = "Missing";

        /// <summary>
        /// Newtonsoft uses this private constructor, so loading does not go through
        /// base(villagerId).
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private RainCatcherWorkerState() {
        }

        public RainCatcherWorkerState(int villagerId, string profession) : base(villagerId) {
            this.profession = profession;
        }
    }
}
