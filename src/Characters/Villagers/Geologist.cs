/*
 * Geologist role that binds a villager to one extractor and runs production cycles there: walk to
 * the extractor, start the production, stay inside until it reports finished, then finish it.
 * GeologistState holds the extractor id and the current ProducingPhase and is registered with the
 * state service, so Restore can fetch the extractor again and resume an interrupted cycle. The
 * phase checks skip steps that are already done. On cancellation the phase goes back to None and
 * the extractor is told the production broke. The loading constructor leaves the extractor null,
 * so Restore must run before LookForNewTask.
 */
using UnityEngine.Assertions;
using System.Linq;
using System;
using UnityEngine;
using Rendania.Model;
using Rendania.Buildings;
using Cysharp.Threading.Tasks;
using Rendania.Services;
using Newtonsoft.Json;

namespace Rendania.Characters.Villagers
{
    public class Geologist : Role
    {
        /// <summary>
        /// Holds all persisted data for this role; the phase properties read and write through it
        /// so progress survives save and load.
        /// </summary>
        private GeologistState state;
        /// <summary>
        /// Runtime reference resolved from state.extractor; it is not serialized and stays null
        /// after the loading constructor until Restore runs.
        /// </summary>
        private Extractor extractor;

        protected override ActorRoleState State => state;

        public ProducingPhase Producing
        {
            get { return state.maintainingPhase; }
            private set { state.maintainingPhase = value; }
        }

        public Geologist(Villager villager, string profession, int extractorId, int workplaceIndex)
            : base(villager)
        {
            // State is created before JoinExtractor because JoinExtractor writes the extractor id
            // into it.
            state = new GeologistState(villager.Id, profession);

            JoinExtractor(Serviceable.BuildingsService.GetExtractor(extractorId), workplaceIndex);

            // Registration comes after joining, so the registered state already carries the
            // extractor id.
            Serviceable.StateService.Register(state);
        }

        public Geologist(Villager villager, GeologistState state)
            : base(villager)
        {
            // Used when loading a save; it neither joins the extractor nor registers, since the
            // restored state already holds that data.
            this.state = state;
        }

        private void JoinExtractor(Extractor extractor, int workplaceIndex)
        {
            this.extractor = extractor;

            // The id is what Restore uses to look the extractor up again.
            state.extractor = extractor.Id;
            extractor.Join(workplaceIndex, villager);
        }

        public override void LookForNewTask()
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(extractor);
                Assert.IsTrue(state.extractor > 0);
            }

            if (extractor.CanStartProduction())
            {
                var production = extractor.CreatePotentialProduction(villager);
                // Runs without awaiting, so LookForNewTask returns at once while the cycle
                // continues asynchronously.
                ExecuteProducingGoods(production).Forget();
            }
        }

        public override void Restore()
        {
            base.Restore();
            extractor = Serviceable.BuildingsService.GetExtractor(state.extractor);

            // Only a cycle saved in GoingToExtractor or Producing is resumed; GetProductionFor
            // finds the production by this role's Id.
            if (Producing > ProducingPhase.None)
            {
                var production = extractor.GetProductionFor(Id);
                ExecuteProducingGoods(production).Forget();
            }
        }

        private async UniTaskVoid ExecuteProducingGoods(ExtractorProductionState production)
        {
            try
            {
                if (DebugModes.Assertions)
                {
                    Assert.IsNotNull(production, $"{this} has invalid production state");
                }

                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} is going to {extractor} in order to produce production");
                }

                await GoToExtractor();
                await Produce(production);
            }
            catch (OperationCanceledException)
            {
                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} breaked production at {extractor}");
                }

                // Reset the phase and report the break before rethrowing, so the extractor does
                // not keep a production that nobody is working on.
                Producing = ProducingPhase.None;
                extractor.ProductionBreaked(production);
                throw;
            }
        }

        private async UniTask GoToExtractor()
        {
            // Skips the walk when a restored cycle is already in Producing, for example Producing
            // (2) > GoingToExtractor (1).
            if (Producing > ProducingPhase.GoingToExtractor) return;

            Producing = ProducingPhase.GoingToExtractor;
            await GoTo(extractor, Token);
        }

        private async UniTask Produce(ExtractorProductionState production)
        {
            this.Log($"{this} starting to produce in {extractor}");
            try
            {
                PrepareForProduce(production);
                // Passes production.IsProductionFinished as the condition for the stay inside; a
                // cancellation here reaches both catch blocks.
                await GoInside(extractor, production.IsProductionFinished, Token);

                // Production is finished on the extractor before the phase goes back to None,
                // which makes the role idle again.
                extractor.FinishProduction(production);
                Producing = ProducingPhase.None;

                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} finished {production} at {extractor}");
                }
            }
            catch (OperationCanceledException)
            {
                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} breaked {production} at {extractor}");
                }
                throw;
            }
        }

        private void PrepareForProduce(ExtractorProductionState production)
        {
            // Guards against calling StartProduction a second time when a restored cycle is
            // already in Producing.
            if (Producing >= ProducingPhase.Producing) return;

            extractor.StartProduction(production);
            Producing = ProducingPhase.Producing;
        }

        public void ReactToRemovedExtractor()
        {
            // Stops the running action, then releases the villager; only the id is cleared, and
            // the extractor field keeps its old reference.
            StopCurrentAction();
            Release();

            state.extractor = 0;
        }

        public override void Dispose()
        {
            // Cancels the async work first, so no cycle runs on after the villager has left the
            // extractor and the state is unregistered.
            CancelCurrentAsyncAction();
            LeaveExtractor();

            Serviceable.StateService.Unregister(state);
        }

        public override void OnActionCancelled()
        {
            Producing = ProducingPhase.None;
        }

        private void LeaveExtractor()
        {
            extractor?.Leave(villager);
            state.extractor = 0;
        }

        protected override bool IsIdle() => Producing == ProducingPhase.None;

        public override string GetState()
        {
            return JSON.ToJson(state);
        }

        /// <summary>
        /// The phases are compared with &lt; and &gt;, so their declaration order is the order of
        /// the cycle; NotProducing is another name for None.
        /// </summary>
        public enum ProducingPhase
        {
            None,
            NotProducing = None,
            GoingToExtractor,
            Producing
        }
    }

    [Serializable]
    public class GeologistState : ActorRoleState
    {
        public string profession = "Missing";
        public int extractor;
        public Geologist.ProducingPhase maintainingPhase;

        /// <summary>
        /// Parameterless constructor that Newtonsoft.Json uses; field initializers still run, so a
        /// missing profession stays "Missing".
        /// </summary>
        [JsonConstructor]
        private GeologistState() { }

        public GeologistState(int villagerId, string profession) : base(villagerId)
        {
            this.profession = profession;
        }
    }
}
