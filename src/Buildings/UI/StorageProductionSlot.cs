/*
 * Turns one hauler's current phase into the production slot display. UpdateSlot hides the slot
 * when there is no hauler, and otherwise rebinds the slot and picks a state. The order is needs
 * first, then delivery, then storing, and idle last.
 */
using Rendania.Characters;
using Rendania.Characters.Villagers;
using Rendania.Model;
using System;
using UnityEngine;

namespace Rendania.Buildings.UI
{
	public class StorageProductionSlot : BuildingProductionSlot
	{
		private Hauler worker;

		public void UpdateSlot(Hauler worker)
		{
			if (worker == null)
			{
				Hide();
				return;
			}

			this.worker = worker;
			SetUp(worker.Id);
			
			AdjustToState();
		}

		private void AdjustToState()
		{
			if (IsFulfillngNeeds())
				ShowFulfillingNeeds();
			else if (worker.Delivery > Hauler.DeliveryPhase.Finished)
				ShowDelivery();
			else if (worker.Storing > Hauler.StoringPhase.Finished)
				ShowStoring();
			else
				ShowIdling();
		}

		private void ShowDelivery()
		{
			// Active delivery phases other than the two handled here throw.
			switch (worker.Delivery)
			{
				case Hauler.DeliveryPhase.GoingToStorage:
					ShowSimpleMoving(GetMovingForIngredientsDesc);
					break;
				case Hauler.DeliveryPhase.GoingToServedBuilding:
					ShowTransportingGood(worker.CarriedGood, GetMovingWithIngredientsDesc);
					break;
				default:
					throw new NotImplementedException(worker.Delivery.ToString());
			}
		}

		private void ShowStoring()
		{
			// Active storing phases other than the two handled here throw.
			switch (worker.Storing)
			{
				case Hauler.StoringPhase.GoingToServedBuilding:
					ShowSimpleMoving(GetMovingToStoreDesc);
					break;
				case Hauler.StoringPhase.ReturningToStorage:
					ShowTransportingGood(worker.CarriedGood, GetStoringDesc);
					break;
				default:
					throw new NotImplementedException(worker.Storing.ToString());
			}
		}
	}
}
