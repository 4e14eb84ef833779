/*
 * Shows what one Forager working at a Camp is doing. UpdateSlot hides the slot for a null worker.
 * Otherwise it stores the camp and worker, sets up the base slot with the worker id, and chooses
 * one display in priority order. Fulfilling needs comes first, then an active gathering phase,
 * then an active storing phase, and idle otherwise.
 */
using Rendania.Characters.Villagers;

namespace Rendania.Buildings.UI
{
    public class CampProductionSlot: BuildingProductionSlot
    {
        Camp camp;
        Forager worker;


        public void UpdateSlot(Camp camp, Forager worker)
        {
            if (worker == null)
            {
                Hide();
                return;
            }

            this.camp = camp;
            this.worker = worker;

            SetUp(worker.Id);
            // AdjustToState reads both the camp and the worker, so both fields must be set first.
            AdjustToState();
        }


        void AdjustToState()
        {
            if (IsFulfillngNeeds())
            {
                ShowFulfillingNeeds();
                return;
            }

            // Relies on enum order: any gathering phase declared after Idle counts as active.
            if (worker.Gathering > Forager.GatheringPhase.Idle)
            {
                ShowGathering();
                return;
            }

            if (worker.Storing > Forager.StoringPhase.Idle)
            {
                ShowStoring();
                return;
            }

            ShowIdling();
        }


        void ShowGathering()
        {
            // Going to a resource shows movement, Gathering shows the camp's production progress
            // for this worker, and returning shows the carried good. Any other phase throws,
            // naming the phase.
            switch (worker.Gathering)
            {
                case Forager.GatheringPhase.GoingToResource:
                    ShowSimpleMoving(GetMovingToResourceDesc);
                    break;
                case Forager.GatheringPhase.Gathering:
                    ShowOngoingProduction(camp.GetProductionFor(worker.Id));
                    break;
                case Forager.GatheringPhase.ReturningToCamp:
                    ShowTransportingGood(worker.CarriedGood, GetMovingBackWithResourceDesc);
                    break;
                default:
                    throw new System.NotImplementedException(worker.Gathering.ToString());
            }
        }


        void ShowStoring()
        {
            // Unlike gathering, the storing states have no ongoing-production step: the worker is
            // either moving to the camp or carrying a good back. Any other phase throws.
            switch (worker.Storing)
            {
                case Forager.StoringPhase.GoingToCamp:
                    ShowSimpleMoving(GetMovingToStoreDesc);
                    break;
                case Forager.StoringPhase.ReturningToStorage:
                    ShowTransportingGood(worker.CarriedGood, GetStoringDesc);
                    break;
                default:
                    throw new System.NotImplementedException(worker.Storing.ToString());
            }
        }


        void ShowOngoingProduction(CampProductionState production)
        {
            // Only the main product and the progress of the camp's production state are shown.
            ShowProduction(production.mainProduct, production.progress, GetGatheringDesc);
        }
    }
}
