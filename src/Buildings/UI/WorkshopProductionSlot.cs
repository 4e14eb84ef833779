/*
 * Shows what one workshop worker is doing. UpdateSlot hides the slot when there is no worker;
 * otherwise it binds the worker and shows exactly one state, chosen in order: fulfilling needs,
 * delivery, producing, storing, idle. Each phase group maps its sub-phases to a moving or carrying
 * display with its own description, or to production progress; a sub-phase not handled throws
 * NotImplementedException.
 */
namespace Rendania.Buildings.UI
{
    using System;
    using Characters.Villagers;
    using UnityEngine;

    public class WorkshopProductionSlot : BuildingProductionSlot
    {
        Workshop workshop;
        WorkshopWorker worker;


        public void UpdateSlot(Workshop workshop, WorkshopWorker worker)
        {
            if (worker == null)
            {
                Hide();
                return;
            }

            this.workshop = workshop;
            this.worker = worker;

            // Base setup with the worker id runs before the state display is chosen.
            base.SetUp(worker.Id);
            AdjustToState();
        }

        private void AdjustToState()
        {
            // Needs are checked first, so a worker with a running phase still shows needs while
            // fulfilling them.
            if (IsFulfillngNeeds())
            {
                ShowFulfillingNeeds();
                return;
            }

            // The first non-idle phase wins: delivery, then producing, then storing, so at most
            // one of them is shown.
            if (worker.Delivery != WorkshopWorker.DeliveryPhase.Idling)
            {
                ShowDelivery();
                return;
            }

            if (worker.Producing != WorkshopWorker.ProducingPhase.Idling)
            {
                ShowProducing();
                return;
            }

            if (worker.Storing != WorkshopWorker.StoringPhase.Idling)
            {
                ShowStoring();
                return;
            }

            ShowIdling();
        }

        private void ShowDelivery()
        {
            switch (worker.Delivery)
            {
                // Walking to storage shows plain movement; walking back shows the carried good.
                case WorkshopWorker.DeliveryPhase.GoingToStorage:
                    ShowSimpleMoving(GetMovingForIngredientsDesc);
                    break;
                case WorkshopWorker.DeliveryPhase.GoingToWorkshop:
                    ShowTransportingGood(worker.CarriedGood, GetMovingWithIngredientsDesc);
                    break;
                default:
                    // Idling never reaches here, as AdjustToState already filtered it; any other
                    // unlisted phase throws.
                    throw new NotImplementedException(worker.Delivery.ToString());
            }
        }

        private void ShowProducing()
        {
            switch (worker.Producing)
            {
                case WorkshopWorker.ProducingPhase.GoingToWorkshop:
                    ShowSimpleMoving(GetMovingToProduceDesc);
                    break;
                case WorkshopWorker.ProducingPhase.Producing:
                    // The workshop's production is looked up by worker id to show the product and
                    // its progress.
                    ShowOngoingProduction(workshop.GetProductionFor(worker.Id));
                    break;
                default:
                    throw new NotImplementedException(worker.Producing.ToString());
            }
        }

        private void ShowStoring()
        {
            switch (worker.Storing)
            {
                // On the way to the workshop nothing is carried yet; returning to storage shows
                // the carried good.
                case WorkshopWorker.StoringPhase.GoingToWorkshop:
                    ShowSimpleMoving(GetMovingToStoreDesc);
                    break;
                case WorkshopWorker.StoringPhase.ReturningToStorage:
                    ShowTransportingGood(worker.CarriedGood, GetStoringDesc);
                    break;
                default:
                    throw new NotImplementedException(worker.Storing.ToString());
            }
        }

        private void ShowOngoingProduction(WorkshopProductionState production)
        {
            ShowProduction(production.product, production.progress, GetProducingDesc);
        }
    }
}
