/*
 * Tracks resource deposits on the map by field, and which of them are available to gather, grouped
 * by good name. Deposits are placed on the grid when registered. They become available at once if
 * their state says so, or later when the glade holding them is revealed. Unregistering raises a
 * removal event first, then clears the deposit from the grid, the world state and both lookups. At
 * load it also builds a table listing, for each deposit model, the gatherer hut models that can
 * collect from it.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Model.State;
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;

namespace Rendania.Services {
    public class DepositsService : GameService, IDepositsService {

        public Subject<GathererHut> OnHighlightRequested { get; } = new();
        public Subject<GathererHut> OnUnhiglightRequested { get; } = new();
        public Subject<ResourceDeposit> OnDepositRemovalRequested { get; } = new();
        public Subject<ResourceDeposit> OnChargeUsed { get; } = new();

        /// <summary>
        /// Keyed by each deposit's Field; Dictionary.Add in Register throws if a field is already
        /// taken.
        /// </summary>
        public Dictionary<Vector2Int, ResourceDeposit> Deposits { get; } = new();
        /// <summary>
        /// Only unlocked deposits are listed here, grouped by the good name of their model.
        /// </summary>
        public Dictionary<string, List<ResourceDeposit>> AvailableDeposits { get; } = new();
        public Dictionary<ResourceDepositModel, List<GathererHutModel>> HutsMatrix { get; } = new();

        protected override IService[] GetDependencies() {
            // GameContentService is listed as a dependency, presumably so it loads first; the
            // settings read in PrepareHutsMatrix may rely on it.
            return new IService[] {Serviceable.GameContentService};
        }

        protected override UniTask OnLoading() {
            PrepareToGladReveal();
            PrepareHutsMatrix();
            return base.OnLoading();
        }

        void PrepareToGladReveal() {
            Serviceable.GladesService.OnGladeRevealed
                .Subscribe(OnGladRevealed)
                .AddTo(destroyDisposables);
        }

        void OnGladRevealed(GladeState glade) {
            foreach (var d in glade.deposits) {
                UnlockFromGlade(d);
            }
        }

        void UnlockFromGlade(ResourceDepositState deposit) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(Deposits.ContainsKey(deposit.position), $"Can't find deposit {deposit.position}");
            }

            // A revealed deposit with no registered entry is skipped. Outside assertion mode this
            // happens silently.
            if (!Deposits.ContainsKey(deposit.position)) {
                return;
            }

            Unlock(Deposits[deposit.position]);
        }

        public void Register(ResourceDeposit deposit) {
            if (DebugModes.Assertions) {
                Assert.IsFalse(Deposits.ContainsKey(deposit.Field),
                    $"Cant register {deposit} - another resource is already on that field!");
            }

            Serviceable.MapService.PlaceOnGrid(deposit);
            Deposits.Add(deposit.Field, deposit);
            if (deposit.State.isAvailable) {
                Unlock(deposit);
            }
        }

        public void Unregister(ResourceDeposit deposit) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(Deposits.ContainsKey(deposit.Field), $"No deposit registered on {deposit.Field}");
            }

            // The event is raised before removal, so listeners can still find the deposit in the
            // lookups.
            OnDepositRemovalRequested.OnNext(deposit);
            UnregisterDeposit(deposit);
        }

        void UnregisterDeposit(ResourceDeposit deposit) {
            Serviceable.MapService.RemoveFromGrid(deposit);
            Serviceable.StateService.World.resourcesDeposits.Remove(deposit.Field);
            Deposits.Remove(deposit.Field);
            if (AvailableDeposits.ContainsKey(deposit.Model.GoodName)) {
                AvailableDeposits[deposit.Model.GoodName].Remove(deposit);
            }
        }

        public bool HasDeposit(Vector2Int field) {
            return Deposits.ContainsKey(field);
        }

        public ResourceDeposit GetDeposit(Vector2Int field) {
            // Throws if no deposit is on the field; check with HasDeposit first.
            return Deposits[field];
        }

        void Unlock(ResourceDeposit deposit) {
            Log.Info($"Unlock {deposit}");
            if (!AvailableDeposits.ContainsKey(deposit.Model.GoodName)) {
                AvailableDeposits.Add(deposit.Model.GoodName, new());
            }

            AvailableDeposits[deposit.Model.GoodName].Add(deposit);
            deposit.SetAvailable();
        }

        void PrepareHutsMatrix() {
            var gatherers = Serviceable.Settings.Buildings
                .OfType<GathererHutModel>()
                .OrderBy(c => c.Order)
                .ToList();

            foreach (var d in Serviceable.Settings.ResourcesDeposits) {
                HutsMatrix.Add(d, new());
                foreach (var gh in gatherers) {
                    foreach (var r in gh.recipes) {
                        // A hut qualifies through a recipe for the deposit's good, with a grade
                        // level at or above the deposit's minimum grade. Huts are added in their
                        // Order sequence.
                        if (r.refGood.good == d.production.good && r.grade.level >= d.minGradeToCollect.level) {
                            HutsMatrix[d].Add(gh);
                        }
                    }
                }
            }
        }

        public bool InDistance(GathererHut hut, ResourceDeposit deposit) {
            var pos = new Vector2(hut.Center.x, hut.Center.z);
            for (int x = deposit.Field.x; x < deposit.Field.x + deposit.Size.x; ++x) {
                for (int y = deposit.Field.y; y < deposit.Field.y + deposit.Size.y; ++y) {
                    // Measures from the hut center on the x–z plane, shifted back by FieldCenter,
                    // to each cell of the deposit footprint. Reaching any one cell within
                    // maxDistance is enough.
                    if (Vector2.Distance(pos - Constants.FieldCenter, new Vector2(x, y)) < hut.model.maxDistance) {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool HasDeposit(int id) {
            return Deposits.Values.Any(d => d.State.id == id);
        }

        public ResourceDeposit GetDeposit(int id) {
            // First throws if no deposit has this id; check with HasDeposit(id) first.
            return Deposits.Values.First(d => d.State.id == id);
        }

        public void ChangeGlobalPriorityTo(ResourceDeposit deposit, int newValue) {
            // Applies the priority to every registered deposit producing the same good, whether or
            // not it is available yet.
            foreach (var d in Deposits.Values) {
                if (d.Model.production.good == deposit.Model.production.good) {
                    ChangePriorityTo(d, newValue);
                }
            }
        }

        public void ChangePriorityTo(ResourceDeposit deposit, int newValue) {
            deposit.State.prio = newValue;
        }
    }
}
