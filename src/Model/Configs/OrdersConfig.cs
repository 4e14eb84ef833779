/*
 * Holds the sprites, localized texts and analytics labels used for orders, as one asset created
 * from the Rendania/Configs/Orders menu. It has no behaviour: every member is a public field read
 * directly, so renaming a field can drop the value already serialized in the asset. The sections
 * are split by kind of data, not by kind of order. One order kind's icon, name, objective and
 * description therefore sit in separate groups, some distance apart in the file.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Orders")]
    public class OrdersConfig : SO
    {
        /// <summary>
        /// Icon sprites for order kinds. Several kinds come as a set of three matching fields
        /// (plain, dangerous and forbidden), and several of those also have an InTime counterpart.
        /// Each is a separate field, so the asset needs a sprite assigned to each one.
        /// </summary>
        [Header("Icons")]
        public Sprite gladeDiscoveryIcon;
        public Sprite dangerousGladeDiscoveryIcon;
        public Sprite forbiddenGladeDiscoveryIcon;
        public Sprite gladeDiscoveryInTimeIcon;
        public Sprite dangerousGladeDiscoveryInTimeIcon;
        public Sprite forbiddenGladeDiscoveryInTimeIcon;
        public Sprite relicsResolvedInTimeIcon;
        public Sprite dangerousRelicsResolvedInTimeIcon;
        public Sprite forbiddenRelicsResolvedInTimeIcon;
        public Sprite relicResolvedIcon;
        public Sprite dangerousRelicResolvedIcon;
        public Sprite forbidenRelicResolvedIcon;
        public Sprite tradeGoodsIcon;
        public Sprite traderValueSoldIcon;
        public Sprite traderMerchandiseBoughtIcon;
        public Sprite naturalResourceDepletedIcon;
        public Sprite noNaturalResourceDepletedIcon;
        public Sprite tradeRouteFinishedIcon;
        public Sprite tradeRouteWithMinValueFinishedIcon;
        public Sprite tradeTownStandingLeveledUpIcon;
        public Sprite hostilityIcon;
        public Sprite hostilityBelowIcon;
        public Sprite cystsAmountIcon;
        public Sprite cystsRemovedIcon;
        public Sprite traderAssaultIcon;
        public Sprite starvingVillagersIcon;
        public Sprite anyWaterUsedIcon;
        public Sprite reputationGainedFromSourceIcon;
        public Sprite enginesConnectedIcon;
        public Sprite enginesLevelForTimeIcon;
        /// <summary>
        /// Unlike the fields around it, this name has no Icon suffix. The serialized value is tied
        /// to the exact field name, so renaming it needs a FormerlySerializedAs attribute to keep
        /// the sprite already assigned in the asset.
        /// </summary>
        public Sprite upgradedBuildingOwned;

        /// <summary>
        /// Logic sprites, kept apart from the order icons above. Some share a base with an icon
        /// there, such as gladeDiscoveryInTimeIcon and gladeDiscoveryInTimeLogicIcon, but they are
        /// still distinct fields that can hold different sprites.
        /// </summary>
        [Header("Logics Icons")]
        public Sprite buildingProductionLogicIcon;
        public Sprite deliverGoodsLogicIcon;
        public Sprite sacraficeGoodsLogicIcon;
        public Sprite sellGoodsLogicIcon;
        public Sprite changeIngredientLogicIcon;
        public Sprite needSatisfiedForTimeLogicIcon;
        public Sprite needServedLogicIcon;
        public Sprite gladeDiscoveryInTimeLogicIcon;
        public Sprite relicsResolvedInTimeLogicIcon;
        public Sprite tradeRouteWithMinValueFinishedLogicIcon;

        /// <summary>
        /// Localized display names. Fields ending in LogicName and fields ending only in Name sit
        /// in the same group. No name is derived from another field, so a kind's name, objective
        /// and description each need their own LocaText.
        /// </summary>
        [Header("Names")]
        public LocaText raceResolveForTimeName;
        public LocaText raceAmountForTimeName;
        public LocaText needSatisfiedName;
        public LocaText needSatisfiedForTimeName;
        public LocaText needsCategorySatisfiedName;
        public LocaText needsCategorySatisfiedForTimeName;
        public LocaText gladeDiscoveryName;
        public LocaText dangerousGladeDiscoveryName;
        public LocaText forbiddenGladeDiscoveryName;
        public LocaText gladeDiscoveryInTimeName;
        public LocaText dangerousGladeDiscoveryInTimeName;
        public LocaText forbiddenGladeDiscoveryInTimeName;
        public LocaText relicsResolvedInTimeName;
        public LocaText dangerousRelicsResolvedInTimeName;
        public LocaText forbiddenRelicsResolvedInTimeName;
        public LocaText relicResolvedName;
        public LocaText dangerousRelicResolvedName;
        public LocaText forbidenRelicResolvedName;
        public LocaText professionAmountLogicName;
        public LocaText professionRaceAmountLogicName;
        public LocaText buildingProductionLogicName;
        public LocaText goodProducedLogicName;
        public LocaText tradeGoodsName;
        public LocaText traderTransactionValueName;
        public LocaText traderMerchandiseBoughtName;
        public LocaText sellGoodLogicName;
        public LocaText sacrafuceGoodLogicName;
        public LocaText naturalResourceDepletedLogicName;
        public LocaText noNaturalResourceDepletedLogicName;
        public LocaText tradeRouteFinishedLogicName;
        public LocaText tradeRouteWithMinValueFinishedLogicName;
        public LocaText tradeTownStandingLeveledUpLogicName;
        public LocaText hubLeveledUpLogicName;
        public LocaText hostilityLogicName;
        public LocaText hostilityBelowLogicName;
        public LocaText cystsAmountLogicName;
        public LocaText cystsRemovedLogicName;
        public LocaText traderAssaultLogicName;
        public LocaText upgradedBuildingOwnedName;
        public LocaText enginesConnectedName;
        public LocaText reputationGainedFromSourceLogicName;
        public LocaText starvingVillagersName;
        public LocaText enginesAmountName;
        public LocaText anyEnginesAmountName;
        public LocaText waterUsedName;
        public LocaText anyWaterUsedName;
        public LocaText enginesLevelForTimeName;
        public LocaText starvingVillagersByRaceName;

        /// <summary>
        /// Objective texts exist here only for the glade, relic, water and engine kinds. One more
        /// objective text, for trade routes with a minimum value, is declared further down among
        /// the descriptions.
        /// </summary>
        [Header("Objectives")]
        public LocaText gladeDiscoveryObjective;
        public LocaText dangerousGladeDiscoveryObjective;
        public LocaText forbiddenGladeDiscoveryObjective;
        public LocaText gladeDiscoveryInTimeObjective;
        public LocaText dangerousGladeDiscoveryInTimeObjective;
        public LocaText forbiddenGladeDiscoveryInTimeObjective;
        public LocaText relicsResolvedInTimeObjective;
        public LocaText dangerousRelicsResolvedInTimeObjective;
        public LocaText forbiddenRelicsResolvedInTimeObjective;
        public LocaText relicResolvedObjective;
        public LocaText dangerousRelicResolvedObjective;
        public LocaText forbidenRelicResolvedObjective;
        public LocaText waterUsedObjective;
        public LocaText anyWaterUsedObjective;
        public LocaText enginesAmountObjective;
        public LocaText anyEnginesAmountObjective;

        /// <summary>
        /// Localized descriptions. This set does not mirror the names one to one:
        /// deliverGoodLogicDesc and decorationsOwningDesc have no matching name field, and
        /// needsCategoryServedDesc sits where the names section has needsCategorySatisfiedName.
        /// </summary>
        [Header("Descriptions")]
        public LocaText raceResolveForTimeDesc;
        public LocaText raceAmountForTimeDesc;
        public LocaText needSatisfiedForTimeDesc;
        public LocaText needsCategoryServedDesc;
        public LocaText needsCategorySatisfiedForTimeDesc;
        public LocaText gladeDiscoveryLogicDesc;
        public LocaText dangerousGladeDiscoveryLogicDesc;
        public LocaText forbiddenGladeDiscoveryLogicDesc;
        public LocaText gladeDiscoveryLogicInTimeDesc;
        public LocaText dangerousGladeDiscoveryLogicInTimeDesc;
        public LocaText forbiddenGladeDiscoveryLogicInTimeDesc;
        public LocaText relicsResolvedLogicInTimeDesc;
        public LocaText dangerousRelicsResolvedLogicInTimeDesc;
        public LocaText forbiddenRelicsResolvedLogicInTimeDesc;
        public LocaText relicResolvedLogicDesc;
        public LocaText dangerousRelicResolvedLogicDesc;
        public LocaText forbidenRelicResolvedLogicDesc;
        public LocaText professionAmountLogicDesc;
        public LocaText professionRaceAmountLogicDesc;
        public LocaText tradeGoodsLogicDesc;
        public LocaText traderTransactionValueLogicDesc;
        public LocaText traderMerchandiseBoughtLogicDesc;
        public LocaText buildingProductionLogicDesc;
        public LocaText goodProducedLogicDesc;
        public LocaText sellGoodLogicDesc;
        public LocaText deliverGoodLogicDesc;
        public LocaText sacrafuceGoodLogicDesc;
        public LocaText naturalResourceDepletedLogicDesc;
        public LocaText noNaturalResourceDepletedLogicDesc;
        public LocaText tradeRouteFinishedLogicDesc;
        public LocaText tradeRouteWithMinValueFinishedLogicDesc;
        /// <summary>
        /// An objective text declared inside the Descriptions group. Header only affects inspector
        /// layout, so this position changes nothing for code that reads the field.
        /// </summary>
        public LocaText tradeRouteWithMinValueFinishedLogicObjective;
        public LocaText tradeTownStandingLeveledUpLogicDesc;
        public LocaText hubLeveledUpLogicDesc;
        public LocaText hostilityLogicDesc;
        public LocaText hostilityBelowLogicDesc;
        public LocaText cystsAmountLogicDesc;
        public LocaText cystsRemovedLogicDesc;
        public LocaText traderAssaultLogicDesc;
        public LocaText upgradedBuildingOwnedDesc;
        public LocaText enginesConnectedDesc;
        public LocaText reputationGainedFromSourceLogicDesc;
        public LocaText starvingVillagersDesc;
        public LocaText starvingVillagersByRaceDesc;
        public LocaText decorationsOwningDesc;
        public LocaText enginesAmountDesc;
        public LocaText anyEnginesAmountDesc;
        public LocaText enginesLevelForTimeDesc;
        public LocaText waterUsedDesc;
        public LocaText anyWaterUsedDesc;

        /// <summary>
        /// Plain string labels with the defaults Regular, Relic and Seal. The initializers apply
        /// only when the asset is created or the component is reset; after that, the values
        /// serialized in the asset take precedence.
        /// </summary>
        [Header("Icons")]
        public string analyticsTypeDefault = "Regular";
        public string analyticsTypeRelic = "Relic";
        public string analyticsTypeSeal = "Seal";
    }
}
