/*
 * Base for buildings where villagers work. Subclasses supply the worker id array, the workplace
 * models and the state, and this class manages joining, leaving, automatons, carts and idle status
 * on top of them. Each workplace slot holds a villager id or 0, and the first Automatons slots
 * count as automated, so they are never free. Each slow update recomputes idleness for the view
 * and then calls the subclass's UpdateProduction. Production rates and outputs come from the
 * effects service, and finished production is published on OnProductionFinished.
 */
using Rendania.Characters.Villagers;
using Rendania.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings {
    
    public abstract class ProductionBuilding : UpgradableBuilding {

        /// <summary>
        /// Subscribers receive each state passed to DispatchProductionFinished.
        /// </summary>
        public Subject<ProductionState> OnProductionFinished { get; } = new Subject<ProductionState>();

        /// <summary>
        /// One in-memory flag per workplace, created lazily with Workplaces.Length entries. It is
        /// separate from ProductionBuildingState.
        /// </summary>
        private bool[] reservedWorkplaces;

        public abstract string Profession { get; }
        public abstract int[] Workers { get; }
        public abstract WorkplaceModel[] Workplaces { get; }
        protected abstract ProductionBuildingView ProductionView { get; }
        public abstract ProductionBuildingState ProductionBuildingState { get; }

        protected abstract void UpdateWorkersIndicator();
        public abstract void UpdateProduction();

        public int Automatons => ProductionBuildingState.automatons;
        public bool IsIdle { get; private set; }
        public virtual BuildingStorage ProductionStorage { get; }
        public BuildingTagModel[] Tags => BuildingModel.tags;
        protected override bool ShouldShowEntrance => true;
        public virtual bool AreWorkplacesActive => true;

        protected virtual void OnWorkerJoined() { }

        protected virtual void OnWorkerLeft() { }

        protected override void RestoreBuilding() {
            base.RestoreBuilding();
            UpdateWorkersIndicator();
        }

        public void Join(int index, Villager villager) {
            if (DebugModes.Assertions) {
                Assert.IsNotNull(villager);
                Assert.IsTrue(IsWorkplaceFree(index),
                    $"{villager} is trying to join {this} at workplace {index} but it's already occupied!");
                Assert.IsFalse(Workers.Contains(villager.Id),
                    $"{villager} is trying to join {this} at workplace {index} but it's already at {Array.IndexOf(Workers, villager.Id)}!");
            }
            Log.Info($"[Work] {villager} will join {this} and on workplace {index}");
            // The slot simply takes the id. WakeUp, the indicator update and the subclass hook
            // follow in that order.
            Workers[index] = villager.Id;
            WakeUp();
            UpdateWorkersIndicator();
            OnWorkerJoined();
        }

        public void Leave(Villager villager) {
            if (DebugModes.Assertions) {
                Assert.IsNotNull(villager);
            }
            // A villager who is not in Workers gives index -1, and the array access in Leave then
            // throws.
            Log.Info($"[Work] {villager} will leave {this} and empty workplace {GetIndexOf(villager)}");
            Leave(GetIndexOf(villager));
        }

        private void Leave(int index) {
            if (DebugModes.Assertions) {
                Assert.IsFalse(IsWorkplaceFree(index),
                    $"Trying to leave {this} from workplace {index} but it's already empty!");
            }
            Workers[index] = 0;
            UpdateWorkersIndicator();
            OnWorkerLeft();
        }

        public bool IsWorkplaceFree(int index) {
            // Automated slots are never free, even when their id is 0.
            return Workers[index] == 0 && !IsWorkplaceAutomated(index);
        }

        public int CountWorkers() {
            // Counts only slots that hold a positive id, so automatons themselves add nothing.
            return Workers.Sum(w => w > 0 ? 1 : 0);
        }

        public int GetIndexOf(Villager villager) {
            if (DebugModes.Assertions) {
                Assert.IsNotNull(villager);
                Assert.IsTrue(Workers.Contains(villager.Id), $"{this} does not have {villager} as a worker!");
            }
            return Array.IndexOf(Workers, villager.Id);
        }

        public int GetIndexOf(int villagerId) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(villagerId > 0);
                Assert.IsTrue(Workers.Contains(villagerId), $"{this} does not have {villagerId} as a worker!");
            }
            return Array.IndexOf(Workers, villagerId);
        }

        public int GetIndexOf(WorkplaceModel workplace) {
            if (DebugModes.Assertions) {
                Assert.IsNotNull(workplace);
                Assert.IsTrue(Workplaces.Contains(workplace), $"{this} does not have {workplace} workplace!");
            }
            return Array.IndexOf(Workplaces, workplace);
        }

        protected virtual bool IsBuildingIdle() {
            // Idle needs at least one worker, so an empty building is not idle, even though
            // AllWorkersIdling returns true for it.
            return CountWorkers() > 0 && AllWorkersIdling();
        }

        public bool AllWorkersIdling() {
            foreach (var worker in Workers) {
                // Ids that VillagersService does not report as alive are skipped, so they never
                // make the building busy.
                if (worker > 0
                    && GameMB.VillagersService.IsAlive(worker)
                    && GameMB.VillagersService.GetVillager(worker).IsWorking()) {
                    return false;
                }
            }
            return true;
        }

        protected override void OnSlowUpdate() {
            // Idle status is refreshed first, so UpdateProduction sees the IsIdle value just
            // computed.
            UpdateIdleStatus();
            UpdateProduction();
        }

        private void UpdateIdleStatus() {
            IsIdle = IsBuildingIdle();
            ProductionView.ShowIdleStatus(IsIdle);
        }

        protected float GetProductionRate() {
            // Passes a null recipe; the overload below passes the model looked up by recipe name.
            return GameMB.EffectsService.GetBuildingProductionRate(this, null);
        }

        protected float GetProductionRate(string recipe) {
            return GameMB.EffectsService.GetBuildingProductionRate(this, MB.Settings.GetRecipe(recipe));
        }

        protected Good GetProduction(Good baseProduction, RecipeModel recipe, bool isExtra = false) {
            return GameMB.EffectsService.GetProduction(this, baseProduction, recipe, isExtra);
        }

        protected int GetProductionMultiplier(Villager villager, float extraChance = 0f) {
            return GameMB.EffectsService.GetProductionMultiplier(this, villager, extraChance);
        }

        protected void DispatchProductionFinished(ProductionState production) {
            OnProductionFinished.OnNext(production);
        }

        public bool HasStoredGoods() {
            // True when the storage's goods sum to more than zero.
            return ProductionStorage.Goods.Sum() > 0;
        }

        public bool ShouldBeUnloaded() {
            return ProductionStorage.ShouldBeUnloaded();
        }

        public bool CanBeUnloaded() {
            return ProductionStorage.CanUnloadBeRequested();
        }

        public void AddCart(int id) {
            if (DebugModes.Assertions) {
                Assert.IsFalse(HasStorageCart(id), $"Storage cart {id} is trying to join {this} but it's already there!");
            }
            // Cart ids are stored in the production state, and a duplicate id is caught only by
            // the assertion.
            ProductionBuildingState.carts.Add(id);
        }

        public void RemoveCart(int id) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(HasStorageCart(id), $"Storage cart {id} is trying to leave {this} but it's not there!");
            }
            ProductionBuildingState.carts.Remove(id);
        }

        public void ClearCarts() {
            var carts = ProductionBuildingState.carts;
            // Walks the list backwards, which keeps the remaining indices valid if entries are
            // removed during the loop. Ids that are not alive are skipped and stay in the list.
            for (var i = carts.Count - 1; i >= 0; i--) {
                if (GameMB.CartsService.IsAlive(carts[i])) {
                    GameMB.CartsService.GetCart(carts[i]).Die(true, 25f, null);
                }
            }
        }

        private bool HasStorageCart(int id) {
            return ProductionBuildingState.carts.Contains(id);
        }

        public bool IsWorkplaceReserved(int index) {
            EnsureReservedWorkplaces();
            return reservedWorkplaces[index];
        }

        public void ReserveWorkplace(int index) {
            EnsureReservedWorkplaces();
            reservedWorkplaces[index] = true;
        }

        public void FreeReservedWorkplace(int index) {
            EnsureReservedWorkplaces();
            reservedWorkplaces[index] = false;
        }

        private void EnsureReservedWorkplaces() {
            if (reservedWorkplaces == null) {
                reservedWorkplaces = new bool[Workplaces.Length];
            }
        }

        public bool IsWorkplaceAutomated(int index) {
            // Slots 0 to Automatons-1 are automated; for example, with 2 automatons, slots 0 and 1
            // are.
            return index < Automatons;
        }

        public void AddAutomaton() {
            // The next slot to automate is index Automatons. If it is not free, the villager in it
            // is released from the profession first. That index must lie within Workers.
            if (!IsWorkplaceFree(Automatons)) {
                GameMB.VillagersService.ReleaseFromProfession(
                    GameMB.VillagersService.GetVillager(Workers[Automatons]), true);
            }
            ProductionBuildingState.automatons++;
            UpdateWorkersIndicator();
        }

        public override bool CanSleep() {
            // True when the base allows sleeping or the worker array has any slots.
            return base.CanSleep() || Workers.Length != 0;
        }

        protected override void OnSleepStart() {
            // Falling asleep releases every worker, then refreshes the indicator.
            UnassaignAllWorkers();
            UpdateWorkersIndicator();
        }

        protected override void OnSleepEnd() {
            UpdateWorkersIndicator();
        }

        protected void UnassaignAllWorkers() {
            for (var i = 0; i < Workers.Length; i++) {
                // Only ids that the villagers service reports as alive are released.
                if (GameMB.VillagersService.IsAlive(Workers[i])) {
                    GameMB.VillagersService.ReleaseFromProfession(
                        GameMB.VillagersService.GetVillager(Workers[i]), true);
                }
            }
        }
    }
}
