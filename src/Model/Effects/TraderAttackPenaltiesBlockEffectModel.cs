/*
 * Blocks trader attack penalties while the effect is active, registering the block in the effects
 * service under this effect's Name. Removal lifts it by the same key. It is a flag effect with no
 * amount, always counted as positive and coloured with the common positive colour.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Trader Attack Penalties Block")]
  public class TraderAttackPenaltiesBlockEffectModel : EffectModel
  {
    public override bool IsPerk => true;
    public override bool IsPositive => true;

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      // Keyed by Name, so each differently named effect holds its own block.
      SO.EffectsService.BlockTraderAttackPenalties(Name);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      // Must use the same key as OnApply to lift this effect's block.
      SO.EffectsService.RemoveTraderAttackPenaltiesBlock(Name);
    }

    /// <summary>
    /// Null because there is no amount to show.
    /// </summary>
    public override string GetAmountText() => null;

    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => SO.Settings.RewardColorCommonPositive;

    public override bool HasImpactOn(Buildings.BuildingModel building) => false;
  }
}
