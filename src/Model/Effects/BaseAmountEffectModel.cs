/*
 * Base for perk effects driven by one integer amount: the description formats amount as {0}, and
 * the amount text, int amount and color are all derived from it.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rendania.Model.Effects
{
  public abstract class BaseAmountEffectModel : EffectModel
  {
    public override bool IsPerk => true;
    public int amount = 1;

    protected override string FormatedDescription => TryFormat(description.Text, amount);

    protected override string GetDescriptionInfo => "{0} - amount";

    protected virtual bool HasAmountInfo => false;
    protected virtual string GetAmountInfo => "";

    /// <summary>
    /// The sign is always shown: 3 gives "+3" and -2 gives "-2", while 0 falls into the first
    /// section and gives "+0".
    /// </summary>
    public override string GetAmountText() => $"{amount:+0;-0}";
    public override int GetIntAmount() => amount;
    protected override Sprite GetDefaultIcon() => overrideIcon;
    protected override Color GetTypeColor() => GetAmountColor(amount, reversed: false);

  }
}
