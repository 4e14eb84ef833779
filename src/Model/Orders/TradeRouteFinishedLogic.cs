/*
 * Tracks an order objective that counts finished trade routes. TradeRouteFinished adds one to
 * ObjectiveState.amount per call, and the order completes at the target. Whether it can be offered
 * depends on the trade route service's content check.
 */
using System;
using Rendania.Services;
using UnityEngine;
using static Rendania.Services.Serviceable;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class TradeRouteFinishedLogic : OrderLogic
    {
        /// <summary>
        /// Target count of finished routes.
        /// </summary>
        public int amount;

        public override OrderLogicType Type
            => OrderLogicType.TradeRouteFinished;

        public override bool Timed
            => false;

        public override Sprite Icon
            => Config?.tradeRouteFinishedIcon;

        public override Sprite TypeIcon
            => null;

        public override string DisplayName
            => GetText(Config.tradeRouteFinishedLogicName.key);

        public override string Description
            => GetText(Config.tradeRouteFinishedLogicDesc.key, amount);

        public override string GetAmountText()
        {
            return amount.ToString();
        }

        public override string GetAmountText(ObjectiveState state)
        {
            return RichTextService.GetRichRangeText(state.amount, amount);
        }

        /// <summary>
        /// Progress is not seeded, so only routes finished after the order starts count.
        /// </summary>
        public override void InitState(ObjectiveState state)
        {
        }

        public override bool IsCompleted(ObjectiveState state)
        {
            return state.amount >= amount;
        }

        public override void Complete()
        {
        }

        public void TradeRouteFinished(ObjectiveState state)
        {
            // Every call counts, with no filter on which route finished.
            state.amount++;
        }

        public override bool CanBePicked()
            => TradeRoutesService.IsTradeRoutesContentFitting();
    }
}
