/*
 * Capital structure asset whose description is a localized key, filled with a meta-state value
 * chosen by its logic type.
 */
using UnityEngine;
using Rendania.Model;
using Rendania.Services.Meta;

namespace Rendania.WorldMap
{
    [CreateAssetMenu(menuName = "Rendania/Capital/Structure")]
    public class CapitalStructureModel : SO
    {
        public enum StructureLogic
        {
            IndustryDistrict = 10,
            Library = 20,
            Provisioner = 30,
            Temple = 40,
            ResearchTower = 50,
            MerchantGuild = 60,
        }
        
        public LocaText displayName;
        public string descKey;
        public StructureLogic logic;
        public Sprite icon;
        public CapitalUpgradeModel[] upgrades;

        /// <summary>
        /// Provisioner, Temple and MerchantGuild pass one argument: bonus preparation points, bonus
        /// season rewards or the number of traders. With three traders, MerchantGuild calls
        /// GetText(descKey, 3). The other three types pass only the key, and any logic value not
        /// listed throws.
        /// </summary>
        public string GetDesc()
        {
            return logic switch
            {
                StructureLogic.IndustryDistrict => GetText(descKey),
                StructureLogic.Library => GetText(descKey),
                StructureLogic.Provisioner => GetText(descKey, MetaStateService.Perks.bonusPreparationPoints),
                StructureLogic.Temple => GetText(descKey, MetaStateService.Perks.bonusSeasonRewardsAmount),
                StructureLogic.ResearchTower => GetText(descKey),
                StructureLogic.MerchantGuild => GetText(descKey, MetaStateService.Content.traders.Count),
                _ => throw new System.NotImplementedException(logic.ToString()),
            };
        }
    }
}
