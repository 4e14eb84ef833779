/*
 * Reports meta progression: buying a capital upgrade and each meta level-up. Both events carry the
 * lifetime amount of every meta currency from MetaEconomyService. The level-up event also gives,
 * for each capital structure, how many of its upgrades are unlocked, plus the highest won
 * difficulty and the highest won seal.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Services.Analytics
{
    public class MetaEconomyAnalytics : BaseAnalytics
    {
        const string LevelUp = "meta_level_up";
        const string UpgradeBought = "meta_upgrade_bought";
        const string Upgrade = "upgrade";
        const string HighestDiff = "highest_diffi_won";
        const string HighestSeal = "highest_seal";
        const string CapitalStructurePrefix = "structure_";

        
        public MetaEconomyAnalytics(IAnalyticsSender sender) : base(sender) {}
        
        
        public void SendUpgradeBought(CapitalUpgradeModel upgrade)
        {
            SendEvent(UpgradeBought, CreateUpgradeBought(upgrade));
        }


        Dictionary<string, object> CreateUpgradeBought(CapitalUpgradeModel upgrade)
        {
            Dictionary<string, object> result = new();
            
            result.Add(Upgrade, upgrade.Name);

            foreach (var currency in Settings.metaCurrencies)
            {
                // Keys here are structure_ followed by the currency name, while the level-up event
                // uses the bare currency name.
                result.Add($"{CapitalStructurePrefix}{currency.Name}", MetaEconomyService.GetLifetimeAmount(currency));
            }

            return result;
        }


        public void SendMetaLevelUp()
        {
            SendEvent(LevelUp, CreateLevelUpParamters());
        }


        Dictionary<string, object> CreateLevelUpParamters()
        {
            Dictionary<string, object> result = new();

            foreach (var currency in Settings.metaCurrencies)
            {
                // Currency and structure names share one dictionary. A name found in both lists
                // makes Add throw before anything is sent.
                result.Add(currency.Name, MetaEconomyService.GetLifetimeAmount(currency));
            }

            // capital structures
            foreach (var structure in Settings.capitalStructures)
            {
                result.Add(structure.Name, GetStructureLevel(structure));
            }

            // overall progress
            result.Add(HighestDiff, MetaStateService.Stats.highestWonDifficulty);
            result.Add(HighestSeal, GetHighestWonSealIndex());

            return result;
        }


        int GetHighestWonSealIndex()
        {
            if (MetaStateService.Stats.highestWonSeal.IsNone())
            {
                // -1 means no seal has been won yet; otherwise the won seal's difficulty index is
                // sent.
                return -1;
            }
            
            return Settings.GetWorldSeal(MetaStateService.Stats.highestWonSeal).difficulty.index;
        }


        int GetStructureLevel(CapitalStructureModel structure)
        {
            // Counts the structure's upgrades whose names are in the unlocked set: a structure
            // with 2 of its 5 upgrades unlocked reports 2.
            return structure.upgrades.Count(IsUnlocked);
        }


        bool IsUnlocked(CapitalUpgradeModel upgrade)
        {
            return MetaStateService.Capital.unlockedUpgrades.Contains(upgrade.Name);
        }
    }

}
