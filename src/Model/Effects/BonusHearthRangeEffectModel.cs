/*
 * Adds the inherited integer amount to the shared bonusHearthRange on apply and subtracts it on
 * remove; a positive amount counts as positive, and only hearths are affected.
 */
using UnityEngine;
using Rendania.Buildings;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Bonus Hearth Range")]
  public class BonusHearthRangeEffectModel : BaseAmountEffectModel
  {
    public override bool IsPositive => amount > 0f;

    /// <summary>
    /// Turns on the amount note below, which says this effect is supported only as an early
    /// modifier.
    /// </summary>
    protected override bool HasAmountInfo => true;
    protected override string GetAmountInfo => "Supported only as early modifier";

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      StateService.Effects.bonusHearthRange += amount;
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      StateService.Effects.bonusHearthRange -= amount;
    }

    public override bool HasImpactOn(BuildingModel building) => building is HearthModel;
  }
}
