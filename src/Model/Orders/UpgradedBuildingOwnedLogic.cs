/*
 * Objective that counts buildings of one upgradable model at or above minLevel and completes once
 * the count reaches minAmount. InitState can seed the count from buildings already standing, and
 * OnBuildingUpgraded then adds to it as upgrades happen. The logic can be picked only when the
 * building is meta-unlocked.
 */
using System.Linq;
using UnityEngine;

namespace Rendania.Model.Orders
{
  [System.Serializable]
  public class UpgradedBuildingOwnedLogic : OrderLogic
  {
    public override OrderLogicType Type => OrderLogicType.UpgradedBuildingOwned;
    public override bool Timed => false;
    public override Sprite Icon => Config.upgradedBuildingOwned;
    public override Sprite TypeIcon => null;
    public override string DisplayName => GetText(Config.upgradedBuildingOwnedName.key, building.displayName);
    public override string Description => GetText(Config.upgradedBuildingOwnedDesc.key, minAmount, building.displayName);

    public int minAmount;
    public int minLevel;
    public Buildings.UpgradableBuildingModel building;
    public bool startWithCurrentValue;

    public override string GetAmountText() => minAmount.ToString();
    public override string GetAmountText(ObjectiveState state) => RichTextService.GetRichRangeText(state.amount, minAmount);

    public override void InitState(ObjectiveState state)
    {
      // Without startWithCurrentValue, the count keeps whatever state.amount already holds.
      if (!startWithCurrentValue)
        return;

      var buildings = BuildingsService.GetBuildings(building.Name);
      // A null result leaves the count unchanged.
      if (buildings == null)
        return;

      state.amount = buildings
        .Count((Buildings.Building b) =>
        (b.UpgradableState.level >= minLevel));
    }

    public override bool IsCompleted(ObjectiveState state) => state.amount >= minAmount;
    public override void Complete() { }

    /// <summary>
    /// Adds one when a building's upgrade brings it to minLevel; later upgrades of the same
    /// building add nothing.
    /// </summary>
    public void OnBuildingUpgraded(ObjectiveState state, Buildings.UpgradableBuilding building)
    {
      // The building is matched by model reference, so upgrades of other upgradable building types
      // are ignored.
      if (this.building != building.UpgradableModel)
        return;

      if (building.UpgradableState.level < minLevel)
        return;

      // Example with minLevel 2: an upgrade to level 3 returns here, because that building was
      // already counted when it reached level 2.
      if (building.UpgradableState.level > minLevel)
        return;

      state.amount++;
    }

    public override bool CanBePicked() => MetaConditionsService.IsUnlocked(building);
  }
}
