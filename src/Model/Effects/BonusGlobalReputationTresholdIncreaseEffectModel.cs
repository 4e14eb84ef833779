/*
 * Adds the inherited integer amount to the shared bonusGlobalReputationTresholdIncrease on apply
 * and subtracts it on remove. A negative amount counts as positive, and the color lookup passes
 * reversed: true to match; no building is affected.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Bonus Global Reputation Treshold Increase")]
  public class BonusGlobalReputationTresholdIncreaseEffectModel : BaseAmountEffectModel
  {
    public override bool IsPositive => amount < 0f;

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      StateService.Effects.bonusGlobalReputationTresholdIncrease += amount;
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      StateService.Effects.bonusGlobalReputationTresholdIncrease -= amount;
    }

    public override bool HasImpactOn(Buildings.BuildingModel building) => false;
    protected override Color GetTypeColor() => GetAmountColor(amount, reversed: true);

  }
}
