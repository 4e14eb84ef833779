/*
 * Tracks an order objective that counts finished trade routes whose price is at least minAmber. It
 * reuses the finished-route icon, adds its own type icon, and its objective text shows progress
 * together with the threshold. Progress grows only through TradeRouteFinished and is never seeded.
 */
using System;
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine;
using static Rendania.Services.Serviceable;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class TradeRouteWithMinValueFinishedLogic : OrderLogic
    {
        public int amount;
        /// <summary>
        /// Minimum route price, compared inclusively: with 20, a route priced 20 counts and one
        /// priced 19 does not.
        /// </summary>
        public int minAmber;
        
        public override OrderLogicType Type 
            => OrderLogicType.TradeRouteWithMinValueFinished;

        public override bool Timed 
            => false;

        public override Sprite Icon
            => Config?.tradeRouteFinishedIcon;

        public override Sprite TypeIcon
            => Config.tradeRouteWithMinValueFinishedLogicIcon;

        public override string DisplayName
            => GetText(Config.tradeRouteWithMinValueFinishedLogicName.key);

        public override string Description
            => GetText(Config.tradeRouteWithMinValueFinishedLogicDesc.key, amount, minAmber);

        public override string GetAmountText()
        {
            return amount.ToString();
        }

        public override string GetAmountText(ObjectiveState state)
        {
            return RichTextService.GetRichRangeText(state.amount, amount);
        }

        public override string GetObjectiveText(ObjectiveState state)
        {
            // The template receives the progress range plus the price threshold.
            return GetText(Config.tradeRouteWithMinValueFinishedLogicObjective.key, GetAmountText(state), minAmber);
        }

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

        public void TradeRouteFinished(ObjectiveState state, RouteState route)
        {
            // Reads route.price.amount; routes priced below the threshold leave progress
            // unchanged.
            if (route.price.amount < minAmber)
            {
                return;
            }
            
            state.amount++;
        }

        /// <summary>
        /// Uses the same availability check as the plain finished-route order.
        /// </summary>
        public override bool CanBePicked()
        {
            return TradeRoutesService.IsTradeRoutesContentFitting();
        }
    }
}
