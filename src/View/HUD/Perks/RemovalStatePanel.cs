/*
 * Removal-hook variant of the perk tooltip state panel. It lists only hooked-effect states flagged
 * as removal hooks and shows the effect's removal preview text for each.
 */
using Rendania.Model.Effects;

namespace Rendania.View.HUD.Perks
{
    public class RemovalStatePanel : PerkTooltipStatePanel
    {
        protected override bool IsRemoval => true;

        protected override bool HasPreview(HookedEffectModel model)
        {
            return model.hasRemovalDynamicStatePreview;
        }

        protected override string GetPreviewText(
            HookedEffectModel hookedEffect,
            HookedEffectState hookState)
        {
            return hookedEffect.GetRemovalDynamicStatePreview(hookState);
        }
    }
}
