/*
 * Road view that shows the plan overlay while placing and hides it once placed. EditorSetUp binds
 * the overlay before the base setup runs.
 */
using UnityEngine;

namespace Rendania.Buildings
{
    public class RoadView : BuildingView
    {
        [SerializeField]
        SimplePlanOverlay planOverlay;

        public void ShowPlacingStarted(Building building)
        {
            planOverlay.Show(building);
        }

        public void ShowPlaced()
        {
            planOverlay.Hide();
        }

        public override void EditorSetUp()
        {
            this.EnsureComponent(planOverlay, out planOverlay);
            base.EditorSetUp();
        }
    }
}
