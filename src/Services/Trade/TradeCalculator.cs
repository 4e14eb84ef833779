/*
 * Scores how balanced a trade is as a float from -1 to 1. The score is positive when the village's
 * side is worth more and negative when the trader's side is. Total offered amounts settle the
 * cases where a side is empty. Otherwise village goods are valued with TradeService's currency
 * value and trader goods with its buy value, and the two sums are turned into a relative
 * difference.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rendania.Services.Trade
{
  public class TradeCalculator : Serviceable
  {
    public float GetTradeRatio(Model.Trade.TradingOffer villageOffer, Model.Trade.TradingOffer traderOffer)
    {
      return GetTradeRatio(
        villageOffer,
        traderOffer,
        SumOffered(villageOffer),
        SumOffered(traderOffer)
      );
    }

    private float GetTradeRatio(Model.Trade.TradingOffer villageOffer, Model.Trade.TradingOffer traderOffer,
      int villageOfferCount, int traderOfferCount)
    {
      // Empty sides are decided by counts alone: both empty gives 0, only the village empty gives
      // -1, and only the trader empty gives 1.
      if (villageOfferCount == 0 && traderOfferCount == 0)
        return 0;

      if (villageOfferCount == 0)
        return -1;

      if (traderOfferCount == 0)
        return 1;

      return GetTradeRatio(SumValues(villageOffer, isVillage: true), SumValues(traderOffer, isVillage: false));
    }

    private float GetTradeRatio(float villageValue, float traderValue)
    {
      // Nearly equal totals count as perfectly balanced.
      if (villageValue.Approximately(traderValue))
        return 0f;

      // Example: village 150 against trader 100 gives 1.5, then 0.5. Reversed, it gives 1.5, then
      // -0.5. At 300 against 100 it gives 2, which is then clamped to 1.
      float ratio = villageValue > traderValue
        ? villageValue / traderValue
        : traderValue / villageValue;

      ratio = villageValue > traderValue
        ? ratio - 1
        : -ratio + 1;

      return Mathf.Clamp(ratio, -1, 1);
    }

    private float SumValues(Model.Trade.TradingOffer offer, bool isVillage)
    {
      return SumGoodsValue(offer.goods.Values, isVillage);
    }

    private float SumGoodsValue(IEnumerable<Model.Trade.TradingGood> forTrade, bool isVillage)
    {
      if (forTrade.Count() == 0)
        return 0;

      return forTrade.Sum(g => GetGoodTradeValue(g, isVillage));
    }

    private float GetGoodTradeValue(Model.Trade.TradingGood good, bool isVillage)
    {
      // The two sides are valued differently: trader goods at the buy value and village goods at
      // the plain currency value.
      if (!isVillage)
        return TradeService.GetBuyValueInCurrency(good.goodName, good.offeredAmount);

      return TradeService.GetValueInCurrency(good.goodName, good.offeredAmount);
    }

    private int SumOffered(Model.Trade.TradingOffer offer)
    {
      return SumGoods(offer.goods.Values);
    }

    private int SumGoods(IEnumerable<Model.Trade.TradingGood> goods)
    {
      if (goods.Count() == 0)
        return 0;

      return goods.Sum(g => g.offeredAmount);
    }
  }
}
