/*
 * Building asset base with a list of upgrade levels under the Upgrades category.
 * UpgradableBuilding reads these levels by index and treats the last index as the max level.
 */
using Rendania.Model;
using Rendania.Model.Effects;
using UnityEngine;

namespace Rendania.Buildings {
    public abstract class UpgradableBuildingModel : BuildingModel {

        protected const string CategoryUpgrades = "Upgrades";

        [Category(CategoryUpgrades)]
        public BuildingLevelModel[] levels;
    }
}
