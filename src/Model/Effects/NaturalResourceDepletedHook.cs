/*
 * Configures the NaturalResourceDepleted trigger with a count limited to 1–100. It is always
 * drawable and is formatted into {0} of the description. Camp models are the only buildings it
 * reports impact on.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class NaturalResourceDepletedHook : HookLogic
    {
        [Range(1, 100)]
        public Int32 amount;

        public override HookLogicType Type => HookLogicType.NaturalResourceDepleted;
        protected override String FormatedDescription => TryFormat(description.Text, amount);
        protected override String GetDescriptionInfo => "{0} - amount";

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            // A type test alone, so any CampModel or subclass matches whatever resource it uses.
            return building is Buildings.CampModel;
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
