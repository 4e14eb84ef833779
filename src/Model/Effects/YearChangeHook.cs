/*
 * Configures the YearChange trigger with a count defaulting to 1 and no inspector range. The count
 * is formatted into {0} of the description and reported by both amount getters. The hook is always
 * drawable and affects no building.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class YearChangeHook : HookLogic
    {
        public Int32 amount = 1;

        public override HookLogicType Type => HookLogicType.YearChange;
        protected override string FormatedDescription => TryFormat(description.Text, amount);
        protected override string GetDescriptionInfo => "{0} - amount";

        public override bool HasImpactOn(Buildings.BuildingModel building)
        {
            return false;
        }

        public override bool CanBeDrawn()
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
