/*
 * Passes a gatherer hut's placement and selection moments on to shared services and to its plan
 * overlay. Area requests go to the blackboard stream and deposit highlights go to the deposits
 * stream. Each Show call has a matching release, so callers must pair them to keep requests
 * balanced.
 */
using Rendania.Controller.Utils;
using UnityEngine;

namespace Rendania.Buildings
{
    public class GathererHutView : ProductionBuildingView
    {
        [SerializeField] private GathererHutPlanOverlay planOverlay;

        public void ShowPlacingStarted(GathererHut gathererHut)
        {
            // The area requested here is released by ShowPlaced, which also hides the overlay
            // shown below.
            RequestArea(gathererHut);
            planOverlay.Show(gathererHut);
        }

        public void ShowPlaced(GathererHut gathererHut)
        {
            ReleaseArea(gathererHut);
            planOverlay.Hide();
        }

        /// <summary>
        /// Pairs with HideArea, which releases both the area and the deposit highlight raised here.
        /// </summary>
        public void ShowArea(GathererHut hut)
        {
            RequestArea(hut);
            RequestHighlight(hut);
        }

        public void HideArea(GathererHut hut)
        {
            ReleaseArea(hut);
            ReleaseHighlight(hut);
        }

        private static void RequestHighlight(GathererHut hut)
        {
            GameMB.DepositsService.OnHighlightRequested.OnNext(hut);
        }

        private static void ReleaseHighlight(GathererHut hut)
        {
            GameMB.DepositsService.OnUnhiglightRequested.OnNext(hut);
        }

        private void RequestArea(GathererHut hut)
        {
            GameMB.GameBlackboardService.OnGathererAreaRequested.OnNext(hut);
        }

        private void ReleaseArea(GathererHut gathererHut)
        {
            GameMB.GameBlackboardService.OnGathererAreaReleased.OnNext(gathererHut);
        }

        public override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(planOverlay, out planOverlay);
        }
    }
}
