/*
 * Tracks an order objective that counts trader transactions worth at least valueInAmbers.
 * OnMerchandiseSold receives a transaction value and adds one to ObjectiveState.amount when it
 * meets the threshold. Completion comes at amount such transactions, and the order is offered only
 * while trading is not blocked.
 */
using System;
using Rendania.Services;
using UnityEngine;
using static Rendania.Services.Serviceable;

namespace Rendania.Model.Orders
{
    [Serializable]
    public class TraderTransactionValueLogic : OrderLogic
    {
        /// <summary>
        /// Minimum value per transaction, compared inclusively against the float value passed in.
        /// </summary>
        public int valueInAmbers;
        /// <summary>
        /// Number of qualifying transactions required.
        /// </summary>
        public int amount;

        public override OrderLogicType Type
            => OrderLogicType.TraderTransactionValue;

        public override bool Timed
            => false;

        public override Sprite Icon
            => Config?.traderValueSoldIcon;

        public override Sprite TypeIcon
            => null;

        public override string DisplayName
            => Config?.traderTransactionValueName.Text;

        public override string Description
            => GetDescription();


        private string GetDescription()
        {
            // The template receives the value threshold first and the count second.
            return GetText(Config.traderTransactionValueLogicDesc.key, valueInAmbers, amount);
        }

        public override string GetAmountText()
        {
            return amount.ToString();
        }

        public override string GetAmountText(ObjectiveState state)
        {
            return RichTextService.GetRichRangeText(state.amount, amount);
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

        public void OnMerchandiseSold(ObjectiveState state, float value)
        {
            // With valueInAmbers 10, a value of 9.5 is ignored and a value of 10 counts.
            if (value < valueInAmbers)
            {
                return;
            }
            
            state.amount++;
        }

        public override bool CanBePicked()
            => !TradeService.IsTradingBlocked();
    }
}
