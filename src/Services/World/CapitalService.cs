/*
 * Answers questions about capital structures and their upgrades from the profile's meta state:
 * which upgrades are unlocked, what level a structure has reached, and whether an upgrade can be
 * bought. A structure's upgrades form an ordered chain. An upgrade is reachable only when every
 * earlier upgrade in that structure's array is unlocked and the player's meta level is at least
 * the upgrade's required level. Buying it also needs its price to be available in the meta
 * economy. Unlocks are stored by upgrade name, so unlock checks compare names.
 */
using System;
using System.Linq;
using Rendania.Model.Configs;
using Rendania.WorldMap;

namespace Rendania.Services.World
{
    public class CapitalService : Service, ICapitalService
    {
        public int GetStructureLevel(CapitalStructureModel structure)
        {
            // In ironman mode the unlocked set is ignored, and every structure reports level 1.
            if (Serviceable.IronmanService.IsIronmanMode) return 1;
            
            // Level is the count of unlocked upgrades in the structure; a structure with three
            // upgrades, the first two unlocked, gives 2.
            return structure.upgrades.Count(IsUnlocked);
        }

        public bool IsUnlocked(CapitalUpgradeModel upgrade)
        {
            return Serviceable.MetaStateService.Capital.unlockedUpgrades.Contains(upgrade.Name);
        }

        public int CountUnlockedUpgrades()
        {
            return Serviceable.MetaStateService.Capital.unlockedUpgrades.Count;
        }

        public bool AnyUpgradeBought()
        {
            return CountUnlockedUpgrades() > 0;
        }

        public bool IsLevelCurrentInProgress(int level)
        {
            // A level the player has already reached is never the one in progress. Otherwise a
            // level is in progress when the previous level is reached (or it is level 1) and the
            // next one is not (or it is the last). Example: with meta level 3, asking for 4 gives
            // true because 3 is reached, and asking for 5 gives false because 4 is not.
            if (CanUnlockUpgradesFromLevel(level))
                return false;

            return (IsFirst(level) || CanUnlockUpgradesFromLevel(level - 1))
                   && (IsLast(level) || CanUnlockUpgradesFromLevel(level + 1) == false);
        }

        private bool IsFirst(int level)
        {
            return level == 1;
        }

        private bool IsLast(int level)
        {
            // The last level is the final index of the ironman meta config's levels array.
            return level == Serviceable.IronmanService.MetaConfig.levels.Length - 1;
        }

        public bool CanBeBought(CapitalStructureModel structure, CapitalUpgradeModel upgrade)
        {
            return IsReached(structure, upgrade) && CanAffordUnlock(upgrade);
        }

        public bool IsReached(CapitalStructureModel structure, CapitalUpgradeModel upgrade)
        {
            return AllPreviousBought(structure, upgrade)
                   && IsLevelCompleted(upgrade.requiredLevel);
        }

        public bool CanUnlockUpgradesFromLevel(int level)
        {
            return IsLevelCompleted(level);
        }

        private bool IsLevelCompleted(int level)
        {
            return Serviceable.MetaStateService.Level.level >= level;
        }

        private bool AllPreviousBought(CapitalStructureModel structure, CapitalUpgradeModel model)
        {
            // Walks the upgrades in array order, returning true as soon as the target is met and
            // false at the first locked upgrade before it, so the first upgrade of a structure
            // passes this check.
            foreach (var upgrade in structure.upgrades)
            {
                if (upgrade == model) return true;
                if (IsUnlocked(upgrade) == false) return false;
            }

            // Reaching the end of the loop without meeting the upgrade means the caller paired it
            // with a structure that does not contain it, and this is reported as an exception
            // rather than as false.
            throw new Exception($"{model.Name} is not upgrade for {structure.Name}");
        }

        private bool CanAffordUnlock(CapitalUpgradeModel model)
        {
            return Serviceable.MetaEconomyService.Have(model.price);
        }

        public int GetUpgradeLevel(CapitalUpgradeModel upgrade)
        {
            var structure = Serviceable.Settings.capitalStructures
                .FirstOrDefault(s => s.upgrades.Contains(upgrade));

            // Returns the 1-based position of the upgrade in the first configured structure that
            // contains it, or -1 when no structure does; the second upgrade of a structure gives
            // 2.
            return structure != null ? Array.IndexOf(structure.upgrades, upgrade) + 1 : -1;
        }
    }
}
