/*
 * Holds capital upgrade progress: ids of all unlocked upgrades and of those unlocked in the
 * current cycle, plus the currency prices and integer refund values recorded per upgrade id.
 */
using System.Collections.Generic;
using Rendania.Model;

namespace Rendania.WorldMap
{
  public class CapitalState
  {
    public HashSet<string> unlockedUpgrades        = new HashSet<string>();
    public HashSet<string> currentCycleUnlockedUpgrades = new HashSet<string>();
    public Dictionary<string, MetaCurrency[]>     unlockedUpgradesPrices = new Dictionary<string, MetaCurrency[]>();
    public Dictionary<string, int> upgradesRefunds         = new Dictionary<string, int>();
  }
}
