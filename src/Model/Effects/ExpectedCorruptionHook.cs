/*
 * Expresses a corruption threshold as a fraction between 0 and 5, shown to players as a
 * percentage. The description and GetAmountText share one formatting path. The hook is always
 * drawable, affects no building, and exposes the raw fraction through GetFloatAmount.
 */
using System;
using static Rendania.Services.Serviceable;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class ExpectedCorruptionHook : HookLogic
    {
        [Range(0f, 5f)]
        public Single amount = 1f;

        public override HookLogicType Type => HookLogicType.ExpectedCorruption;
        /// <summary>
        /// Uses the percentage text rather than the raw float, so {0} reads as a percent and not,
        /// for example, 1.
        /// </summary>
        protected override String FormatedDescription => TryFormat(description.Text, GetAmountText());
        protected override String GetDescriptionInfo => "{0} - amount";

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            return false;
        }

        public override Boolean CanBeDrawn()
        {
            return true;
        }

        public override String GetAmountText()
        {
            // With no Controller set, the rounding extension produces the text directly. Otherwise
            // the rounded percentage is passed through TextsService.GetPercentage for display.
            return Controller == default
                ? amount.RoundToPercText()
                : TextsService.GetPercentage(amount.RoundToPerc());
        }

        public override Single GetFloatAmount()
        {
            return amount;
        }
    }
}
