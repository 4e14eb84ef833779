using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
  /// <summary>
  /// Reward that unlocks a blueprint which replaces another: unlocking it locks the replaced
  /// blueprint and swaps the buildings of that model already placed.
  /// </summary>
  [CreateAssetMenu(menuName = "Rendania/Effects/Replace Building")]
  public class ReplaceBuildingEffectModel : BaseBuildingEffectModel
  {
    public override bool IsPerk => false;
    public override bool IsPositive => true;

    public bool showBlueprintTooltip = true;

    protected override string FormatedDescription => GetText(description.key, building?.displayName, building?.replaces?.displayName);

    protected override string GetDescriptionInfo => "{0} - building name, {1} - replaced building name";

    protected override void OnApply(EffectContextType contextType, int contextId)
      => GameContentService.Unlock(building);

    public override string GetAmountText() => "";
    protected override Sprite GetDefaultIcon() => building?.icon;
    protected override Color GetTypeColor() => Settings.RewardColorReplaceBuilding;
    public override bool HasImpactOn(BuildingModel building) => false;
  }
}
