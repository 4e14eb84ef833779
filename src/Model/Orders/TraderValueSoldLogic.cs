/*
 * Tracks an order objective that sums the value of goods sold to traders. OnMerchandiseSold adds
 * each sale's value into the float ObjectiveState.floatAmount, and the order completes once the
 * total reaches valueInAmbers. It is offered only while trading is not blocked.
 */
using System;
using Rendania.Services;
using UnityEngine;
using static Rendania.Services.Serviceable;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class TraderValueSoldLogic : OrderLogic
    {
        /// <summary>
        /// Total value target; it is also what GetAmountText shows.
        /// </summary>
        public int valueInAmbers;
        
        public override OrderLogicType Type
            => OrderLogicType.TraderValueSold;

        public override bool Timed
            => false;

        public override Sprite Icon
            => Config?.tradeGoodsIcon;

        public override Sprite TypeIcon
            => null;

        public override string DisplayName
            => Config?.tradeGoodsName.Text;

        public override string Description
            => GetDescription();

        private string GetDescription()
        {
            return GetText(Config.tradeGoodsLogicDesc.key, valueInAmbers);
        }

        public override string GetAmountText()
        {
            return valueInAmbers.ToString();
        }

        public override string GetAmountText(ObjectiveState state)
        {
            // The display floors the total, so 9.6 shows as 9, while IsCompleted compares the
            // unfloored float.
            return RichTextService.GetRichRangeText(state.floatAmount.FloorToInt(), valueInAmbers);
        }

        public override void InitState(ObjectiveState state)
        {
        }

        public override bool IsCompleted(ObjectiveState state)
        {
            return state.floatAmount >= valueInAmbers;
        }

        public override void Complete()
        {
        }
        
        public void OnMerchandiseSold(ObjectiveState state, float value)
        {
            // Values accumulate with no per-sale minimum, and since nothing is seeded, sales
            // before the order starts are not included.
            state.floatAmount += value;
        }

        public override bool CanBePicked()
            => !TradeService.IsTradingBlocked();
    }
}
