/*
 * Adds a fractional rate to villagersBreakTimeRate in shared effect state while active and
 * subtracts it on removal, so instances stack by summing. A negative amount counts as positive.
 * The label and the description text are produced the same way, and the effect reports impact on
 * house buildings only.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Villagers Break Time Rate")]
  public class VillagersBreakTimeRateEffectModel : EffectModel
  {
    /// <summary>
    /// Defaults to 0, which leaves the rate unchanged.
    /// </summary>
    public float amount = 0;

    public override bool IsPerk => true;
    /// <summary>
    /// Inverted sign: a negative rate counts as a positive effect.
    /// </summary>
    public override bool IsPositive => amount < 0;
    protected override string FormatedDescription => TryFormat(description.Text, GetAmountText());
    protected override string GetDescriptionInfo => "{0} - amount as %";

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      SO.StateService.Effects.villagersBreakTimeRate += amount;
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      // Exact inverse of OnApply; amount must stay unchanged in between.
      SO.StateService.Effects.villagersBreakTimeRate -= amount;
    }

    public override string GetAmountText() => GetPercentage(amount);

    /// <summary>
    /// Same text as GetAmountText; no flagged variant is used here.
    /// </summary>
    public override string GetRawAmountText() => GetPercentage(amount);

    public override float GetFloatAmount() => amount;

    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => GetAmountColor(amount);

    /// <summary>
    /// Matched by type, so every HouseModel building, and only those, counts as affected.
    /// </summary>
    public override bool HasImpactOn(BuildingModel building) => building is HouseModel;
  }
}
