/*
 * Wraps a RecipeReward as a positive perk effect. Applying or removing the effect is passed
 * straight to the reward, and the building the reward reports drives the unlock, fitness and
 * impact checks.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using static Rendania.WorldConstants;

namespace Rendania.Model.Effects.Recipes {
  [CreateAssetMenu(menuName = "Rendania/Effects/Recipe")]
  public class RecipeEffectModel : EffectModel {
    public RecipeReward recipe;
    [SerializeField] bool HasToBePicked;

    public override bool IsPerk => true;
    public override bool IsPositive => true;
    protected override string FormatedDescription => TryFormat(description.Text, GetGradeText());
    protected override string GetDescriptionInfo => "{0} - recipe grade";

    private Buildings.BuildingModel AffectedBuilding => recipe.AffectedBuilding;

    protected override void OnApply(EffectContextType contextType, int contextId) {
      recipe.OnApply();
    }

    protected override void OnRemove(EffectContextType contextType, int contextId) {
      recipe.OnRemove();
    }

    public override string GetAmountText() => null;

    protected override Sprite GetDefaultIcon() => recipe?.GetIcon();

    protected override Color GetTypeColor() => SO.Settings.RewardColorRecipe;

    public override bool HasImpactOn(Buildings.BuildingModel building) => recipe.HasImpactOn(building);

    /// <summary>
    /// All three checks must pass. The base unlock must hold, and the affected building's name must
    /// be in the meta-state content. Only when HasToBePicked is set and IsGameActive is true must
    /// the building also be unlocked in the game content.
    /// </summary>
    public override bool IsUnlocked() {
      if (!base.IsUnlocked()) return false;
      if (!SO.MetaStateService.Content.buildings.Contains(AffectedBuilding.Name)) return false;
      if (HasToBePicked && IsGameActive && !SO.GameContentService.IsUnlocked(AffectedBuilding)) return false;
      return true;
    }

    protected override bool Fits() {
      return base.Fits() && SO.FitnessService.Fits(AffectedBuilding);
    }

    /// <summary>
    /// Builds an inline sprite tag from the lowercased grade name, so a grade named Gold gives
    /// "&lt;sprite name=gold&gt;".
    /// </summary>
    private string GetGradeText() {
      return $"<sprite name={recipe.Grade.Name.ToLowerInvariant()}>";
    }
  }
}
