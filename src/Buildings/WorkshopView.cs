/*
 * View for a workshop. While the workshop is being placed, it requests its network area through
 * the blackboard and shows a plan overlay. Once the workshop is placed, it releases that area and
 * hides the overlay. It also toggles a low-pressure icon and rebuilds the icon layout only when
 * that status changes.
 */
using UnityEngine;

namespace Rendania.Buildings
{
    public class WorkshopView : ProductionBuildingView
    {
        [SerializeField] SimplePlanOverlay planOverlay;
        [SerializeField] GameObject pressureIcon;

        bool lowPressureStatus;

        public void ShowPlacingStarted(Workshop workshop)
        {
            RequestArea(workshop);
            planOverlay.Show(workshop);
        }

        public void ShowPlaced(Workshop workshop)
        {
            ReleaseArea(workshop);
            planOverlay.Hide();
        }

        public void ShowLowWater(bool isLow)
        {
            // Returning early on an unchanged status avoids rebuilding the icons on every call.
            if (lowPressureStatus == isLow)
            {
                return;
            }

            lowPressureStatus = isLow;
            pressureIcon.SetActive(isLow);
            RebuildIcons();
        }

        public void RequestArea(Workshop workshop)
        {
            GameMB.GameBlackboardService.WorkshopNetworkRequested.OnNext(workshop);
        }

        public void ReleaseArea(Workshop workshop)
        {
            GameMB.GameBlackboardService.WorkshopNetworkReleased.OnNext(workshop);
        }

        public override void EditorSetUp()
        {
            base.EditorSetUp();

            EnsureComponent(planOverlay, out planOverlay);
            EnsureComponent(pressureIcon, out pressureIcon, "ToRotate/UI/PressureIcon");
        }
    }
}
