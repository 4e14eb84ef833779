/*
 * Cycle effect that changes a meta currency balance once when applied. It is not a perk, so Apply
 * skips the perk registry and only runs OnApply, and removing the effect leaves the balance as it
 * is.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Cycle Effects/Currency")]
public class CurrencyCycleEffectModel : BaseFlatCycleEffectModel {

  public MetaCurrencyRef currency;

  public override bool IsPerk => false;
  public override bool ShowAsModifier => false;

  protected override string GetDescription() {
    return GetText(
      description.key,
      currency.currency.good.GetNameWithIcon(),
      GetRawAmountText()
    );
  }

  protected override void OnApply() {
    // Zero also takes the Remove branch. A negative amount such as -5 removes 5 of the currency.
    if (amount > 0) {
      SO.MetaEconomyService.Add(currency.ToCurrency());
    } else {
      SO.MetaEconomyService.Remove(currency.ToCurrencyAbs());
    }
  }

  protected override void OnRemove() { }

  /// <summary>
  /// A positive effect can always be drawn; any other only while the player holds the absolute
  /// amount.
  /// </summary>
  public override bool CanBeDrawn() {
    return amount > 0 || SO.MetaEconomyService.Have(currency.ToCurrencyAbs());
  }

  public override string GetDrawLockReason() {
    return GetText(
      "CycleEffect_BlockedReason_Currency",
      GetRawAmountText(),
      currency.currency.good.GetNameWithIcon()
    );
  }

}
}
