/*
 * Meta reward that marks a building as essential in the persistent content. With forceUnlock set,
 * it also adds the building to the unlocked buildings. Text and icon come from the building.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/EssentialBuilding")]
public class EssentialBuildingMetaRewardModel : MetaRewardModel {

  public BuildingModel building;
  public bool forceUnlock;

  public LocaText displayName;
  public LocaText description;

  public override string DisplayName => GetText(displayName.key, building.displayName, building.Description);
  public override string Description => GetText(description.key, building.displayName, building.Description);
  public override Sprite Icon => building?.icon;
  public override bool IsPerk => true;

  protected override void OnConsume() {
    // A building missing from settings is logged, and the reward grants nothing.
    if (!SO.Settings.ContainsBuilding(building.Name)) {
      Log.Error(building.Name + " is inactive but set as a reward!");
      return;
    }

    // Both lists are checked first, so a repeat grant adds no duplicates, yet the rebuild below
    // still runs every time.
    if (!SO.MetaStateService.Content.essentialBuildings.Contains(building.Name)) {
      SO.MetaStateService.Content.essentialBuildings.Add(building.Name);
    }

    if (forceUnlock && !SO.MetaStateService.Content.buildings.Contains(building.Name)) {
      SO.MetaStateService.Content.buildings.Add(building.Name);
    }

    SO.MetaStateService.RebuildEmbarkBonuses();
  }

  public override string GetAmountText() { return null; }

}
}
