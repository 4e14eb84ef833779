/*
 * Presents a relic building on top of ProductionBuildingView. It shows a plan overlay while
 * placing, drives animator parameters by name, and shows a no-action problem icon and a progress
 * bar. The progress bar is only visible when no problem icon is showing.
 */
using Rendania.Buildings.UI;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.View.Utils;
using UnityEngine;

namespace Rendania.Buildings
{
    public class RelicView : ProductionBuildingView
    {
        [SerializeField]
        SimplePlanOverlay planOverlay;
        [SerializeField]
        GameObject noActionIcon;
        [SerializeField]
        SpriteProgressBarWithCounter progressBar;

        public void ShowPlaced()
        {
            planOverlay.Hide();
        }

        public void ShowPlacingStarted(Relic relic)
        {
            planOverlay.Show(relic);
        }

        public void ShowAsActive(bool isActive)
        {
            animator.SetBool("isActive", isActive);
        }

        /// <summary>
        /// Returns early when the icon is missing or already in the requested state, so
        /// RebuildIcons runs only on a real change.
        /// </summary>
        public void ShowNoAction(bool isActive)
        {
            if (!noActionIcon || noActionIcon.activeSelf == isActive)
                return;

            noActionIcon.SetActive(isActive);
            RebuildIcons();
        }

        /// <summary>
        /// Names for which IsNone holds are skipped instead of being passed to the animator.
        /// </summary>
        public void ShowAnimation(string trigger)
        {
            if (trigger.IsNone())
                return;
            animator.SetTrigger(trigger);
        }

        public void SetAnimation(string trigger, bool isOn)
        {
            if (trigger.IsNone())
                return;
            animator.SetBool(trigger, isOn);
        }

        /// <summary>
        /// Any visible goods, action or workers icon hides the bar. The bar's values are only
        /// updated while it is shown.
        /// </summary>
        public void ShowProgress(bool isActive, float progress, float time)
        {
            bool show = isActive && !noGoodsIcon.activeSelf && !noActionIcon.activeSelf && !noWorkersIcon.activeSelf;
            progressBar.SetActive(show);
            if (!show)
                return;

            progressBar.Set(progress, time);
        }

        /// <summary>
        /// Passing true to GetComponentsInChildren also includes hooks on inactive children. Each
        /// hook is marked dirty after its type changes.
        /// </summary>
        void SetAllHooks(AnimHookType hookType)
        {
            foreach (var hook in GetComponentsInChildren<AnimationHook>(true))
            {
                hook.type = hookType;
                hook.SetAsDirty();
            }
        }

        /// <summary>
        /// Fills the serialized references. The no-action icon and progress bar are looked up at
        /// the given child paths.
        /// </summary>
        public override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(planOverlay, out planOverlay);
            this.EnsureComponent(animator, out animator);

            EnsureComponent(noActionIcon, out noActionIcon, "UI/ProblemIcon");
            this.EnsureComponent(progressBar, out progressBar, "UI/ProgressBar");
        }
    }
}
