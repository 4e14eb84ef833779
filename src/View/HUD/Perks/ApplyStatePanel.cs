/*
 * Tooltip state panel for applying, not removing: it shows a preview only when the hooked effect
 * has a dynamic state preview, and takes that text from the effect.
 */
using Rendania.Model.Effects;

namespace Rendania.View.HUD.Perks
{
  public class ApplyStatePanel : PerkTooltipStatePanel
  {
    protected override bool IsRemoval => false;

    protected override bool HasPreview(HookedEffectModel model) => model.hasDynamicStatePreview;

    protected override string GetPreviewText(HookedEffectModel hookedEffect, HookedEffectState hookState) =>
      hookedEffect.GetDynamicStatePreview(hookState);
  }
}
