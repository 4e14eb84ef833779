/*
 * Drives the blight post visuals: a plan overlay while the building is placed, and a row of goods
 * piles that together display the stored amount.
 */
using Rendania.View.Utils;
using UnityEngine;

namespace Rendania.Buildings {
	public class BlightPostView : ProductionBuildingView {

		[SerializeField] SimplePlanOverlay planOverlay;
		[SerializeField] GoodsPile[] piles;

		public void ShowPlacingStarted(Building building) {
			planOverlay.Show(building);
		}

		public void ShowPlaced() {
			planOverlay.Hide();
		}

		public void ShowStorage(int value) {
			
			// Piles fill in order, each up to its MaxAmount. For example, a value of 7 with piles
			// of 4 shows 4, then 3, then 0 on any further piles.
			int leftValue = value;

			for (int i = 0; i < piles.Length; i++) {
				
				var amount = Mathf.Min(leftValue, piles[i].MaxAmount);
				leftValue -= amount;

				piles[i].Show(amount);
			}
		}

		public override void EditorSetUp() {
			base.EditorSetUp();

			this.EnsureComponent(planOverlay, out planOverlay);
			this.EnsureArray(piles, out piles);
		}

	}
}
