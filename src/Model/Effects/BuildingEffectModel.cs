/*
 * Non-perk reward that unlocks its building through GameContentService when applied. Players can
 * interact with it only for workshops and institutions, where Interact asks the blackboard for a
 * building preview. It is never drawn while the biome lists the building as an obligatory
 * blueprint.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Building")]
  public class BuildingEffectModel : BaseBuildingEffectModel
  {
    public override bool IsPerk => false;
    public override bool IsPositive => true;
    public override bool CanInteract => HasPreview();

    /// <summary>
    /// Null-conditional access lets a missing building pass null name and description to GetText
    /// instead of throwing.
    /// </summary>
    protected override string FormatedDescription => GetText(description.key, building?.displayName, building?.Description);

    protected override string GetDescriptionInfo => "{0} - building name, {1} - building description";

    public bool showBlueprintTooltip = true;

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      GameContentService.Unlock(building);
    }

    public override string GetAmountText() => "";
    protected override Sprite GetDefaultIcon() => building?.icon;
    protected override Color GetTypeColor() => Settings.RewardColorBuildings;
    public override bool HasImpactOn(BuildingModel building) => false;

    public override void Interact()
    {
      BlackboardService.OnBuildingPreviewRequested.OnNext(building);
    }

    private bool HasPreview()
    {
      return building is WorkshopModel || building is InstitutionModel;
    }

    public override bool CanBeDrawn()
    {
      return base.CanBeDrawn() && !BiomeService.Blueprints.obligatoryBlueprints.Contains(building);
    }

  }
}
