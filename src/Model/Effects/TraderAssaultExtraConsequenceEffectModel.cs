/*
 * Wraps another effect and registers its name in the traderAssaultExtraConsequence collection
 * while active, removing the name on removal. Description, amount, icon, colour, positivity and
 * building impact are all taken from the wrapped effect, so the effect field must be assigned.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Trader Assault Extra Consequence")]
  public class TraderAssaultExtraConsequenceEffectModel : EffectModel
  {
    /// <summary>
    /// Wrapped effect; every member below reads it without a null check.
    /// </summary>
    public EffectModel effect;

    public override bool IsPerk => true;
    public override bool IsPositive => effect.IsPositive;
    protected override string FormatedDescription => TryFormat(description.Text, effect.Description);
    protected override string GetDescriptionInfo => "{0} - effect description";

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      // Stores only the name, so the registry holds a reference by name rather than the effect
      // object.
      SO.StateService.Effects.traderAssaultExtraConsequence.Add(effect.Name);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      // Removes by the same name; the wrapped effect must not be swapped while this effect is
      // active.
      SO.StateService.Effects.traderAssaultExtraConsequence.Remove(effect.Name);
    }

    public override string GetAmountText() => effect.GetAmountText();

    /// <summary>
    /// The icon comes from the wrapped effect's GetIcon rather than overrideIcon.
    /// </summary>
    protected override Sprite GetDefaultIcon() => effect.GetIcon();

    protected override Color GetTypeColor() => effect.GetColor();

    public override bool HasImpactOn(Buildings.BuildingModel building) => effect.HasImpactOn(building);
  }
}
