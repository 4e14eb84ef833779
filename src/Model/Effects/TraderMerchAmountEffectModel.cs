/*
 * Adds a flat number of bonus trader merch slots to shared effect state while active and subtracts
 * them on removal, so several instances stack by summing. The label shows a signed number and the
 * description an unsigned one, both built with three-section .NET numeric format strings.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Trader Merch Amount")]
  public class TraderMerchAmountEffectModel : EffectModel
  {
    /// <summary>
    /// Applied as an integer delta to bonusTraderMerchSlots.
    /// </summary>
    [Tooltip("Flat amount. Stacks. Sum caped at 6.")]
    public int amount = 1;

    public override bool IsPerk => true;
    public override bool IsPositive => amount > 0;
    protected override string FormatedDescription => TryFormat(description.Text, GetRawAmountText());
    protected override string GetDescriptionInfo => "{0} - amount";

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      // Additive, so two copies with amount 1 add 2 slots.
      SO.StateService.Effects.bonusTraderMerchSlots += amount;
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      // Exact inverse of OnApply.
      SO.StateService.Effects.bonusTraderMerchSlots -= amount;
    }

    /// <summary>
    /// The first section prefixes positives with '+'. An explicit negative section suppresses
    /// .NET's automatic minus sign, so -2 shows the literal dash character written in that section
    /// followed by 2.
    /// </summary>
    public override string GetAmountText() => $"{amount:+0;‑0;}";

    /// <summary>
    /// The negative section has no sign, so -2 renders as "2".
    /// </summary>
    public override string GetRawAmountText() => $"{amount:0;0;}";

    public override int GetIntAmount() => amount;

    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => GetAmountColor(amount);

    public override bool HasImpactOn(Buildings.BuildingModel building) => false;
  }
}
