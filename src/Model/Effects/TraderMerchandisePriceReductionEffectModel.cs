/*
 * Lowers the shared traderMerchandisePriceBonusRates by amount while active and restores it on
 * removal, so a negative amount raises that rate. For example, amount -0.1 adds 0.1 on apply and
 * subtracts it on remove. It counts as positive for negative amounts and uses the reversed colour
 * scale.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Trader Merchandise Price Reduction")]
  public class TraderMerchandisePriceReductionEffectModel : BaseRateAmountEffectModel
  {
    /// <summary>
    /// Inverted sign: positive when amount is below zero.
    /// </summary>
    public override bool IsPositive => amount < 0;

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      // Subtracts, so the sign of amount is the opposite of the change made to the stored rate.
      SO.StateService.Effects.traderMerchandisePriceBonusRates -= amount;
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      // Adds back what OnApply subtracted.
      SO.StateService.Effects.traderMerchandisePriceBonusRates += amount;
    }

    protected override Color GetTypeColor() => GetAmountColor(amount, reversed: true);

    public override bool HasImpactOn(BuildingModel building) => false;
  }
}
