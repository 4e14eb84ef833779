/*
 * Production slot that shows what one blight fighter at a blight post is doing. UpdateSlot hides
 * the slot when the worker is null. Otherwise it stores the post and the fighter and picks one
 * display by priority: fulfilling needs, then delivery, then producing, then fighting, and idling
 * last. Each phase group maps its sub-phase to a moving, transporting, production or working
 * display with a localized tooltip. A sub-phase without a case throws.
 */
using System;
using Rendania.Characters.Villagers;
using Rendania.Model.State;
using static Rendania.GameMB;

namespace Rendania.Buildings.UI
{
    public class BlightPostProductionSlot : BuildingProductionSlot
    {
        BlightPost workshop;
        BlightFighter worker;

        public void UpdateSlot(BlightPost workshop, BlightFighter worker)
        {
            if (worker == null)
            {
                Hide();
                return;
            }

            this.workshop = workshop;
            this.worker = worker;

            SetUp(worker.Id);
            AdjustToState();
        }

        void AdjustToState()
        {
            // Needs take precedence over every work phase, so a fighter fulfilling needs in the
            // middle of a delivery still shows needs.
            if (IsFulfillngNeeds())
            {
                ShowFulfillingNeeds();
                return;
            }

            // These checks rely on each phase enum ordering Idle below all of its active values.
            if (worker.Delivery > BlightFighter.DeliveryPhase.Idle)
            {
                ShowDelivery();
                return;
            }

            if (worker.Producing > BlightFighter.ProducingPhase.Idle)
            {
                ShowProducing();
                return;
            }

            if (worker.Fighting > BlightFighter.FightingPhase.Idle)
            {
                ShowFigiting();
                return;
            }

            ShowIdling();
        }

        void ShowDelivery()
        {
            switch (worker.Delivery)
            {
                case BlightFighter.DeliveryPhase.GoingToStorage:
                    ShowSimpleMoving(GetMovingForIngredientsDesc);
                    break;
                case BlightFighter.DeliveryPhase.GoingToPost:
                    ShowTransportingGood(worker.CarriedGood, GetMovingWithIngredientsDesc);
                    break;
                default:
                    // A delivery phase past Idle with no case here throws, so any new phase must
                    // be added to this switch.
                    throw new NotImplementedException(worker.Delivery.ToString());
            }
        }

        void ShowProducing()
        {
            switch (worker.Producing)
            {
                case BlightFighter.ProducingPhase.GoingToPost:
                    ShowSimpleMoving(GetMovingToProduceDesc);
                    break;
                case BlightFighter.ProducingPhase.Producing:
                    // Progress comes from the post's per-worker production state, looked up by the
                    // fighter's id.
                    ShowOngoingProduction(workshop.GetProductionFor(worker.Id));
                    break;
                default:
                    throw new NotImplementedException(worker.Producing.ToString());
            }
        }

        void ShowFigiting()
        {
            switch (worker.Fighting)
            {
                case BlightFighter.FightingPhase.GoingForFuel:
                    ShowSimpleMoving(GetMovingForFuelDesc);
                    break;
                case BlightFighter.FightingPhase.GoingToCyst:
                    ShowSimpleMoving(GetMovingToCystDesc);
                    break;
                case BlightFighter.FightingPhase.Waiting:
                    ShowWorking(GetWaitingForCystDesc);
                    break;
                case BlightFighter.FightingPhase.Fighting:
                    ShowWorkingFire(GetFightingProgress(), GetFightingDesc);
                    break;
                default:
                    throw new NotImplementedException(worker.Fighting.ToString());
            }
        }

        string GetMovingToCystDesc()
        {
            return GetText("GameUI_ProductionSlot_Tooltip_MovingToCyst_Desc");
        }

        string GetWaitingForCystDesc()
        {
            return GetText("GameUI_ProductionSlot_Tooltip_WaitingForCyst_Desc");
        }

        string GetFightingDesc()
        {
            return GetText("GameUI_ProductionSlot_Tooltip_FightingCyst_Desc");
        }

        string GetMovingForFuelDesc()
        {
            return GetText("GameUI_ProductionSlot_Tooltip_MovingToHydrant_Desc");
        }

        float GetFightingProgress()
        {
            // Gives the fraction of the fight that has elapsed: for a start at 10 and an end at
            // 30, time 15 gives 5 / 20 = 0.25.
            return (GameTime - worker.WorkStartTime) / (worker.WorkEndTime - worker.WorkStartTime);
        }

        void ShowOngoingProduction(BlightPostProductionState production)
        {
            ShowProduction(production.product, production.progress, GetProducingDesc);
        }
    }
}
