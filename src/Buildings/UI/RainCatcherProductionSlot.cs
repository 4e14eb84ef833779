/*
 * Shows what one rain catcher worker is doing in its slot. UpdateSlot hides the slot when the
 * worker is null. Otherwise it stores the building and worker and picks one view by priority:
 * fulfilling needs first, then any producing phase above Idling, then idle. The producing view
 * shows either movement toward the building or the building's production progress for this
 * worker's id.
 */
using Rendania.Characters.Villagers;

namespace Rendania.Buildings.UI
{
    public class RainCatcherProductionSlot : BuildingProductionSlot
    {
        RainCatcher rainCatcher;
        RainCatcherWorker worker;

        public void UpdateSlot(RainCatcher rainCatcher, RainCatcherWorker worker)
        {
            if (worker is null)
            {
                Hide();
                return;
            }

            this.rainCatcher = rainCatcher;
            this.worker = worker;

            SetUp(worker.Id);
            AdjustToState();
        }

        void AdjustToState()
        {
            if (IsFulfillngNeeds())
            {
                ShowFulfillingNeeds();
                return;
            }

            // Relies on enum order, so every phase declared after Idling counts as active.
            if (worker.Producing > RainCatcherWorker.ProducingPhase.Idling)
            {
                ShowProducing();
                return;
            }

            ShowIdling();
        }

        void ShowProducing()
        {
            switch (worker.Producing)
            {
                case RainCatcherWorker.ProducingPhase.GoingToRainCatcher:
                    ShowSimpleMoving(GetMovingToProduceDesc);
                    break;
                case RainCatcherWorker.ProducingPhase.Producing:
                    ShowOngoingProduction(rainCatcher.GetProductionFor(worker.Id));
                    break;
                default:
                    // Any other phase above Idling has no view here and throws.
                    throw new System.NotImplementedException(worker.Producing.ToString());
            }
        }

        void ShowOngoingProduction(RainCatcherProductionState production)
        {
            ShowProduction(
                production.product,
                production.progress,
                GetProducingDesc);
        }
    }
}
