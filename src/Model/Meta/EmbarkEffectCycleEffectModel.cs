/*
 * Cycle effect that wraps an EffectModel: name, icon, amounts and polarity all come from the
 * wrapped effect. Applying or removing it adds or removes that effect's name among the cycle
 * effects service's embark effects, and as a perk it is also registered in the perk service.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Cycle Effects/Embark Effect")]
public class EmbarkEffectCycleEffectModel : CycleEffectModel {

  public bool showAsModifier;
  public EffectModel effect;

  public LocaText description;

  public override string DisplayName => effect.DisplayName;
  public override Sprite Icon => effect.GetIcon();
  public override bool IsPerk => true;
  public override bool ShowAsModifier => showAsModifier;
  public override bool IsPositive => effect.IsPositive;

  /// <summary>
  /// The localized key receives the wrapped effect's description and its amount text as arguments.
  /// </summary>
  protected override string GetDescription() {
    return GetText(
      description.key,
      effect.Description,
      effect.GetAmountText()
    );
  }

  public override string GetAmountText() { return effect.GetAmountText(); }

  public override string GetRawAmountText() { return effect.GetRawAmountText(); }

  protected override void OnApply() { SO.CycleEffectsService.AddEmbarkEffect(effect.Name); }

  protected override void OnRemove() { SO.CycleEffectsService.RemoveEmbarkEffect(effect.Name); }

}
}
