/*
 * Configures the TraderValueSold trigger with a sold-value threshold limited to 1–1000. The
 * threshold is used for text and amount queries. The hook can be drawn only while trading is not
 * blocked, and it affects no building.
 */
using System;
using static Rendania.Services.Serviceable;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class TraderValueSoldHook : HookLogic
    {
        /// <summary>
        /// No initializer, so a new asset holds 0 until the slider is moved to at least 1.
        /// </summary>
        [Range(1, 1000)]
        public Int32 amount;

        public override HookLogicType Type => HookLogicType.TraderValueSold;
        protected override String FormatedDescription => TryFormat(description.Text, amount);
        protected override String GetDescriptionInfo => "{0} - amount";

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            return false;
        }

        public override Boolean CanBeDrawn()
        {
            return !TradeService.IsTradingBlocked();
        }

        public override String GetAmountText()
        {
            return amount.ToString();
        }

        public override Int32 GetIntAmount()
        {
            return amount;
        }
    }
}
