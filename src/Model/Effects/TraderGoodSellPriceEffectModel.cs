/*
 * Changes the trader sell price rate for one good while the effect is active, keyed by the good's
 * Name in the effects service. Removal grants the negated amount for the same good, so the two
 * calls cancel. The good field must be set, and must not change while the effect is active, or
 * removal lands on another good.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Trader Good Sell Price Rate")]
  public class TraderGoodSellPriceEffectModel : EffectModel
  {
    /// <summary>
    /// Fractional rate shown as a percentage; positive values mark the effect as positive.
    /// </summary>
    public float amount;
    /// <summary>
    /// Picks the good whose rate changes; it is read without a null check.
    /// </summary>
    public GoodModel good;

    public override bool IsPerk => true;
    public override bool IsPositive => amount > 0;
    protected override string FormatedDescription => TryFormat(description.Text, GetRawAmountText());
    protected override string GetDescriptionInfo => "{0} - amount as %";

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      // Keyed by the good's Name, so two effects on the same good add up on one rate.
      SO.EffectsService.GrantTraderSellPriceRate(good.Name, amount);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      // The negated grant cancels OnApply only for the same good and amount.
      SO.EffectsService.GrantTraderSellPriceRate(good.Name, -amount);
    }

    /// <summary>
    /// Uses both extra GetPercentage flags for the label; the description uses the plain form.
    /// </summary>
    public override string GetAmountText() => GetPercentage(amount, true, true);

    public override string GetRawAmountText() => GetPercentage(amount);

    public override float GetFloatAmount() => amount;

    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => GetAmountColor(amount);

    public override bool HasImpactOn(BuildingModel building) => false;
  }
}
