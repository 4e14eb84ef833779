/*
 * Configures the HostilityLevelChanged trigger with a 0–10 count, default 1. The count feeds {0}
 * of the description and both amount getters. The hook is always drawable and never reports impact
 * on a building.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class HostilityLevelChangedHook : HookLogic
    {
        [Range(0, 10)]
        public Int32 amount = 1;

        /// <summary>
        /// The enum member name carries a Hook suffix, unlike the other hook types, and it must
        /// match exactly what HookLogicType declares.
        /// </summary>
        public override HookLogicType Type => HookLogicType.HostilityLevelChangedHook;
        protected override String FormatedDescription => TryFormat(description.Text, amount);
        protected override String GetDescriptionInfo => "{0} - amount";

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
