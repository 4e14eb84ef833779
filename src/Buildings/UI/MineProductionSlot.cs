/*
 * Shows what a miner is doing in a mine's worker slot, or hides the slot when the workplace is
 * empty. AdjustToState checks in priority order: fulfilling needs, then an active mining phase,
 * then an active storing phase, and shows idling otherwise. During the Mining phase, the product
 * shown comes from the effects service applied to this worker's production in the mine, together
 * with its progress.
 */
using System;
using Rendania.Characters.Villagers;
using Rendania.Model;

namespace Rendania.Buildings.UI {
    public class MineProductionSlot : BuildingProductionSlot {

        Mine mine;
        Miner worker;

        public void UpdateSlot(Mine mine, Miner worker) {

            if(worker == null) {
                Hide();
                return;
            }

            this.mine = mine;
            this.worker = worker;
            SetUp(worker.Id);
            AdjustToState();

        }

        void AdjustToState() {

            if(IsFulfillngNeeds()) {
                ShowFulfillingNeeds();
                return;
            }

            // Phases are compared against zero, so the enum's zero value stands for no phase under
            // way.
            if(worker.Mining > 0) {
                ShowProducing();
                return;
            }

            if(worker.Storing > 0) {
                ShowStoring();
                return;
            }

            ShowIdling();

        }

        void ShowProducing() {

            switch(worker.Mining) {
                case Miner.MiningPhase.GoingToMine:
                    ShowSimpleMoving(GetMovingToProduceDesc);
                    break;
                case Miner.MiningPhase.Mining:
                    ShowOngoingProduction(mine.GetProductionFor(worker.Id));
                    break;
                case Miner.MiningPhase.ReturningToStorage:
                    ShowTransportingGood(worker.CarriedGood, GetStoringDesc);
                    break;
                // Any phase not listed throws, so a new Miner phase needs a case here or in
                // ShowStoring.
                default:
                    throw new NotImplementedException(worker.Mining.ToString());
            }

        }

        void ShowStoring() {

            switch(worker.Storing) {
                case Miner.StoringPhase.GoingToMine:
                    ShowSimpleMoving(GetMovingToStoreDesc);
                    break;
                case Miner.StoringPhase.ReturningToStorage:
                    ShowTransportingGood(worker.CarriedGood, GetStoringDesc);
                    break;
                default:
                    throw new NotImplementedException(worker.Storing.ToString());
            }

        }

        void ShowOngoingProduction(MineProductionState production) {

            ShowProduction(
                GetProductFrom(mine.GetRecipeModel(production), production),
                production.progress,
                GetProducingDesc);

        }

        Good GetProductFrom(MineRecipeModel recipe, MineProductionState production) {
            return GameMB.EffectsService.GetProduction(mine, production.product, recipe, false);
        }

    }
}
