/*
 * Collector view that shows a plan overlay while the building is being placed and hides it once
 * placement ends.
 */
using Rendania.Model;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    public class CollectorView : ProductionBuildingView
    {
        [SerializeField] private SimplePlanOverlay planOverlay = default;


        public void ShowPlacingStarted(Collector collector)
        {
            planOverlay.Show(collector);
        }

        public void ShowPlaced()
        {
            planOverlay.Hide();
        }


        public override void EditorSetUp()
        {
            base.EditorSetUp();
            // Finds the overlay component in the editor when it is not yet assigned.
            this.EnsureComponent(planOverlay, out planOverlay);
        }
    }
}
