/*
 * Builds the trade offers each trade town shows. Each new offer rolls a total budget, splits it at
 * random across four factors held in factorsCache, and picks a wanted good the town is not yet
 * offering. It then derives the good amount, price, fuel and travel time from that good's trade
 * value, the town's standing level and one factor each. RegenerateOffers replaces every town's
 * offers, while GenerateMissingOffersFor only tops a town up to its expected count, so existing
 * offers survive.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.Services
{
    public class TradeRoutesGenerator : Serviceable
    {
        /// <summary>
        /// Slots in factorsCache: price, good amount and travel time multiply by their factor,
        /// while fuel divides by its own, so a larger fuel share lowers the fuel cost.
        /// </summary>
        int PriceFactorIndex = 1;
        int FuelFactorIndex = 2;
        int GoodAmountFactorIndex = 0;
        int TravelTimeFactorIndex = 3;
        /// <summary>
        /// Shared by all offers and overwritten for each one, so RecalculateFactorsCache must run
        /// before the Get...For methods read it.
        /// </summary>
        float[] factorsCache = new float[4];

        TradeRoutesConfig Config => Settings.tradeRoutesConfig;

        public void RegenerateOffers()
        {
            foreach (var town in StateService.Trade.tradeTowns)
            {
                RegenerateOffersFor(town);
            }
        }

        public void GenerateMissingOffersFor(TradeTownState town)
        {
            int expexted = GetOffersAmount(town);
            int current = town.offers.Count;

            // Starting at the current count adds nothing when the town already holds as many
            // offers as expected, or more.
            for (int i = current; i < expexted; i++)
            {
                town.offers.Add(GenerateNewOffer(town));
            }
        }

        void RegenerateOffersFor(TradeTownState town)
        {
            // Clearing first matters because GetRandomGoodFor skips goods already in town.offers,
            // so stale offers would block those goods.
            town.offers.Clear();
            int amount = GetOffersAmount(town);

            for (int i = 0; i < amount; i++)
            {
                town.offers.Add(GenerateNewOffer(town));
            }
        }

        TownOfferState GenerateNewOffer(TradeTownState town)
        {
            RecalculateFactorsCache(GetRandomTotalBudget());

            // Goods already offered by this town are excluded so one town never offers the same
            // good twice; the offers never outnumber the wanted goods, so an option is left.
            var goodModel = GetRandomGoodFor(GetWantedGoodsFor(town), town.offers);
            int goodAmount = GetGoodAmountFor(goodModel, town);
            float goodTradeValue = goodModel.tradingSellValue * goodAmount;

            return new TownOfferState
            {
                townName = town.townName,
                hasStaticName = town.hasStaticName,
                good = new Good(goodModel.Name, goodAmount),
                price = GetPriceFor(goodTradeValue, town),
                fuel = GetFuelFor(goodTradeValue, town),
                travelTime = GetTravelTimeFor(goodTradeValue, town),
            };
        }

        int GetGoodAmountFor(GoodModel goodModel, TradeTownState town)
        {
            float amount = Config.baseGoodAmountInTradeValue / goodModel.tradingSellValue;
            // Example: base trade value 100, sell value 5, standing 2, per-standing factor 0.1 and
            // cache factor 1.5 give 100/5 = 20, then 20 × 1.2 = 24, then 24 × 1.5 = 36 units. The
            // result is never below 1.
            amount *= (1f + town.standingLevel * Config.goodAmountPerStandingFactor);

            return Mathf.Max(1, Mathf.RoundToInt(amount * factorsCache[GoodAmountFactorIndex]));
        }

        int GetPriceFor(float goodTradeValue, TradeTownState town)
        {
            // The good's trade value is converted into units of trade currency, then scaled by
            // standing and both price factors.
            float amount = goodTradeValue / TradeService.GetTradeCurrencyValue();
            amount *= (1f + town.standingLevel * Config.basePricePerStandingFactor);

            return Mathf.Max(1, Mathf.RoundToInt(amount * Config.basePriceFactor * factorsCache[PriceFactorIndex]));
        }

        int GetFuelFor(float goodTradeValue, TradeTownState town)
        {
            float amount = goodTradeValue / Config.fuel.tradingSellValue;
            amount *= (1f + town.standingLevel * Config.baseFuelPerStandingFactor);

            return Mathf.Max(1, Mathf.RoundToInt(amount * Config.baseFuelFactor / factorsCache[FuelFactorIndex]));
        }

        float GetTravelTimeFor(float goodTradeValue, TradeTownState town)
        {
            float time = goodTradeValue * Config.baseTravelTimeFactor;
            time *= (1f + town.standingLevel * Config.baseTravelTimePerStandingFactor);

            // Rounded to a whole number of at least 1, even though the return type is float.
            return Mathf.Max(1, Mathf.RoundToInt(time * factorsCache[TravelTimeFactorIndex]));
        }
        
        float GetRandomTotalBudget() => RNG.Float(Config.minGradeBudget, Config.maxGradeBudget);

        void RecalculateFactorsCache(float totalBudget)
        {
            // Each factor is rolled on its own, then all are scaled so their sum equals
            // totalBudget. Example: rolls 1, 2, 1, 2 sum to 6. With a budget of 9 the multiplier
            // is 1.5 and the factors become 1.5, 3, 1.5, 3.
            for (int i = 0; i < factorsCache.Length; i++)
            {
                factorsCache[i] = RNG.Float(Config.minFactorBudget, Config.maxFactorBudget);
            }

            float multiplier = totalBudget / factorsCache.Sum();

            for (int i = 0; i < factorsCache.Length; i++)
            {
                factorsCache[i] *= multiplier;
            }
        }

        GoodModel GetRandomGoodFor(GoodModel[] wantedGoods, List<TownOfferState> current)
        {
            var options = wantedGoods.Where(wanted => !current.Any(g => g.good.name == wanted.Name));

            return options.RandomElement();
        }

        GoodModel[] GetWantedGoodsFor(TradeTownState town)
        {
            // A town with a faction takes that faction's wanted goods; only towns without a
            // faction fall back to their biome's list.
            if (!town.faction.IsNone())
            {
                return Settings.GetFaction(town.faction).wantedGoods;
            }

            return Settings.GetBiome(town.biome).wantedGoods;
        }

        /// <summary>
        /// Capped by the number of wanted goods so every offer can get a distinct good. Example: 3
        /// initial offers plus 2 bonus routes, with 4 wanted goods, gives 4.
        /// </summary>
        int GetOffersAmount(TradeTownState town) => Mathf.Min(Config.initialOffers + town.bonusRoutes, GetWantedGoodsFor(town).Length);
    }
}
