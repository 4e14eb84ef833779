/*
 * Sets the shared altarActive flag in StateService.Effects on apply and clears it on remove. Fits
 * always returns true, and the effect affects no building.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Altar Activation")]
  public class AltarActivationEffectModel : EffectModel
  {
    public override bool IsPerk => true;
    public override bool IsPositive => true;

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      StateService.Effects.altarActive = true;
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      // The flag is a plain bool, not a count, so removing one instance clears it even if another
      // instance is still applied.
      StateService.Effects.altarActive = false;
    }

    public override string GetAmountText() => null;
    protected override Sprite GetDefaultIcon() => overrideIcon;
    public override bool HasImpactOn(Buildings.BuildingModel building) => false;
    protected override Color GetTypeColor() => Settings.RewardColorCommonPositive;
    protected override bool Fits() => true;

  }
}
