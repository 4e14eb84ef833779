/*
 * Presents a house: its placement overlay, its inhabited animation flag and its missing-hearth
 * icon. It publishes hearth-area request and release events around placing, picking and moving, so
 * hearth ranges appear only during those interactions.
 */
using Rendania.Services;
using UI.Utils;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Rendania.Buildings
{
    public class HouseView : BuildingView
    {
        #region State

        const string InhabitedAnimFlag = "Inhabited";

        [SerializeField]
        HousePlanOverlay planOverlay;

        [SerializeField]
        GameObject noHearthIcon;

        [SerializeField]
        Animator animator;

        #endregion

        #region Api

        public void ShowPlacingStarted(House house)
        {
            planOverlay.Show(house);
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

        public void ShowMoved()
        {
            ReleaseHeartsArea();
        }

        public void ShowPicked()
        {
            ShowHearthsArea();
        }

        public void ShowUnpicked()
        {
            ReleaseHeartsArea();
        }

        void ShowHearthsArea()
        {
            GameBlackboardService.OnHearthAreaRequested.OnNext(Unit.Default);
        }

        void ReleaseHeartsArea()
        {
            GameBlackboardService.OnHearthAreaReleased.OnNext(Unit.Default);
        }

        public void ShowInhabited(int villagers)
        {
            // The animator is optional; houses without one skip the flag.
            if (animator)
            {
                animator.SetBool(InhabitedAnimFlag, villagers > 0);
            }
        }

        public void ShowHearthStatus(bool hasAccess)
        {
            // The icon should be active exactly when there is no access. If it already is, return
            // without rebuilding the icons.
            if (noHearthIcon.activeSelf != hasAccess)
            {
                return;
            }

            noHearthIcon.SetActive(!hasAccess);
            RebuildIcons();
        }

        #endregion

        #region Unity

        /// <summary>
        /// Base setup runs after this view's own references are filled.
        /// </summary>
        public override void EditorSetUp()
        {
            this.EnsureComponent(planOverlay, out planOverlay);
            this.EnsureComponent(animator, out animator);
            EnsureComponent(noHearthIcon, out noHearthIcon, "UI/ProblemIcon");
            base.EditorSetUp();
        }

        #endregion
    }
}
