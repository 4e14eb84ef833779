/*
 * Shows what one scout is doing in a relic's slot. UpdateSlot hides the slot when the scout is
 * null. Otherwise it stores the scout and picks one view by fixed priority: fulfilling needs, then
 * the delivery, working and storing phases, then idle. A phase counts as active when its value is
 * above its Idling value. Each phase switch maps its two known states to a moving or carrying view
 * with its own description and throws on any other value.
 */
using Rendania.Characters.Villagers;

namespace Rendania.Buildings.UI
{
    public class RelicProductionSlot : BuildingProductionSlot
    {
        Scout scout;

        public void UpdateSlot(Scout scout)
        {
            if (scout is null)
            {
                Hide();
                return;
            }

            this.scout = scout;

            SetUp(scout.Id);
            AdjustToState();
        }

        void AdjustToState()
        {
            if (IsFulfillngNeeds())
            {
                ShowFulfillingNeeds();
                return;
            }

            // Order matters when several phases are active at once. A scout in both a delivery and
            // a storing phase shows only the delivery view.
            if (scout.Delivery > Scout.DeliveryPhase.Idling)
            {
                ShowDelivery();
                return;
            }

            if (scout.Working > Scout.WorkingPhase.Idling)
            {
                ShowWorking();
                return;
            }

            if (scout.Storing > Scout.StoringPhase.Idling)
            {
                ShowStoring();
                return;
            }

            ShowIdling();
        }

        void ShowDelivery()
        {
            switch (scout.Delivery)
            {
                case Scout.DeliveryPhase.GoingToStorage:
                    ShowSimpleMoving(GetMovingForIngredientsDesc);
                    break;
                case Scout.DeliveryPhase.GoingToRelic:
                    // On the way to the relic the carried good is shown with the ingredients
                    // description. Storing later reuses the same carrying view with the storing
                    // description.
                    ShowTransportingGood(scout.CarriedGood, GetMovingWithIngredientsDesc);
                    break;
                default:
                    throw new System.NotImplementedException(scout.Delivery.ToString());
            }
        }

        void ShowWorking()
        {
            switch (scout.Working)
            {
                case Scout.WorkingPhase.GoingToRelic:
                    ShowSimpleMoving(GetMovingToProduceDesc);
                    break;
                case Scout.WorkingPhase.Working:
                    ShowWorking(GetInvestigatingDesc);
                    break;
                default:
                    throw new System.NotImplementedException(scout.Working.ToString());
            }
        }

        void ShowStoring()
        {
            switch (scout.Storing)
            {
                case Scout.StoringPhase.GoingToRelic:
                    ShowSimpleMoving(GetMovingToStoreDesc);
                    break;
                case Scout.StoringPhase.ReturningToStorage:
                    ShowTransportingGood(scout.CarriedGood, GetStoringDesc);
                    break;
                default:
                    throw new System.NotImplementedException(scout.Storing.ToString());
            }
        }
    }
}
