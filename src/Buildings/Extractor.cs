/*
 * Runs a water extractor that must stand on a spring field and turns that spring's water good into
 * goods in main storage. Each workplace index owns one slot in state.production. A villager's slot
 * is filled by CreatePotentialProduction and started separately through StartProduction, while the
 * first Automatons slots are created, started and finished by UpdateProduction itself. Started
 * slots advance with game time and the production rate. FinishProduction stores the scaled product
 * and frees the slot, and ProductionBreaked frees it without storing.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Rendania.Buildings.UI;
using Rendania.Characters.Villagers;
using Rendania.Logic.Extractors;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.View.HUD;

namespace Rendania.Buildings
{
    [RequireComponent(typeof(ExtractorView))]
    public class Extractor : ProductionBuilding
    {
        public ExtractorState state;
        public ExtractorModel model;
        public ExtractorView view;
        
        public override BuildingState BuildingState => state;
        public override BuildingView BuildingView => view;
        public override BuildingModel BuildingModel => model;
        public override UpgradableBuildingState UpgradableState => state;
        public override UpgradableBuildingModel UpgradableModel => model;
        public override string Profession => model.profession.Name;
        public override int[] Workers => state.workers;
        public override WorkplaceModel[] Workplaces => model.workplaces;
        protected override ProductionBuildingView ProductionView => view;
        public override ProductionBuildingState ProductionBuildingState => state;


        /// <summary>
        /// Only binds model and state. It is also the first step of Restore, which additionally
        /// rebuilds building data and the view from a saved state.
        /// </summary>
        public void SetUp(ExtractorModel model, ExtractorState state)
        {
            this.model = model;
            this.state = state;
        }

        public void Restore(ExtractorModel model, ExtractorState state)
        {
            SetUp(model, state);
            RestoreBuilding();
            // The water material depends on the spring under the building, so it is reapplied
            // after loading instead of waiting for OnPlaced.
            RestoreView();
        }

        protected override void Register()
        {
            GameMB.BuildingsService.Register(this);
            UpdateWorkersIndicator();
        }

        private void RestoreView()
        {
            view.ShowWater(GetWaterType());
        }

        /// <summary>
        /// The missing-workers marker shows only on a finished, awake extractor with no automatons
        /// and no assigned workers. For example, one automaton is enough to hide it even if every
        /// workplace is empty.
        /// </summary>
        protected override void UpdateWorkersIndicator()
        {
            view.ShowWorkers(state.finished && !state.isSleeping &&
                             Automatons == 0 &&
                             CountWorkers() == 0);
        }

        /// <summary>
        /// Automaton slots are handled first, so a finished automaton production is stored and its
        /// slot cleared before the loop runs. The loop then advances only slots that are non-null,
        /// started and not yet finished, so unstarted potential productions stay frozen.
        /// </summary>
        public override void UpdateProduction()
        {
            UpdateAutomatons();
            foreach (var production in state.production)
            {
                if (production != null && production.WasStarted && !production.IsFinished)
                {
                    production.Update(GameMB.GameTime, GetProductionRate());
                }
            }
        }

        /// <summary>
        /// New production is refused while the tanks for this spring's water type are full or while
        /// the building sleeps.
        /// </summary>
        public bool CanStartProduction()
        {
            return !GameMB.RainpunkService.AreTanksFull(GetWaterType()) &&
                   !IsSleeping.Value;
        }

        /// <summary>
        /// Leaves the new production unstarted in the villager's slot. The slot must be empty,
        /// which is asserted only when debug assertions are on.
        /// </summary>
        public ExtractorProductionState CreatePotentialProduction(Villager villager)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNull(state.production[GetIndexOf(villager)],
                    $"[{villager}] is trying to create new production but his slot already has some production");
            }
            var res = CreateProduction(villager);
            state.production[GetIndexOf(villager)] = res;
            return res;
        }
        
        /// <summary>
        /// Unlike villager slots, an automaton slot is started at once, using the current game time
        /// and the model's productionTime.
        /// </summary>
        public ExtractorProductionState CreatePotentialAutomatonProduction(int index)
        {
            var res = CreateAutomatonProduction();
            state.production[index] = res;
            StartProduction(res);
            return res;
        }

        /// <summary>
        /// The product is model.producedAmount of the spring's water good, after the effects
        /// service adjusts it. The villager's multiplier is stored separately and applied only when
        /// the production finishes.
        /// </summary>
        private ExtractorProductionState CreateProduction(Villager villager)
        {
            return new ExtractorProductionState
            {
                worker = villager.Id,
                product = GameMB.EffectsService.GetProduction(this, new Good(GetWaterType().good.Name, model.producedAmount)),
                multiplier = GetProductionMultiplier(villager, 0),
            };
        }
        
        /// <summary>
        /// Automaton output has no worker id and a fixed multiplier of 1.
        /// </summary>
        private ExtractorProductionState CreateAutomatonProduction()
        {
            return new ExtractorProductionState
            {
                product = GameMB.EffectsService.GetProduction(this, new Good(GetWaterType().good.Name, model.producedAmount)),
                multiplier = 1
            };
        }

        public void StartProduction(ExtractorProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(production);
                Assert.IsTrue(state.production.Contains(production));
            }
            production.SetAsStarted(GameMB.GameTime, model.productionTime);
            view.ShowProduction();
        }

        public void FinishProduction(ExtractorProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(production);
                Assert.IsTrue(state.production.Contains(production));
            }
            // The stored good is the product scaled by the multiplier captured at creation. The
            // slot is cleared afterwards, so the same production cannot be stored twice.
            Store(production.product * production.multiplier);
            DispatchProductionFinished(production);
            ProductionStopped(production);
        }

        public void ProductionBreaked(ExtractorProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(state.production.Contains(production));
            }
            ProductionStopped(production);
        }

        /// <summary>
        /// The production must still be in the array. Its slot is found by lookup, so this has to
        /// run before anything else clears the slot.
        /// </summary>
        private void ProductionStopped(ExtractorProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(state.production.Contains(production));
            }
            state.production[GetIndexOf(production)] = null;
            // Only started productions count. If the one just cleared was the last running one,
            // the work animation stops, even when other slots still hold unstarted potential
            // productions.
            if (CountOngoingProductions() == 0)
            {
                view.StopProduction();
            }
        }

        private int CountOngoingProductions()
        {
            return state.production.Sum(p => p is {WasStarted: true} ? 1 : 0);
        }

        public ExtractorProductionState GetProductionFor(int villagerId)
        {
            return state.production[GetIndexOf(villagerId)];
        }

        private void Store(Good good)
        {
            GameMB.StorageService.Main.Store(good);
            GameMB.StatsService.GoodProduced(good);
            GameMB.ProductionService.GoodProduced(good, model);
        }

        protected override void Unregister()
        {
            GameMB.BuildingsService.Unregister(this);
        }

        /// <summary>
        /// Notifies the springs service, sends each assigned geologist its removal reaction and
        /// clears carts. The state is unregistered only if the building had been placed.
        /// </summary>
        protected override void OnRemoved()
        {
            base.OnRemoved();
            ClearSpring();
            ClearWorkers();
            ClearCarts();
            if (state.placed)
            {
                GameMB.StateService.Unregister(state);
            }
        }

        private void ClearSpring()
        {
            GameMB.SpringsService.ExtractorRemoved(this);
        }

        private void ClearWorkers()
        {
            foreach (int worker in state.workers)
            {
                // Workplace entries of zero or below are treated as empty slots.
                if (worker <= 0) continue;
                this.GetVillagerRole<Geologist>(worker).ReactToRemovedExtractor();
            }
        }
        
        protected override void OnPicked()
        {
            base.OnPicked();
            ExtractorPanel.Instance.Show(this);
        }
        
        /// <summary>
        /// Springs are taken off the grid for the duration of placement. Both the cancel hook and
        /// the manual-finish hook put them back.
        /// </summary>
        protected override void OnPlacingStarted()
        {
            GameMB.SpringsService.RemoveSpringsFromGrid();
            view.ShowPlacingStarted(this);
        }

        protected override void OnPlacingCanceled()
        {
            GameMB.SpringsService.ReturnSpringsOnGrid();
        }
        
        protected override void OnManualPlacingFinished()
        {
            GameMB.SpringsService.ReturnSpringsOnGrid();
        }

        protected override void OnPlaced()
        {
            GameMB.SpringsService.ExtractorPlaced(this);
            view.ShowPlaced(GetWaterType());
        }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }

        /// <summary>
        /// Besides the base placement rules, the field position must be a spring field, because the
        /// water type is read from that spring.
        /// </summary>
        public override bool CanBePlacedOn(Rendania.View.Field field)
        {
            return base.CanBePlacedOn(field) &&
                   GameMB.SpringsService.IsSpringField(field.Pos);
        }

        /// <summary>
        /// Returns the slot index from Array.IndexOf, or -1 if the production is not in the array.
        /// Callers rely on the asserted precondition that it is present.
        /// </summary>
        private int GetIndexOf(ExtractorProductionState productionState)
        {
            return Array.IndexOf(state.production, productionState);
        }

        public WaterModel GetWaterType()
        {
            return GetSpring().Model.water;
        }

        public Spring GetSpring()
        {
            return GameMB.SpringsService.GetSpring(Field);
        }
        
        /// <summary>
        /// Negative bonuses cannot push capacity below zero. For example, base 50 with bonusTank
        /// -60 gives 0, and with bonusTank 20 gives 70.
        /// </summary>
        public int GetTankCapacity()
        {
            return Mathf.Max(0, model.baseTankCapacity + state.bonusTank);
        }
        
        protected void UpdateAutomatons()
        {
            for (int index = 0; index < Automatons; index++)
            {
                UpdateAutomaton(index);
            }
        }

        /// <summary>
        /// An empty slot tries to start a new production, and a finished one is stored and cleared.
        /// A new production therefore begins on the next update at the earliest.
        /// </summary>
        private void UpdateAutomaton(int index)
        {
            var production = state.production[index];
            if (production == null)
            {
                CheckForNewAutomatonProduction(index);
                return;
            }
            if (production.IsFinished)
            {
                FinishProduction(production);
            }
        }

        private void CheckForNewAutomatonProduction(int index)
        {
            if (CanStartProduction())
            {
                CreatePotentialAutomatonProduction(index);
            }
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(view, out view);
        }
    }
}
