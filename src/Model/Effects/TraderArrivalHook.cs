/*
 * Marks the TraderArrival trigger, which has no amount or building impact. It can be drawn only
 * while trading is not blocked.
 */
using System;
using static Rendania.Services.Serviceable;

namespace Rendania.Model.Effects
{
    public class TraderArrivalHook : HookLogic
    {
        public override HookLogicType Type => HookLogicType.TraderArrival;

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            return false;
        }

        public override Boolean CanBeDrawn()
        {
            // Negates the blocked check, so any blocking reported by TradeService hides this hook.
            return !TradeService.IsTradingBlocked();
        }

        public override String GetAmountText()
        {
            return default;
        }
    }
}
