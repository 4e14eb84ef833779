/*
 * Configures the GoodsSacrificedInTime trigger with a duration in seconds. That duration is the
 * description value, the amount text and the float amount. The hook is always drawable and affects
 * no building.
 */
using System;

namespace Rendania.Model.Effects
{
    public class GoodsSacrificedInTimeHook : HookLogic
    {
        public Single seconds;

        public override HookLogicType Type => HookLogicType.GoodsSacrificedInTime;
        protected override String FormatedDescription => TryFormat(description.Text, GetAmountText());
        protected override String GetDescriptionInfo => "{0} - time";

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
            // Float ToString uses the current culture, so 30.5 may appear with a comma on some
            // systems. No unit is appended.
            return seconds.ToString();
        }

        public override Single GetFloatAmount()
        {
            return seconds;
        }
    }
}
