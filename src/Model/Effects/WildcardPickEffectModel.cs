/*
 * Grants amount wildcard picks through the effects service when applied, and has no removal step.
 * It does not fit while TutorialService reports any tutorial for the current biome.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using static Rendania.WorldConstants;

namespace Rendania.Model.Effects {
  [CreateAssetMenu(menuName = "Rendania/Effects/Wildcard Pick")]
  public class WildcardPickEffectModel : EffectModel {
    public int amount = 1;

    public override bool IsPerk => false;
    public override bool IsPositive => true;

    protected override void OnApply(EffectContextType contextType, int contextId) {
      SO.EffectsService.GrantWildcardPick(amount);
    }

    public override string GetAmountText() => amount.ToString();

    public override int GetIntAmount() => amount;

    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => SO.Settings.RewardColorCommonPositive;

    public override bool HasImpactOn(Buildings.BuildingModel building) => false;

    /// <summary>
    /// Base fitness must also hold; the tutorial check only narrows it.
    /// </summary>
    protected override bool Fits() {
      return base.Fits()
          && !SO.TutorialService.IsAnyTutorial(SO.BiomeService.CurrentBiome);
    }
  }
}
