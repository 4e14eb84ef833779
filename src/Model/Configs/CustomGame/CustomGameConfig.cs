/*
 * Asset holding the settings for a custom game. Each adjustable value has a default index beside
 * an array of FloatOption entries, and each entry pairs a number with a localized label. It also
 * holds fixed limits such as initial villagers, trade towns, seasonal effects and embark goods.
 */
using UnityEngine;

namespace Rendania.Model.Configs.CustomGame
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Custom Game")]
    public class CustomGameConfig : SO
    {
        [Header("Reputation")]
        public int reputationDefaultIndex = 1;
        public FloatOption[] reputationOptions;
        public int reputationPenaltyDefaultIndex = 1;
        public FloatOption[] reputationPenaltyOptions;
        public int reputationPenaltyRateDefaultIndex = 1;
        public FloatOption[] reputationPenaltyRateOptions;
        
        [Header("Villagers")]
        public int initialVillagers = 9;

        public BiomeBlueprintsConfig[] blueprintsConfigs;
        
        [Header("Villagers")]
        public int maxTradeTowns = 3;
        
        [Header("Seasons Duration")]
        public int drizzleDurationDefaultIndex = 1;
        public FloatOption[] drizzleDurationOptions;
        public int clearanceDurationDefaultIndex = 1;
        public FloatOption[] clearanceDurationOptions;
        public int stormDurationDefaultIndex = 1;
        public FloatOption[] stormDurationOptions;
        
        [Header("Seasonal Effects")]
        public int maxSeasonalEffects = 5;
        public int initialPositiveEffectsAmount = 2;
        
        [Header("Goods")]
        public int maxEmbarkGoodsAmount = 9999;
        public GoodRef[] embarkGoods;
        
        [Header("Blight")]
        public bool isBlightActiveDefault = true;
        public int blightFootprintDefaultIndex = 1;
        public FloatOption[] blightFootprintOptions;
        public int corruptionDefaultIndex = 1;
        public FloatOption[] corruptionOptions;
    }
    
    /// <summary>
    /// A selectable numeric value together with the label shown for it.
    /// </summary>
    public class FloatOption
    {
        public float amount;
        public LocaText label;
    }
}
