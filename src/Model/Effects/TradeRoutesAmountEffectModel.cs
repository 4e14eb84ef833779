/*
 * Changes the trade routes amount through the effects service while the effect is active. Removal
 * passes the negated amount, so apply followed by remove nets to zero. The effect is offered only
 * when trade routes content fits.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Trade Routes Amount")]
  public class TradeRoutesAmountEffectModel : EffectModel
  {
    /// <summary>
    /// The Range attribute limits Inspector input to -5..5; a negative value counts as a negative
    /// effect.
    /// </summary>
    [Range(-5, 5)]
    public int amount = 4;

    public override bool IsPerk => true;
    public override bool IsPositive => amount > 0;
    /// <summary>
    /// Fills the {0} placeholder of the description with the raw integer.
    /// </summary>
    protected override string FormatedDescription => TryFormat(description.Text, amount);
    protected override string GetDescriptionInfo => "{0} - amount";

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      SO.EffectsService.GrantTradeRoutesAmount(amount);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      // Must undo exactly what OnApply granted, so amount must stay unchanged while the effect is
      // active.
      SO.EffectsService.GrantTradeRoutesAmount(-amount);
    }

    public override string GetAmountText() => amount.ToString();

    public override int GetIntAmount() => amount;

    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => GetAmountColor(amount);

    public override bool HasImpactOn(Buildings.BuildingModel building) => false;

    public override bool CanBeDrawn()
    {
      // Adds the trade routes content check to the base draw rules.
      return base.CanBeDrawn() && SO.TradeRoutesService.IsTradeRoutesContentFitting();
    }
  }
}
