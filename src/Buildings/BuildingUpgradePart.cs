/*
 * Shows or hides one piece of a building from its upgrade state: either once the building reaches
 * the set level, or while one upgrade slot at that level is set. reverseActivation inverts the
 * result.
 */
using Rendania.View.Utils;
using UnityEngine;

namespace Rendania.Buildings {
public class BuildingUpgradePart : GameMB {

    [SerializeField]
    int level = 1;
    [SerializeField]
    bool reverseActivation;

    [SerializeField]
    bool specificUpgrade;
    [SerializeField]
    int upgradeIndex;

    public void Adjust(int currentLevel, bool[][] upgrades) 
        => SetActive(Reverse(ShouldBeActive(currentLevel, upgrades)));

    bool Reverse(bool value) => reverseActivation == false ? value : !value;

    bool ShouldBeActive(int currentLevel, bool[][] upgrades) {
        if (specificUpgrade) {
            // A level or slot missing from the table counts as not active.
            if (!upgrades.HasIndex(level)) { return false; }
            if (!upgrades[level].HasIndex(upgradeIndex)) { return false; }
            return upgrades[level][upgradeIndex];
        }
        return currentLevel >= level;
    }
}
}
