/*
 * Tracks an order objective that counts assaults on traders. OnTraderAssaulted adds one to
 * ObjectiveState.amount per call, and the order completes at minAmount. It is offered only while
 * trading is not blocked.
 */
using System;
using Rendania.Services;
using UnityEngine;
using static Rendania.Services.Serviceable;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class TraderAssaultLogic : OrderLogic
    {
        /// <summary>
        /// Assaults needed; completion is at or above this count.
        /// </summary>
        public int minAmount;

        public override OrderLogicType Type
            => OrderLogicType.TraderAssault;

        public override bool Timed
            => false;

        public override Sprite Icon
            => Config.traderAssaultIcon;

        public override Sprite TypeIcon
            => null;

        public override string DisplayName
            => Config.traderAssaultLogicName.Text;

        public override string Description
            => GetText(Config.traderAssaultLogicDesc.key, minAmount);

        public override string GetAmountText()
        {
            return minAmount.ToString();
        }

        public override string GetAmountText(ObjectiveState state)
        {
            return RichTextService.GetRichRangeText(state.amount, minAmount);
        }

        /// <summary>
        /// Not seeded, so only assaults after the order starts count.
        /// </summary>
        public override void InitState(ObjectiveState state)
        {
        }

        public override bool IsCompleted(ObjectiveState state)
        {
            return state.amount >= minAmount;
        }

        public override void Complete()
        {
        }

        public void OnTraderAssaulted(ObjectiveState state)
        {
            // Each call counts as one assault, with no filter.
            state.amount++;
        }

        public override bool CanBePicked()
            => !TradeService.IsTradingBlocked();
    }
}
