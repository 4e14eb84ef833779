/*
 * Marks the NewcomersAccepted trigger, which has no configurable value, is always drawable and
 * affects no building.
 */
using System;

namespace Rendania.Model.Effects
{
    public class NewcomersAcceptedHook : HookLogic
    {
        public override HookLogicType Type => HookLogicType.NewcomersAccepted;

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
            // Returns null, since there is no amount to show.
            return default;
        }
    }
}
