/*
 * Shows what one CollectorWorker is doing. UpdateSlot hides the slot for a null worker. Otherwise
 * it stores the collector and worker, sets up the base slot with the worker id, and chooses one
 * display in priority order. Fulfilling needs comes first, then an active producing phase, then an
 * active storing phase, and idle otherwise.
 */
using Rendania.Characters.Villagers;

namespace Rendania.Buildings.UI
{
    public class CollectorProductionSlot: BuildingProductionSlot
    {
        Collector collector;
        CollectorWorker worker;


        public void UpdateSlot(Collector collector, CollectorWorker worker)
        {
            if (worker == null)
            {
                Hide();
                return;
            }

            this.collector = collector;
            this.worker = worker;

            SetUp(worker.Id);
            // AdjustToState reads both fields, so both must be assigned first.
            AdjustToState();
        }


        void AdjustToState()
        {
            if (IsFulfillngNeeds())
            {
                ShowFulfillingNeeds();
                return;
            }

            // Relies on enum order: any producing phase declared after Idle counts as active.
            if (worker.Producing > CollectorWorker.ProducingPhase.Idle)
            {
                ShowProducing();
                return;
            }

            if (worker.Storing > CollectorWorker.StoringPhase.Idle)
            {
                ShowStoring();
                return;
            }

            ShowIdling();
        }


        void ShowProducing()
        {
            // Going to the collector shows movement, and Producing shows the collector's
            // production progress for this worker. Any other phase throws, naming the phase.
            switch (worker.Producing)
            {
                case CollectorWorker.ProducingPhase.GoingToCollector:
                    ShowSimpleMoving(GetMovingToProduceDesc);
                    break;
                case CollectorWorker.ProducingPhase.Producing:
                    ShowOngoingProduction(collector.GetProductionFor(worker.Id));
                    break;
                default:
                    throw new System.NotImplementedException(worker.Producing.ToString());
            }
        }


        void ShowStoring()
        {
            // Going to the collector shows movement, and returning shows the carried good. Any
            // other phase throws.
            switch (worker.Storing)
            {
                case CollectorWorker.StoringPhase.GoingToCollector:
                    ShowSimpleMoving(GetMovingToStoreDesc);
                    break;
                case CollectorWorker.StoringPhase.ReturningToStorage:
                    ShowTransportingGood(worker.CarriedGood, GetStoringDesc);
                    break;
                default:
                    throw new System.NotImplementedException(worker.Storing.ToString());
            }
        }


        void ShowOngoingProduction(CollectorProductionState production)
        {
            // Shows the product and progress of the collector's production state for this worker.
            ShowProduction(production.product, production.progress, GetProducingDesc);
        }
    }
}
