/*
 * Blocks the villager death effect while active, registering the block in the effects service
 * under this effect's Name. Removal lifts the block by the same key. It is a flag effect with no
 * amount, always reported as positive.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/VillagerDeathEffectBlock")]
  public class VillagerDeathEffectBlockEffectModel : EffectModel
  {
    public override bool IsPerk => true;
    public override bool IsPositive => true;

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      // Keyed by Name, so each differently named effect holds its own block.
      SO.EffectsService.BlockVillagerDeathEffect(Name);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      // Uses the same key as OnApply; the Name must not change while the block is in place.
      SO.EffectsService.RemoveVillagerDeathEffectBlock(Name);
    }

    /// <summary>
    /// No amount to display, so the label is null.
    /// </summary>
    public override string GetAmountText() => null;

    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => SO.Settings.RewardColorCommonNegative;

    public override bool HasImpactOn(Buildings.BuildingModel building) => false;
  }
}
