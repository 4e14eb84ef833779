/*
 * Shows and hides a mine's plan overlay during placement, and fills the overlay reference during
 * editor setup.
 */
using UnityEngine;

namespace Rendania.Buildings
{
    public class MineView : ProductionBuildingView
    {
        [SerializeField] MinePlanOverlay planOverlay;

        public void ShowPlacingStarted(Mine mine)
        {
            planOverlay.Show(mine);
        }

        public void ShowPlaced()
        {
            planOverlay.Hide();
        }

        public override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(planOverlay, out planOverlay);
        }
    }
}
