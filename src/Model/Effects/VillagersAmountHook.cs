/*
 * Configures the VillagersAmount trigger with a count limited to 0–10, default 1, plus an
 * ignoreRemovedVillagers flag that the methods here do not read. The hook is always drawable,
 * affects no building, and formats the count into {0} of the description.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class VillagersAmountHook : HookLogic
    {
        [Range(0, 10)]
        public Int32 amount = 1;

        public Boolean ignoreRemovedVillagers;

        public override HookLogicType Type => HookLogicType.VillagersAmount;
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
