/*
 * View for shrines that shows a plan overlay during placing and hides it once placed. EditorSetUp
 * finds the overlay component.
 */
using Rendania.Model.Effects;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    public class ShrineView : BuildingView
    {
        [SerializeField] private SimplePlanOverlay planOverlay;

        public void ShowPlacingStarted(Shrine shrine)
        {
            planOverlay.Show(shrine);
        }

        public void ShowPlaced()
        {
            planOverlay.Hide();
        }

        public override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(out planOverlay);
        }
    }
}
