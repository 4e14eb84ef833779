/*
 * Working copy of goods during a trade, keyed by good name. Each entry keeps the stored amount and
 * the amount offered separately, and can turn either amount, or their sum, back into a Good.
 */
using System.Collections.Generic;
using System.Linq;

namespace Rendania.Model.Trade
{
    public class TradingGood
    {
        public readonly string goodName;
        public int storageAmount;
        public int offeredAmount;

        public int Sum => storageAmount + offeredAmount;

        public TradingGood(Good storedGood)
        {
            goodName = storedGood.name;
            // offeredAmount starts at 0, so a fresh entry holds only stock.
            storageAmount = storedGood.amount;
        }

        public Good ToStored() => new Good(goodName, storageAmount);
        public Good ToOffered() => new Good(goodName, offeredAmount);
        public Good ToSum() => new Good(goodName, Sum);
    }

    public class TradingOffer
    {
        public Dictionary<string, TradingGood> goods;

        public TradingOffer(Good[] goods)
        {
            // ToDictionary throws if two goods share a name.
            this.goods = goods.ToDictionary(g => g.name, g => new TradingGood(g));
        }
    }
}
