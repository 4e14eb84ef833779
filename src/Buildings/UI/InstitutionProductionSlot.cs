/*
 * Shows what a clerk working in an institution is doing, and hides the slot when there is no
 * clerk. The state check runs in priority order: fulfilling needs first, then a delivery in
 * progress; otherwise the slot hides.
 */
using System;
using Rendania.Characters.Villagers;
using Rendania.Model;

namespace Rendania.Buildings.UI {
    public class InstitutionProductionSlot : BuildingProductionSlot {

        Clerk clerk;

        public void UpdateSlot(Clerk clerk) {

            if(clerk == null) {
                Hide();
                return;
            }

            this.clerk = clerk;

            SetUp(clerk.Id);
            AdjustToState();

        }

        void AdjustToState() {

            if(IsFulfillngNeeds()) {
                ShowFulfillingNeeds();
                return;
            }

            // A delivery phase above zero means a delivery is under way. GoingToStorage shows
            // plain movement, and GoingToInstitution shows the carried good.
            if(clerk.Delivery > 0) {
                ShowDelivery();
                return;
            }

            Hide();

        }

        void ShowDelivery() {

            switch(clerk.Delivery) {
                case Clerk.DeliveryPhase.GoingToStorage:
                    ShowSimpleMoving(GetMovingForIngredientsDesc);
                    break;
                case Clerk.DeliveryPhase.GoingToInstitution:
                    ShowTransportingGood(clerk.CarriedGood, GetMovingWithIngredientsDesc);
                    break;
                case Clerk.DeliveryPhase.Delivering:
                default:
                    throw new NotImplementedException(clerk.Delivery.ToString());
            }

        }

    }
}
