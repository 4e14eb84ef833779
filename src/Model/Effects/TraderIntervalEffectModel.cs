/*
 * Changes the traders interval rate through the effects service while the effect is active, and
 * removal grants the negated value. The amount is a fraction shown as a percentage, and a positive
 * amount marks the effect as positive. The description receives the raw percentage, while the
 * label uses GetPercentage with both extra flags set.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Trader Interval")]
  public class TraderIntervalEffectModel : EffectModel
  {
    /// <summary>
    /// Defaults to 0, which grants nothing.
    /// </summary>
    public float amount;

    public override bool IsPerk => true;
    public override bool IsPositive => amount > 0;
    /// <summary>
    /// Fills {0} with the plain percentage, not the flagged label text.
    /// </summary>
    protected override string FormatedDescription => TryFormat(description.Text, GetRawAmountText());
    protected override string GetDescriptionInfo => "{0} - amount as %";    

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      // Grants go through the service rather than a state field.
      SO.EffectsService.GrantTradersIntervalRate(amount);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      // Cancels OnApply only if amount is unchanged.
      SO.EffectsService.GrantTradersIntervalRate(-amount);
    }

    /// <summary>
    /// Label text, formatted with both optional flags set.
    /// </summary>
    public override string GetAmountText() => GetPercentage(amount, true, true);

    public override string GetRawAmountText() => GetPercentage(amount);

    public override float GetFloatAmount() => amount;

    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => GetAmountColor(amount);

    public override bool HasImpactOn(BuildingModel building) => false;
  }
}
