/*
 * Capital contract that reports structure and upgrade levels, whether an upgrade is unlocked,
 * reached or can be bought for a structure, which level is in progress, and how many upgrades are
 * unlocked or whether any was bought.
 */
using Rendania.WorldMap;

namespace Rendania.Services.World {
  public interface ICapitalService : IService {
    int GetStructureLevel(CapitalStructureModel structure);
    int GetUpgradeLevel(CapitalUpgradeModel upgrade);
    bool IsUnlocked(CapitalUpgradeModel upgrade);
    bool CanUnlockUpgradesFromLevel(int level);
    bool IsLevelCurrentInProgress(int level);

    bool CanBeBought(CapitalStructureModel structure, 
      CapitalUpgradeModel upgrade);

    bool IsReached(CapitalStructureModel structure, CapitalUpgradeModel upgrade);

    int CountUnlockedUpgrades();
    bool AnyUpgradeBought();
  }
}
