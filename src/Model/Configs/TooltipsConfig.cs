/*
 * Asset of tooltip delay values grouped by UI area, plus a text set for field tooltips and shared
 * tooltip settings.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Tooltips")]
    public class TooltipsConfig : SO
    {
        [Header("Default")]
        public float defaultDelay;

        [Header("Buildings")]
        public float buildingDelay;
        public float buildingConstructionDelay;
        public float buildingRemovalDelay;
        public float buildingUI;

        [Header("Map")]
        public float gladeIndicatorDelay;

        [Header("Fields")]
        public FieldTooltipConfig grassConfig;

        [Header("HUD")]
        public float harvestSlotDelay;

        [Header("Race & Resolve")]
        public float raceNeedDelay;
        public float raceResolveDelay;
        public float raceSlotDelay;
        public float resolveEffectDelay;

        [Header("Common")]
        public float goodsDelay;
        public float goodsMenuDelay;
        public float rewardDelay;
        public float metaRewardDelay;
        public float modelTooltipDelay;
        public float naturalResourceDelay = 1.0f;
        public float resourceDepositDelay = 1.0f;

        [Header("Global settings")]
        public TooltipSettings globalSettings;

        [Header("World Map")]
        public float capitalUpgradeDelay = 0.1f;

        [Header("Capital")]
        public float capitalStructureDelay = 0.1f;
    }

    /// <summary>
    /// Header and description text for a field tooltip, with its own delay that is separate from
    /// the delay values above.
    /// </summary>
    [Serializable]
    public class FieldTooltipConfig
    {
        public LocaText header;
        public LocaText description;
        public float delay;
    }
}
