/*
 * Configures the DepositChargeUsed trigger with a count limited to 1–500 in the inspector. It is
 * always drawable. It is the only kind of hook in its family that reports impact on gatherer huts.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class DepositChargeUsedHook : HookLogic
    {
        [Range(1, 500)]
        public Int32 amount;

        public override HookLogicType Type => HookLogicType.DepositChargeUsed;
        protected override String FormatedDescription => TryFormat(description.Text, amount);
        protected override String GetDescriptionInfo => "{0} - amount";

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            // The type test accepts GathererHutModel and any subclass of it. Every other building
            // model yields false.
            return building is Buildings.GathererHutModel;
        }

        public override Boolean CanBeDrawn()
        {
            return true;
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
