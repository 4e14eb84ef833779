/*
 * World-space variant of the glade tooltip. It fills the same view type with the glade's contents,
 * then animates in at a world transform using settings supplied by the caller and the config's
 * glade indicator delay.
 */
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.Glades.View
{
    public class GladeIndicatorWorldTooltip : WorldTooltip
    {
        [SerializeField] private GladeIndicatorTooltipView view;

        public void Show(Transform target, GladeState glade, TooltipSettings tooltipSettings)
        {
            view.SetUp(glade);
            AnimateShow(target, tooltipSettings);
        }

        protected override float GetShowDelay() => MB.Settings.tooltipsConfig.gladeIndicatorDelay;

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent<GladeIndicatorTooltipView>(view, out view);
        }
    }
}
