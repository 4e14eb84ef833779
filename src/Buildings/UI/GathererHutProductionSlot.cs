/*
 * Shows one gatherer's activity in a gatherer hut slot. After the null check, UpdateSlot stores
 * the hut and worker, binds the base slot to the worker id, and picks a display: needs first, then
 * gathering, then storing, else idle. Each phase maps to one base-class display call. While
 * gathering, the product and progress come from the hut's production state for that worker id, not
 * from the worker itself.
 */
using System;
using UnityEngine;
using Rendania.Buildings;
using Rendania.Model;

namespace Rendania.Buildings.UI
{
    public class GathererHutProductionSlot : BuildingProductionSlot
    {
        GathererHut hut;
        Characters.Villagers.Gatherer worker;

        public void UpdateSlot(GathererHut hut, Characters.Villagers.Gatherer worker)
        {
            // A null worker, such as the one GathererHutPanel produces for ids of 0 or less, hides
            // the slot.
            if (worker == null)
            {
                Hide();
                return;
            }

            this.hut = hut;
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
            // Gathering is checked before storing, so when both phases are active the slot shows
            // gathering.
            if (worker.Gathering != Characters.Villagers.Gatherer.GatheringPhase.Idle)
            {
                ShowGathering();
                return;
            }

            if (worker.Storing != Characters.Villagers.Gatherer.StoringPhase.Idle)
            {
                ShowStoring();
                return;
            }

            ShowIdling();
        }

        void ShowGathering()
        {
            // Only the listed phases are handled; any other non-Idle gathering phase throws with
            // the phase name.
            switch (worker.Gathering)
            {
                case Characters.Villagers.Gatherer.GatheringPhase.GoingToResource:
                    ShowSimpleMoving(GetMovingToResourceDesc);
                    return;

                case Characters.Villagers.Gatherer.GatheringPhase.Gathering:
                    // The hut keeps production per worker and is queried by the worker's id.
                    ShowOngoingProduction(hut.GetProductionFor(worker.Id));
                    return;

                case Characters.Villagers.Gatherer.GatheringPhase.ReturningToHut:
                    // On the way back, the slot shows the carried good instead of progress.
                    ShowTransportingGood(worker.CarriedGood, GetMovingBackWithResourceDesc);
                    return;
                default: throw new NotImplementedException(worker.Gathering.ToString());
            }
        }

        void ShowStoring()
        {
            switch (worker.Storing)
            {
                case Characters.Villagers.Gatherer.StoringPhase.GoingToHut:
                    ShowSimpleMoving(GetMovingToStoreDesc);
                    return;

                case Characters.Villagers.Gatherer.StoringPhase.ReturningToStorage:
                    ShowTransportingGood(worker.CarriedGood, GetStoringDesc);
                    return;
                default: throw new NotImplementedException(worker.Storing.ToString());
            }
        }

        void ShowOngoingProduction(GathererHutProductionState production)
        {
            // Only the main product is shown, together with the production's own progress.
            ShowProduction(production.mainProduct, production.progress, GetGatheringDesc);
        }

    }
}
