/*
 * Base for perk effects driven by a float rate. The description receives the percentage text from
 * GetAmountText rather than the raw amount, and the color follows the amount's sign.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  public abstract class BaseRateAmountEffectModel : EffectModel
  {
    public override bool IsPerk => true;
    public float amount;

    protected override string FormatedDescription => TryFormat(description.Text, GetAmountText());

    protected override string GetDescriptionInfo => "{0} - amount as %";

    public override string GetAmountText() => GetPercentage(amount);
    public override float GetFloatAmount() => amount;
    protected override Sprite GetDefaultIcon() => overrideIcon;
    protected override Color GetTypeColor() => GetAmountColor(amount, reversed: false);

  }
}
