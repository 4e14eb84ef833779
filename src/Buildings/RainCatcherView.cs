/*
 * View that shows a plan overlay while the building is being placed and hides it once placed. The
 * overlay reference is filled during editor setup.
 */
using UnityEngine;

namespace Rendania.Buildings
{
    public class RainCatcherView : ProductionBuildingView
    {
        [SerializeField] private SimplePlanOverlay planOverlay;
        
        public void ShowPlacingStarted(RainCatcher rainCatcher)
        {
            planOverlay.Show(rainCatcher);
        }

        public void ShowPlaced()
        {
            planOverlay.Hide();
        }

        public override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(planOverlay, out planOverlay, null, 0);
        }
    }
}
