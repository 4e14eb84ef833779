/*
 * Adds the inherited integer amount to the shared bonusWaterTanksCapacity on apply and subtracts
 * it on remove; a positive amount counts as positive, and only extractors and rain catchers are
 * affected.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Water Tanks Capacity")]
  public class BonusWaterTanksCapacityEffectModel : BaseAmountEffectModel
  {
    public override bool IsPositive => amount > 0f;

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      StateService.Effects.bonusWaterTanksCapacity += amount;
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      StateService.Effects.bonusWaterTanksCapacity -= amount;
    }

    public override bool HasImpactOn(BuildingModel building) => building is ExtractorModel || building is RainCatcherModel;
  }
}
