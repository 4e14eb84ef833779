/*
 * View for decorations. For tiered decorations it requests the hearth area on the blackboard when
 * placing starts and releases it when placing ends, moves or is cancelled. Once construction
 * completes it plays an optional looped 3D sound that stops when the view is destroyed.
 */
using DG.Tweening;
using Rendania.Model.Sound;
using UnityEngine;

namespace Rendania.Buildings
{
    public class DecorationView : BuildingView
    {
        [SerializeField] private SimplePlanOverlay planOverlay = default;
        [SerializeField] private SoundRef loopSound = default;


        public void ShowPlacingStarted(Decoration decoration)
        {
            planOverlay.Show(decoration);
            ShowHearthsArea(decoration);
        }

        public virtual void ShowPlaced(Decoration decoration)
        {
            planOverlay.Hide();
            // Placing always hides the overlay, while the area release only happens for tiered
            // decorations.
            ReleaseHeartsArea(decoration);
        }

        public void ShowMoved(Decoration decoration)
        {
            ReleaseHeartsArea(decoration);
        }

        public void ShowPlacingCanceled(Decoration decoration)
        {
            ReleaseHeartsArea(decoration);
        }

        private void ShowHearthsArea(Decoration decoration)
        {
            if (!decoration.model.hasDecorationTier)
                return;

            // Only tiered decorations raise the request, so untiered ones never need the matching
            // release.
            GameMB.GameBlackboardService.OnHearthAreaRequested.OnNext();
        }

        private void ReleaseHeartsArea(Decoration decoration)
        {
            if (!decoration.model.hasDecorationTier)
                return;

            GameMB.GameBlackboardService.OnHearthAreaReleased.OnNext();
        }

        public void ShowCompleted()
        {
            if (loopSound != null)
                MB.SoundsManager.Play3DLoopedSoundEffect(loopSound?.GetNext(), Position, ShouldStopMainLoop);
        }

        private bool ShouldStopMainLoop() => Destroyed;


        public override void EditorSetUp()
        {
            // The sleeping icon and the overlay are ensured before the base setup runs.
            EnsureComponent(sleepingIcon, out sleepingIcon, "UI/SleepingIcon");
            this.EnsureComponent(planOverlay, out planOverlay);
            base.EditorSetUp();
        }
    }
}
