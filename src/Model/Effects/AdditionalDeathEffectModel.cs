/*
 * Wraps another EffectModel and, while applied, keeps that effect's Name in
 * StateService.Effects.additionalDeathEffects: OnApply adds the name and OnRemove removes the same
 * name. Sign, amount text, icon, color and building impact are all taken from the wrapped effect.
 * The description formats its own text with the wrapped effect's description as {0}.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Additional Death Effect")]
  public class AdditionalDeathEffectModel : EffectModel
  {
    public override bool IsPerk => true;
    public override bool IsPositive => effect.IsPositive;
    protected override string FormatedDescription => TryFormat(description.Text, effect.Description);
    protected override string GetDescriptionInfo => "{0} - effect description";

    public EffectModel effect;

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      StateService.Effects.additionalDeathEffects.Add(effect.Name);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      StateService.Effects.additionalDeathEffects.Remove(effect.Name);
    }

    public override string GetAmountText() => effect.GetAmountText();
    protected override Sprite GetDefaultIcon() => effect.GetIcon();
    protected override Color GetTypeColor() => effect.GetColor();

    public override bool HasImpactOn(Buildings.BuildingModel building)
    {
      return effect.HasImpactOn(building);
    }

  }
}
