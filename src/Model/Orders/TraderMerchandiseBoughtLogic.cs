/*
 * Tracks an order objective that counts merchandise purchases from a trader. OnMerchandiseSold
 * adds one to ObjectiveState.amount per call, and completion is at the target. The order is
 * offered only while trading is not blocked.
 */
using System;
using Rendania.Services;
using UnityEngine;
using static Rendania.Services.Serviceable;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class TraderMerchandiseBoughtLogic : OrderLogic
    {
        /// <summary>
        /// Number of purchases needed.
        /// </summary>
        public int amount;

        public override OrderLogicType Type
            => OrderLogicType.TraderMerchandiseBought;

        public override bool Timed
            => false;

        public override Sprite Icon
            => Config?.traderMerchandiseBoughtIcon;

        public override Sprite TypeIcon
            => null;

        public override string DisplayName
            => Config?.traderMerchandiseBoughtName.Text;

        public override string Description
            => GetDescription();

        private string GetDescription()
        {
            return GetText(Config.traderMerchandiseBoughtLogicDesc.key, amount);
        }

        public override string GetAmountText()
        {
            return amount.ToString();
        }

        public override string GetAmountText(ObjectiveState state)
        {
            return RichTextService.GetRichRangeText(state.amount, amount);
        }

        /// <summary>
        /// Not seeded, so purchases made before the order starts do not count.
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

        /// <summary>
        /// Every call counts as one, whichever effect was bought.
        /// </summary>
        public void OnMerchandiseSold(ObjectiveState state, EffectModel effect)
        {
            state.amount++;
        }

        public override bool CanBePicked()
            => !TradeService.IsTradingBlocked();
    }
}
