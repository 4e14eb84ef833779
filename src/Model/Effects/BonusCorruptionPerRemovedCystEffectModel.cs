/*
 * Perk effect that adds amount to the shared bonusCorruptionPerRemovedCyst value on apply and
 * subtracts it on remove, so the pair cancels only if amount is unchanged in between. It counts as
 * positive when amount is negative, affects only blight posts, and Fits only while blight is
 * active.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Bonus Corruption Per Removed Cyst")]
  public class BonusCorruptionPerRemovedCystEffectModel : EffectModel
  {
    public override bool IsPerk => true;
    public override bool IsPositive => amount < 0f;

    public int amount = -50;

    protected override string FormatedDescription => TryFormat(description.Text, GetRawAmountText());

    protected override string GetDescriptionInfo => "{0} - amount";

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      StateService.Effects.bonusCorruptionPerRemovedCyst += amount;
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      StateService.Effects.bonusCorruptionPerRemovedCyst -= amount;
    }

    public override string GetAmountText() => $"{amount:+0;-0}";
    /// <summary>
    /// Both format sections drop the sign: the default -50 gives "50" here but "-50" from
    /// GetAmountText.
    /// </summary>
    public override string GetRawAmountText() => $"{amount:0;0}";
    public override int GetIntAmount() => amount;
    protected override Sprite GetDefaultIcon() => overrideIcon;
    protected override Color GetTypeColor() => GetAmountColor(amount, reversed: true);
    public override bool HasImpactOn(Buildings.BuildingModel building) => building is Buildings.BlightPostModel;
    protected override bool Fits() => base.Fits() && ConditionsService.IsBlightActive();

  }
}
