/*
 * Changes the trade routes speed through the effects service while the effect is active, as a
 * fractional rate shown as a percentage. Removal grants the negated value, so apply and remove
 * cancel out. It is drawable only when trade routes content fits.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenuAttribute(menuName = "Rendania/Effects/Trade Routes Speed")]
  public class TradeRoutesSpeedEffectModel : EffectModel
  {
    /// <summary>
    /// A fraction, not a percent: 0.1 is formatted by GetPercentage as the displayed percentage.
    /// The Inspector limits it to -5..5.
    /// </summary>
    [Range(-5, 5)]
    public float amount = 0.1f;

    public override bool IsPerk => true;
    public override bool IsPositive => amount > 0;
    /// <summary>
    /// Unlike the raw integer effects, it passes the formatted percentage text into the
    /// description.
    /// </summary>
    protected override string FormatedDescription => TryFormat(description.Text, GetAmountText());
    protected override string GetDescriptionInfo => "{0} - amount as %";

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      SO.EffectsService.GrantTradeRoutesSpeed(amount);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      // The negated grant undoes OnApply as long as amount is unchanged.
      SO.EffectsService.GrantTradeRoutesSpeed(-amount);
    }

    public override string GetAmountText() => GetPercentage(amount);

    /// <summary>
    /// Exposes the raw fraction for callers that need the number, not the text.
    /// </summary>
    public override float GetFloatAmount() => amount;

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
