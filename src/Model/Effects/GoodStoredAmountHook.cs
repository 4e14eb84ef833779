/*
 * Ties the GoodStoredAmount trigger to a good reference whose own amount is the threshold. That
 * amount and the good's name with icon feed the description. The hook is always drawable and
 * affects no building.
 */
using System;

namespace Rendania.Model.Effects
{
    public class GoodStoredAmountHook : HookLogic
    {
        public GoodRef good;

        public override HookLogicType Type => HookLogicType.GoodStoredAmount;
        /// <summary>
        /// {0} takes the number stored in the GoodRef and {1} takes its display name with icon, so
        /// changing the good updates both.
        /// </summary>
        protected override String FormatedDescription => TryFormat(description.Text, good.amount, good.GetNameWithIcon());
        protected override String GetDescriptionInfo => "{0} - amount, {1} - good with icon";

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
            return good.amount.ToString();
        }

        public override Int32 GetIntAmount()
        {
            return good.amount;
        }
    }
}
