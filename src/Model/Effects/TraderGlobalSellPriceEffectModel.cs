/*
 * Adds a fractional rate to the global trader sell price rate while the effect is active and
 * subtracts it on removal, so several instances stack by summing. It is positive when the amount
 * is above zero. Two texts are kept: the description uses the raw percentage, and the amount label
 * uses GetPercentage with both extra flags set.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Trader Global Sell Price Rate")]
  public class TraderGlobalSellPriceEffectModel : EffectModel
  {
    /// <summary>
    /// A fraction formatted as a percentage; it defaults to 0, which leaves the rate unchanged.
    /// </summary>
    public float amount;

    public override bool IsPerk => true;
    public override bool IsPositive => amount > 0;
    /// <summary>
    /// Raw percentage text fills {0}, so the description can differ from the amount label.
    /// </summary>
    protected override string FormatedDescription => TryFormat(description.Text, GetRawAmountText());
    protected override string GetDescriptionInfo => "{0} - amount as %";


    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      SO.StateService.Effects.traderGlobalSellPriceRate += amount;
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      // Exact inverse of OnApply; amount must stay unchanged in between.
      SO.StateService.Effects.traderGlobalSellPriceRate -= amount;
    }

    /// <summary>
    /// Both optional flags are set here, while the raw text uses the defaults.
    /// </summary>
    public override string GetAmountText() => GetPercentage(amount, true, true);

    public override string GetRawAmountText() => GetPercentage(amount);

    public override float GetFloatAmount() => amount;

    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => GetAmountColor(amount);

    public override bool HasImpactOn(BuildingModel building) => false;
  }
}
