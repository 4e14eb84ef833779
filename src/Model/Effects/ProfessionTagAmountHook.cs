/*
 * Configures the ProfessionTagAmount trigger with a 0–10 count and a model tag. Buildings count as
 * affected when their profession carries that tag. The hook is always drawable and formats only
 * the count into its description.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class ProfessionTagAmountHook : HookLogic
    {
        [Range(0, 10)]
        public Int32 amount = 1;

        public ModelTag tag;

        public override HookLogicType Type => HookLogicType.ProfessionTagAmount;
        protected override String FormatedDescription => TryFormat(description.Text, amount);
        protected override String GetDescriptionInfo => "{0} - amount";

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            // The null check runs first, so buildings without a profession return false before
            // HasTag is called.
            return building.Profession != default && building.Profession.HasTag(tag);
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
