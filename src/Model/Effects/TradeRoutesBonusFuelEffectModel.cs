/*
 * Adds amount to the shared bonusTradeRoutesFuel counter while active and subtracts it on removal.
 * Several instances stack by summing. It is treated as positive when the amount is below zero, and
 * its colour uses the reversed scale to match.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Trade Routes Bonus Fuel")]
  public class TradeRoutesBonusFuelEffectModel : EffectModel
  {
    public int amount = 1;

    public override bool IsPerk => true;
    /// <summary>
    /// Inverted sign: a fuel bonus of -1 reports as positive and +1 as negative.
    /// </summary>
    public override bool IsPositive => amount < 0;
    protected override string FormatedDescription => TryFormat(description.Text, amount);
    protected override string GetDescriptionInfo => "{0} - amount";

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      SO.StateService.Effects.bonusTradeRoutesFuel += amount;
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      // Subtracts the same amount that OnApply added, so the counter returns to its value before
      // this effect.
      SO.StateService.Effects.bonusTradeRoutesFuel -= amount;
    }

    public override string GetAmountText() => amount.ToString();

    protected override Sprite GetDefaultIcon() => overrideIcon;

    /// <summary>
    /// Reversed so that the colour agrees with the inverted IsPositive.
    /// </summary>
    protected override Color GetTypeColor() => GetAmountColor(amount, reversed: true);

    public override bool HasImpactOn(Buildings.BuildingModel building) => false;

    public override bool CanBeDrawn()
    {
      // Offered only when trade routes content fits.
      return base.CanBeDrawn() && SO.TradeRoutesService.IsTradeRoutesContentFitting();
    }
  }
}
