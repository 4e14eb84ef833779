/*
 * Handles meta-level ironman mode. It reports whether the mode is on and whether it was won or
 * lost. It manages capital upgrade picks: affordability, tiers, the current pick and the pick
 * limit. Failure rewards are built from a count of ironman losses.
 */
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.WorldMap;
using System.Collections.Generic;

namespace Rendania.Services
{
    public interface IIronmanService : IMetaService, IService
    {
        bool IsIronmanMode { get; }
        MetaConfig MetaConfig { get; }

        bool IsIronmanWon();
        bool IsIronmanLost();
        bool HasSeenCutscene();
        int GetCompletedPicks();
        bool HasReachedMaxPicks();
        bool IsCore(CapitalUpgradeModel model);
        bool CanAfford(CapitalUpgradeModel model);
        bool CanAffordAnyUpgrade();
        void Pick(CapitalUpgradeModel model);
        IronmanPickState GetCurrentPick();
        IronmanUpgradesTier FindTierFor(CapitalUpgradeModel model);
        int GetMaxFailureRewards();
        /// <summary>
        /// Takes the number of ironman losses and returns the currencies granted for them.
        /// </summary>
        List<MetaCurrency> GetFailuresRewards(int ironmanLosses);
    }
}
