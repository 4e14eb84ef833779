/*
 * Configures the UniqueBuildingsOwned trigger with a list of building models and a count. It is
 * always drawable and affects no building. It overrides no description formatting, so it reports
 * the count only through the amount getters.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class UniqueBuildingsOwnedHook : HookLogic
    {
        public Buildings.BuildingModel[] buildings;
        public Int32 amount;

        public override HookLogicType Type => HookLogicType.UniqueBuildingsOwned;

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
