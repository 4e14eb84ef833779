/*
 * Perk effect that adds a float amount to the shared bonusReputationPenaltyPerReputation on apply
 * and subtracts it on remove. It counts as positive when amount is negative and affects no
 * building. It has no signed amount text, so the description uses the raw one-decimal text.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Bonus Reputation Penalty Per Reputation")]
  public class BonusReputationPenaltyPerReputationEffectModel : EffectModel
  {
    public override bool IsPerk => true;
    public override bool IsPositive => amount < 0f;

    public float amount = 0.1f;

    protected override string FormatedDescription => TryFormat(description.Text, GetRawAmountText());

    protected override string GetDescriptionInfo => "{0} - amount";

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      StateService.Effects.bonusReputationPenaltyPerReputation += amount;
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      StateService.Effects.bonusReputationPenaltyPerReputation -= amount;
    }

    public override string GetAmountText() => null;
    public override string GetRawAmountText() => $"{amount:0.0;0.0;}";
    public override float GetFloatAmount() => amount;
    protected override Sprite GetDefaultIcon() => overrideIcon;
    /// <summary>
    /// The color is chosen by sign alone: above zero gives the positive reputation color, and zero
    /// or below gives the common negative color.
    /// </summary>
    protected override Color GetTypeColor() => amount > 0f ? Settings.RewardColorPositiveReputation : Settings.RewardColorCommonNegative;
    public override bool HasImpactOn(Buildings.BuildingModel building) => false;

  }
}
