/*
 * Pairs a building count with a cyst count for the BuildingsWithBlightLevel trigger, and both go
 * into the description. The hook is drawable only when blight is active and rainpunk is enabled.
 * It never marks a building as affected.
 */
using System;
using static Rendania.Services.Serviceable;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class BuildingsWithBlightLevelHook : HookLogic
    {
        public Int32 amount;
        public Int32 cysts;

        public override HookLogicType Type => HookLogicType.BuildingsWithBlightLevel;
        /// <summary>
        /// Argument order matters: amount fills {0} and cysts fills {1}, as GetDescriptionInfo
        /// spells out.
        /// </summary>
        protected override String FormatedDescription => TryFormat(description.Text, amount, cysts);
        protected override String GetDescriptionInfo => "{0} - amount, {1} - cysts amount";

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

        /// <summary>
        /// The float getter carries cysts, not amount, so the second threshold is read here. For
        /// example, amount 3 and cysts 2 give GetIntAmount 3 and GetFloatAmount 2.
        /// </summary>
        public override Single GetFloatAmount()
        {
            return cysts;
        }
    }
}
