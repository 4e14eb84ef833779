/*
 * Screen-space tooltip for a glade indicator. Show fills the shared view with the glade's
 * contents, then starts the show animation at the target after the glade indicator delay from the
 * tooltip config.
 */
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.Glades.View
{
    public class GladeIndicatorTooltip : Tooltip
    {
        [SerializeField] private GladeIndicatorTooltipView view;

        public void Show(RectTransform target, GladeState glade)
        {
            view.SetUp(glade);
            AnimateShow(target);
        }

        protected override float GetShowDelay() => MB.Settings.tooltipsConfig.gladeIndicatorDelay;

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent<GladeIndicatorTooltipView>(view, out view);
        }
    }
}
