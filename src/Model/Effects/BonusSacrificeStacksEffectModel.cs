/*
 * Perk effect that adds an integer amount to the shared bonusSacrificeStacks on apply and
 * subtracts it on remove. After each change it pushes EffectsService.OnSacrificeStacksChanged so
 * subscribers can react to the new total. Only hearths are affected, and Fits rejects the effect
 * while hearth sacrifice is blocked.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Bonus Sacrifice Stacks")]
  public class BonusSacrificeStacksEffectModel : EffectModel
  {
    public override bool IsPerk => true;
    public override bool IsPositive => amount > 0;

    public int amount = -1;

    protected override string FormatedDescription => TryFormat(description.Text, GetRawAmountText());

    protected override string GetDescriptionInfo => "{0} - amount";

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      StateService.Effects.bonusSacrificeStacks += amount;
      // This fires after the state update, so a subscriber reading bonusSacrificeStacks sees the
      // new value.
      EffectsService.OnSacrificeStacksChanged.OnNext();
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      StateService.Effects.bonusSacrificeStacks -= amount;
      EffectsService.OnSacrificeStacksChanged.OnNext();
    }

    public override string GetAmountText() => $"{amount:+0;-0}";
    /// <summary>
    /// For the default -1 this gives "1", while GetAmountText gives "-1".
    /// </summary>
    public override string GetRawAmountText() => $"{amount:0;0}";
    public override int GetIntAmount() => amount;
    protected override Sprite GetDefaultIcon() => overrideIcon;
    protected override Color GetTypeColor() => GetAmountColor(amount, reversed: true);
    public override bool HasImpactOn(BuildingModel building) => building is HearthModel;
    protected override bool Fits() => base.Fits() && !EffectsService.IsHearthSacrificeBlocked.Value;
  }
}
