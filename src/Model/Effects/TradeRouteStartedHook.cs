/*
 * Configures the TradeRouteStarted trigger with a count that defaults to 1 and is limited to 0–10
 * in the inspector. The count is formatted into the description and returned by both amount
 * getters. Availability depends on the trade-routes content check.
 */
using System;
using Rendania.Buildings;
using static Rendania.Services.Serviceable;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class TradeRouteStartedHook : HookLogic
    {
        [Range(0, 10)]
        public Int32 amount = 1;

        /// <summary>
        /// Each hook class returns its own HookLogicType value so code holding only the base type
        /// can tell them apart.
        /// </summary>
        public override HookLogicType Type => HookLogicType.TradeRouteStarted;
        protected override String FormatedDescription => TryFormat(description.Text, amount);
        protected override String GetDescriptionInfo => "{0} - amount";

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
