/*
 * Configures the TradeRouteCollected trigger with a 0–10 count, default 1. It reports no building
 * impact. It is offered only while the trade-routes service says its content fits, and the count
 * fills {0} of the description.
 */
using System;
using static Rendania.Services.Serviceable;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class TradeRouteCollectedHook : HookLogic
    {
        [Range(0, 10)]
        public Int32 amount = 1;

        public override HookLogicType Type => HookLogicType.TradeRouteCollected;
        protected override String FormatedDescription => TryFormat(description.Text, amount);
        protected override String GetDescriptionInfo => "{0} - amount";

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            return false;
        }

        public override Boolean CanBeDrawn()
        {
            // The same gate as the other trade-route hooks, so all of them appear or vanish
            // together.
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
