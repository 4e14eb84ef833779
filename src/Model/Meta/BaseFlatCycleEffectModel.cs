/*
 * Base for cycle effects defined by one integer amount: name, icon and description come from its
 * own fields, it counts as a perk, and it is positive only when amount is above zero.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
public abstract class BaseFlatCycleEffectModel : CycleEffectModel {

  public int amount;
  public Sprite icon;

  public LocaText displayName;
  public LocaText description;

  public override string DisplayName => displayName.Text;

  public override Sprite Icon => icon;

  public override bool IsPerk => true;
  public override bool ShowAsModifier => false;
  public override bool IsPositive => amount > 0;

  protected override string GetDescription() { return GetText(description.key, GetRawAmountText()); }

  public override string GetAmountText() { return amount.ToString(); }

  /// <summary>
  /// The second format section has no minus sign, so a negative amount prints as its absolute
  /// value: -3 gives "3".
  /// </summary>
  public override string GetRawAmountText() { return string.Format("{0:0;0}", amount); }

}
}
