/*
 * Shows camp visuals: a plan overlay during placement, and the gathering area drawn with the
 * model's maxDistance around the camp centre.
 */
using Rendania.MapTools;
using Rendania.View.Utils;
using UnityEngine;

namespace Rendania.Buildings {
	public class CampView : ProductionBuildingView {

		[SerializeField] SimplePlanOverlay planOverlay;

		[SerializeField]
		GridArea area;

		public void ShowPlacingStarted(Camp building) {
			planOverlay.Show(building);
		}

		public void ShowPlaced() {
			planOverlay.Hide();
		}

		public void ShowArea(Camp camp) {
			area.Show(camp.model.maxDistance, camp.Center);
		}

		public void HideArea() {
			area.Hide();
		}
		
		public override void EditorSetUp() {
			base.EditorSetUp();

			this.EnsureComponent(planOverlay, out planOverlay);
			// The area component is looked up under the ToRotate/Area child path.
			this.EnsureComponent(area, out area, "ToRotate/Area");
		}

	}
}
