/*
 * Defines an objective that counts units of one good sold. Direct sales arrive through GoodSold,
 * and finished trade routes go through TradeRouteFinished, which forwards the route's good to the
 * same counter. The description appends the good's static sources list when it has one.
 */
using System;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class GoodSoldLogic : OrderLogic
    {
        public GoodRef good;

        public override OrderLogicType Type => OrderLogicType.GoodSold;
        public override bool Timed => false;
        public override Sprite Icon => good.Icon;
        public override Sprite TypeIcon => Config?.sellGoodsLogicIcon;
        public override string DisplayName => GetText(Config.sellGoodLogicName.key, good.DisplayName);
        public override string Description => GetDescription();
        public override bool HasStoredAmount => true;
        public override int GetStoredAmount => StorageService.GetAmount(good.Name);

        string GetDescription()
            => GetText(Config.sellGoodLogicDesc.key, good.DisplayName, good.amount) + " " + GetSourcesText();

        string GetSourcesText()
        {
            // The argument true is passed unchanged to the good's own list builder.
            string sources = good.good.GetStaticSourcesList(true);
            // A list of one character or less counts as empty. In that case it returns null, and
            // the concatenation in GetDescription treats null as an empty string.
            if (sources.Length <= 1)
                return null;

            return GetText("Good_Generic_SourcesPrefix", sources);
        }

        public override string GetAmountText()
            => good.amount.ToString();

        public override string GetAmountText(ObjectiveState state)
            => RichTextService.GetRichRangeText(state.amount, good.amount);

        public override void InitState(ObjectiveState state)
        {
        }

        public override bool IsCompleted(ObjectiveState state)
            => state.amount >= good.amount;

        public override void Complete()
        {
        }

        public void GoodSold(ObjectiveState state, Good good)
        {
            // Goods are matched by name; sales of other goods leave the count unchanged.
            if (this.good.Name != good.name)
                return;

            state.amount += good.amount;
        }

        /// <summary>
        /// A completed trade route counts exactly like a sale of the route's good and amount.
        /// </summary>
        public void TradeRouteFinished(ObjectiveState state, RouteState route)
            => GoodSold(state, route.good);

        /// <summary>
        /// Not offered while trading is blocked.
        /// </summary>
        public override bool CanBePicked()
            => !TradeService.IsTradingBlocked();
    }
}
