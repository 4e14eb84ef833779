/*
 * Asset of trade route tuning: extension price, town frame sprites, fuel good, standing levels,
 * town and offer limits, and the factors used when generating routes.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Trade Routes Config")]
    public class TradeRoutesConfig : SO
    {
        public GoodRef extendingPrice;

        [Header("Icons")]
        public Sprite capitalTownFrame;
        public Sprite playerTownFrame;

        [Header("Fuel")]
        public GoodModel fuel;

        [Header("Standing Levels")]
        public StandingLevel[] standingLevels;

        public int maxTowns = 4;
        public int maxTownDistance = 10;

        [Header("Offers")]
        public int initialOffers = 2;
        public int offersToExtended = 3;
        public int maxOfferAmount = 5;
        public float offerAmountToTravelTimeRatio = 0.5f;
        public int extendingPriceIncrease = 10;

        /// <summary>
        /// The budget bounds come as min and max pairs: 0.75 to 1.25 for grade and 0.15 to 0.4 for
        /// factor. Nothing here checks that min stays at or below max.
        /// </summary>
        [Header("Gen - Factors")]
        public float minGradeBudget = 0.75f;
        public float maxGradeBudget = 1.25f;
        public float minFactorBudget = 0.15f;
        public float maxFactorBudget = 0.4f;

        [Header("Gen - Values")]
        public float baseGoodAmountInTradeValue = 300f;
        public float basePriceFactor = 1.0f;
        public float baseFuelFactor = 1.0f;
        public float baseTravelTimeFactor = 1.0f;

        [Header("Gen - Values")]
        public float goodAmountPerStandingFactor = 0.1f;
        public float basePricePerStandingFactor = 0.1f;
        public float baseFuelPerStandingFactor = 0.1f;
        public float baseTravelTimePerStandingFactor = 0.1f;
    }

    [System.Serializable]
    public class StandingLevel
    {
        public int valueToAdvance;
        public LocaText label;
    }
}
