/*
 * Negative perk that blocks hearth sacrifice under this effect's name while applied and lifts that
 * block on removal; it only impacts hearths that have at least one sacrifice recipe.
 */
using UnityEngine;

namespace Rendania.Model.Effects {
  [CreateAssetMenu(menuName = "Rendania/Effects/Hearth Sacrifice Block")]
  public class HearthSacrificeBlockEffectModel : EffectModel {
    public override bool IsPerk => true;
    public override bool IsPositive => false;

    /// <summary>
    /// Name is the only key passed, so the context type and id play no part in the block.
    /// </summary>
    protected override void OnApply(EffectContextType contextType, int contextId)
      => SO.EffectsService.BlockHearthSacrifice(Name);

    protected override void OnRemove(EffectContextType contextType, int contextId)
      => SO.EffectsService.RemoveHearthSacrificeBlock(Name);

    public override string GetAmountText() => null;

    protected override Sprite GetDefaultIcon() => overrideIcon;

    public override bool HasImpactOn(Buildings.BuildingModel building)
      => building is Buildings.HearthModel hearth
      && hearth.sacrificeRecipes.Length > 0;

    protected override Color GetTypeColor() =>
      SO.Settings.RewardColorCommonNegative;
  }
}
