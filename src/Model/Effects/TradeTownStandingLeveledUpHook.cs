/*
 * Configures the TradeTownStandingLeveledUp trigger with a count limited to 0–10 and defaulting to
 * 1. The count fills {0} of the description and is returned as text and integer. The hook is
 * offered only when the trade-routes content check passes.
 */
using System;
using static Rendania.Services.Serviceable;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class TradeTownStandingLeveledUpHook : HookLogic
    {
        [Range(0, 10)]
        public Int32 amount = 1;

        public override HookLogicType Type => HookLogicType.TradeTownStandingLeveledUp;
        protected override String FormatedDescription => TryFormat(description.Text, amount);
        protected override String GetDescriptionInfo => "{0} - amount";

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            return false;
        }

        public override Boolean CanBeDrawn()
        {
            // Depends on the trade-routes service, not the trade service used by the trader hooks.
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
