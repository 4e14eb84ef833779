/*
 * Adds amount to the shared bonusTradeRoutesRewards counter while the effect is active and takes
 * it back on removal. Several instances stack by summing. A positive amount counts as a positive
 * effect, and the effect can be drawn only when trade routes content fits.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenuAttribute(menuName = "Rendania/Effects/Trade Routes Bonus Rewards")]
  public class TradeRoutesBonusRewardsEffectModel : EffectModel
  {
    /// <summary>
    /// Flat value added to the counter. Negative values make the effect negative.
    /// </summary>
    public int amount = 1;

    public override bool IsPerk => true;
    public override bool IsPositive => amount > 0;
    protected override string FormatedDescription => TryFormat(description.Text, amount);
    protected override string GetDescriptionInfo => "{0} - amount";

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      // Additive, so two active copies with amount 1 raise the counter by 2.
      SO.StateService.Effects.bonusTradeRoutesRewards += amount;
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      // Exact inverse of OnApply. A changed amount between the two calls would leave the counter
      // off by the difference.
      SO.StateService.Effects.bonusTradeRoutesRewards -= amount;
    }

    public override string GetAmountText() => amount.ToString();

    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => GetAmountColor(amount);

    public override bool HasImpactOn(Buildings.BuildingModel building) => false;

    public override bool CanBeDrawn()
    {
      // Offered only when trade routes content fits.
      return base.CanBeDrawn() && SO.TradeRoutesService.IsTradeRoutesContentFitting();
    }
  }
}
