/*
 * Asset of trade settings: the force-arrival prompt and cost values, the death-reason text used
 * for assaults, and trader weight tables keyed by a minimum city score.
 */
using Rendania.Model.Trade;
using System;
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Trade Config")]
    public class TradeConfig : SO
    {
        public LocaText forceArrivalReputationPrompt;

        [Header("Assault")]
        public LocaText villagerDeathReason;

        [Header("Traders")]
        public TradersRange[] ranges;

        [Header("Forcing")]
        public float forceCost = 1;
        public float forceCostMultiplayer = 2;
        public float forceArrivalProgress = 0.95f;
    }

    [Serializable]
    public class TradersRange
    {
        public int minCityScore;
        public TraderChance[] weights;
    }

    [Serializable]
    public class TraderChance : IWeightable<TraderModel>
    {
        /// <summary>
        /// Range limits only the inspector slider to 1 through 100. Values set in the asset file or
        /// from code are not clamped by it.
        /// </summary>
        [Range(1, 100)]
        [SerializeField] private int weight = 10;

        [SerializeField] private TraderModel trader;

        public int Weight
        {
            get
            {
                return this.weight;
            }
        }

        public TraderModel Value
        {
            get
            {
                return this.trader;
            }
        }
    }
}
