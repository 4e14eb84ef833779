/*
 * Configures the TradeRouteWithMinValueCollected trigger with a count and a minimum amber value.
 * Both feed the description. Only the count is returned by the amount getters, and the hook is
 * drawable only when trade-routes content fits.
 */
using System;
using static Rendania.Services.Serviceable;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class TradeRouteWithMinValueCollectedHook : HookLogic
    {
        [Range(0, 10)]
        public Int32 amount = 1;
        
        /// <summary>
        /// The amber threshold is limited to 1–100 with default 10. It only reaches players through
        /// {1} of the description.
        /// </summary>
        [Range(1, 100)]
        public Int32 minAmber = 10;

        public override HookLogicType Type => HookLogicType.TradeRouteWithMinValueCollected;
        /// <summary>
        /// For example, amount 2 and minAmber 10 put 2 into {0} and 10 into {1}.
        /// </summary>
        protected override String FormatedDescription => TryFormat(description.Text, amount, minAmber);
        protected override String GetDescriptionInfo => "{0} - amount, {1} - min amber";

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            return false;
        }

        public override Boolean CanBeDrawn()
        {
            return TradeRoutesService.IsTradeRoutesContentFitting();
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
