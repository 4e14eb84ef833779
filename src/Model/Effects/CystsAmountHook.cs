/*
 * Holds the count for the CystsAmount trigger and reports it as text and as an integer. It is
 * offered only when blight is active and rainpunk is enabled, and it reports no building impact.
 */
using System;
using static Rendania.Services.Serviceable;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class CystsAmountHook : HookLogic
    {
        /// <summary>
        /// No Range attribute here, so the inspector accepts any integer. The default is 1.
        /// </summary>
        public Int32 amount = 1;

        public override HookLogicType Type => HookLogicType.CystsAmount;
        protected override String FormatedDescription => TryFormat(description.Text, amount);
        protected override String GetDescriptionInfo => "{0} - amount";

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            return false;
        }

        public override Boolean CanBeDrawn()
        {
            return ConditionsService.IsBlightActive() && MetaPerksService.IsRainpunkEnabled();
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
