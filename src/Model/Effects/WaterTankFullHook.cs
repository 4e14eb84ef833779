/*
 * Configures the WaterTankFull trigger with a cooldown in seconds, limited to 0.1–6000 in the
 * inspector. The cooldown is what the description, amount text and float amount report. The hook
 * is always drawable and affects no building.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class WaterTankFullHook : HookLogic
    {
        [Range(0.1f, 6000)]
        public Single cooldown;

        public override HookLogicType Type => HookLogicType.WaterTankFull;
        /// <summary>
        /// The raw float goes into {0}, so the text shows seconds exactly as stored, for example
        /// 90.
        /// </summary>
        protected override String FormatedDescription => TryFormat(description.Text, cooldown);
        protected override String GetDescriptionInfo => "{0} - cooldown in seconds";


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
            return cooldown.ToString();
        }

        public override Single GetFloatAmount()
        {
            return cooldown;
        }
    }
}
