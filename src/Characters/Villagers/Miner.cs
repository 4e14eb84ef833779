/*
 * Miner role bound to one mine. It alternates between mining cycles inside the mine and hauling
 * the mine's output to the nearest storage. LookForNewTask picks the task: unload first when the
 * mine should be unloaded, otherwise start a new production, otherwise unload whatever can be
 * unloaded. MinerState persists the mine id and two separate phases, so Restore can resume a
 * mining cycle, a storing trip or both. Cancelled mining is reported to the mine; a cancelled
 * storing trip releases its lock or returns the carried good to the mine. Restore must run before
 * LookForNewTask after loading, because the loading constructor leaves the mine null.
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
    public class Miner : Role
    {
        private MinerState state;
        /// <summary>
        /// Resolved from state.mine at join or Restore; it is not serialized itself.
        /// </summary>
        private Mine mine;

        protected override ActorRoleState State => state;

        public MiningPhase Mining
        {
            get { return state.miningPhase; }
            private set { state.miningPhase = value; }
        }

        public StoringPhase Storing
        {
            get { return state.storingPhase; }
            private set { state.storingPhase = value; }
        }

        public Miner(Villager villager, string profession, int mineId, int workplaceIndex)
            : base(villager)
        {
            // State is created before JoinMine because JoinMine writes the mine id into it.
            state = new MinerState(villager.Id, profession);

            JoinMine(Serviceable.BuildingsService.GetMine(mineId), workplaceIndex);

            Serviceable.StateService.Register(state);
        }

        public Miner(Villager villager, MinerState state)
            : base(villager)
        {
            // Loading constructor: the restored state already records the mine and is not
            // registered again here.
            this.state = state;
        }

        private void JoinMine(Mine mine, int workplaceIndex)
        {
            this.mine = mine;

            state.mine = mine.Id;
            mine.Join(workplaceIndex, villager);
        }

        public override void LookForNewTask()
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(mine);
                Assert.IsTrue(state.mine > 0);
            }

            // Priority order: for example, a mine that should be unloaded gets unloaded even when
            // it could also start a production.
            if (mine.ShouldBeUnloaded())
            {
                ExecuteStoring().Forget();
            }
            else if (mine.CanStartProduction())
            {
                // The production is created for this role's Id, which lets Restore find it again
                // with GetProductionFor.
                var production = mine.CreateNewProduction(Id);
                ProduceGoods(production).Forget();
            }
            else if (mine.CanBeUnloaded())
            {
                ExecuteStoring().Forget();
            }
        }

        public override void Restore()
        {
            base.Restore();
            mine = Serviceable.BuildingsService.GetMine(state.mine);

            // Mining and storing are resumed independently, so both can restart from the same
            // saved state.
            if (Mining > MiningPhase.None)
            {
                var production = mine.GetProductionFor(Id);
                ProduceGoods(production).Forget();
            }

            if (Storing > StoringPhase.None)
            {
                ExecuteStoring().Forget();
            }
        }

        private async UniTaskVoid ProduceGoods(MineProductionState production)
        {
            try
            {
                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} is going to {mine} in order to produce");
                }

                await GoToMine();
                await Mine(production);
            }
            catch (OperationCanceledException)
            {
                if (DebugModes.DeepLogs)
                {
                    this.Log($"{this} breaked production at {mine}");
                }

                // The mine is told the production broke, and the phase resets before the exception
                // is rethrown.
                mine.ProductionBreaked(production);
                Mining = MiningPhase.None;
                throw;
            }
        }

        private async UniTask GoToMine()
        {
            // A restored cycle already in Mining skips the walk.
            if (Mining > MiningPhase.GoingToMine) return;

            Mining = MiningPhase.GoingToMine;
            await GoTo(mine, Token);

        }

        private async UniTask Mine(MineProductionState production)
        {
            PrepareToMine(production);
            // Stays inside until production.IsProductionFinished reports finished, or until the
            // token cancels.
            await GoInside(mine, production.IsProductionFinished, Token);

            mine.FinishProduction(production);
            Mining = MiningPhase.None;

            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} finished producing at {mine}");
            }
        }

        private void PrepareToMine(MineProductionState production)
        {
            // Avoids a second StartProduction when a cycle is restored in the Mining phase.
            if (Mining < MiningPhase.Mining)
            {
                mine.StartProduction(production);
                Mining = MiningPhase.Mining;
            }
        }

        private async UniTaskVoid ExecuteStoring()
        {
            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} is going to deliver goods from {mine} to storage");
            }

            // The lock is taken before any await; LockGood returns early unless Storing is None,
            // so a restored trip keeps its existing lock.
            LockGood();
            await CollectGoodsFromMine();
            await StoreCollectedGood();
        }

        private async UniTask CollectGoodsFromMine()
        {
            // In ReturningToStorage the good is already carried, so collecting is skipped.
            if (Storing > StoringPhase.GoingToMine) return;

            try
            {
                Storing = StoringPhase.GoingToMine;
                await GoTo(mine, Token);

                // The good is taken only after arriving at the mine; a cancellation before this
                // only needs the lock released.
                SetCarriedGood(mine.ProductionStorage.Take(Id));
            }
            catch (OperationCanceledException)
            {
                mine.ProductionStorage.Release(Id);
                throw;
            }
        }

        private void LockGood()
        {
            if (Storing is not StoringPhase.None) return;

            // Passes the miner's max capacity to GetFirstStoredGood and locks the good it returns
            // under this Id.
            mine.ProductionStorage.Lock(Id, mine.ProductionStorage.GetFirstStoredGood(GetMaxCapacity()));
        }

        private async UniTask StoreCollectedGood()
        {
            if (DebugModes.DeepLogs)
            {
                this.Log($"{this} is going to storage with {CarriedGood}");
            }

            await GoToStorage();
            StoreGoods();
        }

        private async UniTask GoToStorage()
        {
            try
            {
                // Set before walking, so a save made during the trip resumes with the good already
                // in hand.
                Storing = StoringPhase.ReturningToStorage;
                await GoToNearestStorage(Token);
            }
            catch (OperationCanceledException)
            {
                // A cancelled trip gives the carried good back to the mine's output storage.
                DisposeCarriedGoodTo(mine.ProductionStorage);
                throw;
            }
        }

        private void StoreGoods()
        {
            StoreWithSound(CarriedGood);
            DisposeCarriedGood();
            // Storing goes back to None only after the good is stored, which makes the miner idle
            // again.
            Storing = StoringPhase.None;
        }

        public void ReactToRemovedMine()
        {
            // Stops work and releases the villager, then clears the mine id; the mine field is
            // left as it was.
            StopCurrentAction();
            Release();

            state.mine = 0;
        }

        public override void Dispose()
        {
            // Cancels first, so no task continues after the miner leaves the mine and its state is
            // unregistered.
            CancelCurrentAsyncAction();
            LeaveMine();

            Serviceable.StateService.Unregister(state);
        }

        public override void OnActionCancelled()
        {
            Mining = MiningPhase.None;
            Storing = StoringPhase.None;
        }

        private void LeaveMine()
        {
            mine?.Leave(villager);
            state.mine = 0;
        }

        protected override bool IsIdle() => Mining == MiningPhase.None && Storing == StoringPhase.None;

        public override string GetState()
        {
            return JSON.ToJson(state);
        }

        /// <summary>
        /// The phases are compared with &lt; and &gt;, so their declaration order must follow the
        /// order of the work.
        /// </summary>
        public enum MiningPhase
        {
            None,
            GoingToMine,
            Mining,
            ReturningToStorage
        }

        public enum StoringPhase
        {
            None,
            GoingToMine,
            ReturningToStorage
        }
    }

    [Serializable]
    public class MinerState : ActorRoleState
    {
        public string profession = "Missing";
        /// <summary>
        /// Id of the mine; Restore reads it to look the mine up again.
        /// </summary>
        public int mine;
        public Miner.MiningPhase miningPhase;
        public Miner.StoringPhase storingPhase;

        [JsonConstructor]
        private MinerState() { }

        public MinerState(int villagerId, string profession) : base(villagerId)
        {
            this.profession = profession;
        }
    }
}
