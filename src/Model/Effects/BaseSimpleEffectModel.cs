/*
 * Base for perk effects with no amount: the amount text is null, the icon is overrideIcon, the
 * color is the default, and no building is affected.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  public abstract class BaseSimpleEffectModel : EffectModel
  {
    public override bool IsPerk => true;

    public override string GetAmountText() => null;
    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => GetDefaultColor();

    public override bool HasImpactOn(Buildings.BuildingModel building) => false;
  }
}
