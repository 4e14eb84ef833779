/*
 * Shows the state of one extractor workplace, checked in a fixed order. An automated workplace
 * shows its production or hides, a workplace with no worker hides, and a worker shows needs, a
 * production phase or idling.
 */
#nullable enable
using System;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.View.HUD;

namespace Rendania.Buildings.UI
{
    public class ExtractorProductionSlot : BuildingProductionSlot
    {
        // state
        Extractor extractor = null!;
        Geologist? worker;
        int index;

        public void UpdateSlot(Extractor extractor, int index, Geologist? worker)
        {
            this.worker = worker;
            this.index = index;
            this.extractor = extractor;

            // Checked before the worker, so an automated workplace ignores any worker given for
            // it.
            if (extractor.IsWorkplaceAutomated(index))
            {
                ShowAutomaton();
                return;
            }

            if (worker == null)
            {
                Hide();
                return;
            }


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

            // Relies on the enum order: every phase after NotProducing counts as producing.
            if (worker!.Producing > Geologist.ProducingPhase.NotProducing)
            {
                ShowProducing();
                return;
            }

            ShowIdling();
        }

        void ShowProducing()
        {
            switch (worker!.Producing)
            {
                case Geologist.ProducingPhase.GoingToExtractor:
                    ShowSimpleMoving(GetMovingToProduceDesc);
                    break;
                case Geologist.ProducingPhase.Producing:
                    ShowOngoingProduction(extractor.GetProductionFor(worker.Id)!);
                    break;
                default:
                    // Any phase not handled above throws instead of leaving the slot showing
                    // nothing.
                    throw new NotImplementedException(worker.Producing.ToString());
            }
        }

        void ShowAutomaton()
        {
            // A null entry at this index in the extractor's production state means nothing is
            // being produced, so the slot is hidden.
            if (GetProduction() == null)
            {
                Hide();
                return;
            }

            ShowOngoingProduction(GetProduction()!);
        }

        void ShowOngoingProduction(ExtractorProductionState production)
        {
            ShowProduction(production.product, production.progress, GetProducingDesc);
        }

        ExtractorProductionState? GetProduction() => extractor.state.production[index];
    }
}
