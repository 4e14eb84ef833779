/*
 * Shows the plan overlay for an altar while it is being placed and hides the overlay once placing
 * ends.
 */
using UnityEngine;

namespace Rendania.Buildings
{
    public class AltarView : BuildingView
    {
        [SerializeField] SimplePlanOverlay planOverlay;
        
        public void ShowPlacingStarted(Altar Altar)
        {
            planOverlay.Show(Altar);
        }

        public void ShowPlaced()
        {
            planOverlay.Hide();
        }

    #region Editor
        public override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(planOverlay, out planOverlay);
        }
    #endregion
    }
}
