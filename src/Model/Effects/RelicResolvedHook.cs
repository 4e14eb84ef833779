/*
 * Configures the RelicResolved trigger with a 1–10 count that feeds the description and the amount
 * getters. The dangerousOnly, label and decisionTag fields are plain data that none of the methods
 * here consult. The hook is always drawable and affects no building.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class RelicResolvedHook : HookLogic
    {
        [Range(1, 10)]
        public Int32 amount;
        public Boolean dangerousOnly;
        public LabelModel label;
        public DecisionTag decisionTag;

        public override HookLogicType Type => HookLogicType.RelicResolved;
        protected override string FormatedDescription => TryFormat(description.Text, amount);
        protected override string GetDescriptionInfo => "{0} - amount";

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
            return amount.ToString();
        }

        public override Int32 GetIntAmount()
        {
            return amount;
        }
    }
}
