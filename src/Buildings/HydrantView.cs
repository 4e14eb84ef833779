/*
 * Shows a plan overlay for a hydrant when placing starts and hides it once placed; editor setup
 * fills the overlay reference before the base setup.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Buildings
{
    public class HydrantView : BuildingView
    {
        #region State

        [SerializeField]
        SimplePlanOverlay planOverlay;

        #endregion

        #region Api

        public void ShowPlacingStarted(Hydrant Hydrant)
        {
            planOverlay.Show(Hydrant);
        }

        public void ShowPlaced()
        {
            planOverlay.Hide();
        }

        #endregion

        #region Unity

        public override void EditorSetUp()
        {
            this.EnsureComponent(planOverlay, out planOverlay);
            base.EditorSetUp();
        }

        #endregion
    }
}
