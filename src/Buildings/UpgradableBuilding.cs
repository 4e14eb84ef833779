/*
 * Adds level upgrades to a building. Each model level lists required goods and perk options, and
 * the state keeps the current level plus a flag per level and option. Upgrading to level L takes
 * the goods from main storage, flags and applies one option, raises the level by one, refreshes
 * the view, calls OnUpgraded and publishes an event. Perks of all flagged options are previewed
 * while the building is picked, ended on unpick and removed when the building is removed.
 */
using Rendania.Model;
using System;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;
using Profession = Rendania.Model.ProfessionModel;

namespace Rendania.Buildings {
    
    public abstract class UpgradableBuilding : Building {

        protected override void RestoreBuilding() {
            base.RestoreBuilding();
            ShowUpgradesLevel();
        }

        protected virtual void OnUpgraded() { }

        public int GetCurrentLevel() {
            return UpgradableState.level;
        }

        public bool IsUpgraded(int level, int upgradeIndex) {
            return UpgradableState.upgrades[level][upgradeIndex];
        }
        
        public bool IsMaxLevelReached() {
            // The max level is the last model index, so 3 levels give a max of 2.
            return GetCurrentLevel() == GetMaxLevel();
        }
        
        private int GetMaxLevel() {
            return UpgradableModel.levels.Length - 1;
        }

        public bool CanUpgrade(
            int level,
            int upgradeIndex,
            Func<int, Good> goodPicker
        ) {
            // Only the next level qualifies: at level 1, only CanUpgrade(2, ...) can pass. It also
            // needs the option unflagged and every picked good available in main storage.
            return GetCurrentLevel() == level - 1
                   && !IsUpgraded(level, upgradeIndex)
                   && AllGoodsAvailableFor(level, goodPicker);
        }

        public void Upgrade(
            int level,
            int upgradeIndex,
            Func<int, Good> goodPicker
        ) {
            if (DebugModes.Assertions) {
                Assert.IsTrue(CanUpgrade(level, upgradeIndex, goodPicker),
                    $"Can't upgrade to level {level}:{upgradeIndex}");
            }
            // CanUpgrade is checked only under assertions. Goods are then taken before the perk is
            // applied and the level is raised.
            RemoveGoods(level, goodPicker);
            GrantUpgrade(level, upgradeIndex);
            RiseLevel();
            ShowUpgradesLevel();
            OnUpgraded();
            DispatchUpgradedEvent();
        }
        
        private bool AllGoodsAvailableFor(
            int level,
            Func<int, Good> goodPicker
        ) {
            // goodPicker(i) chooses the actual good for the i-th required set, so the model
            // supplies only the number of sets here.
            var goods = UpgradableModel.levels[level].requiredGoods;
            for (var i = 0; i < goods.Length; i++) {
                // Each good is checked on its own, so two picks of the same good are not added
                // together.
                if (!GameMB.StorageService.Main.IsAvailable(goodPicker(i))) {
                    return false;
                }
            }
            return true;
        }

        private void RemoveGoods(
            int level,
            Func<int, Good> goodPicker
        ) {
            var goods = UpgradableModel.levels[level].requiredGoods;
            for (var i = 0; i < goods.Length; i++) {
                GameMB.StorageService.Main.Remove(goodPicker(i));
            }
        }

        private void GrantUpgrade(int level, int upgradeIndex) {
            UpgradableState.upgrades[level][upgradeIndex] = true;
            // Apply receives this building, and RemoveAllUpgradesPerks later calls Remove on the
            // same options.
            UpgradableModel.levels[level].options[upgradeIndex].Apply(this);
        }

        private void RiseLevel() {
            UpgradableState.level += 1;
        }

        private void RemoveAllUpgradesPerks() {
            for (var l = 0; l < UpgradableState.upgrades.Length; l++) {
                for (var u = 0; u < UpgradableState.upgrades[l].Length; u++) {
                    if (UpgradableState.upgrades[l][u]) {
                        UpgradableModel.levels[l].options[u].Remove(this);
                    }
                }
            }
        }

        protected void PreviewStartAllUpgradesPerks() {
            for (var l = 0; l < UpgradableState.upgrades.Length; l++) {
                for (var u = 0; u < UpgradableState.upgrades[l].Length; u++) {
                    if (UpgradableState.upgrades[l][u]) {
                        UpgradableModel.levels[l].options[u].PreviewStart(this);
                    }
                }
            }
        }

        protected void PreviewEndAllUpgradesPerks() {
            for (var l = 0; l < UpgradableState.upgrades.Length; l++) {
                for (var u = 0; u < UpgradableState.upgrades[l].Length; u++) {
                    if (UpgradableState.upgrades[l][u]) {
                        UpgradableModel.levels[l].options[u].PreviewEnd(this);
                    }
                }
            }
        }

        protected override void OnPicked() {
            PreviewStartAllUpgradesPerks();
        }

        protected override void OnUnpick() {
            PreviewEndAllUpgradesPerks();
        }

        protected override void OnRemoved() {
            RemoveAllUpgradesPerks();
        }
        
        private void ShowUpgradesLevel() {
            BuildingView.ShowUpgradesLevel(
                UpgradableState.level,
                UpgradableState.upgrades
            );
        }

        public override void OnMovedAsCopy(Building original) {
            // A moved copy shows the original's level and upgrades, not its own.
            BuildingView.ShowUpgradesLevel(
                original.UpgradableState.level,
                original.UpgradableState.upgrades
            );
        }

        private void DispatchUpgradedEvent() {
            GameMB.GameBlackboardService.OnBuildingUpgraded.OnNext(this);
        }
    }
}
