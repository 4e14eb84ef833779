/*
 * Drives an institution's placement visuals. Starting placement shows the plan overlay and raises
 * the hearth-area request event. Placing hides the overlay and raises the release event.
 * Cancelling raises only the release event.
 */
using UnityEngine;

namespace Rendania.Buildings
{
    public class InstitutionView : ProductionBuildingView
    {
        [SerializeField] SimplePlanOverlay planOverlay;

        public void ShowPlacingStarted(Building building)
        {
            planOverlay.Show(building);
            ShowHearthsArea();
        }

        public void ShowPlaced()
        {
            planOverlay.Hide();
            ReleaseHeartsArea();
        }

        public void ShowPlacingCanceled()
        {
            ReleaseHeartsArea();
        }

        void ShowHearthsArea()
        {
            // Pushes a value into the blackboard stream so other listeners can show the hearth
            // area.
            GameMB.GameBlackboardService.OnHearthAreaRequested.OnNext();
        }

        void ReleaseHeartsArea()
        {
            GameMB.GameBlackboardService.OnHearthAreaReleased.OnNext();
        }

        /// <summary>
        /// Keeps the overlay reference filled in when the component is set up in the editor.
        /// </summary>
        public override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(planOverlay, out planOverlay);
        }
    }
}
