/*
 * Flags the OngoingHearthCorruption trigger with a single boolean state. It carries no amount text
 * and affects no building. It can be drawn only while blight is active.
 */
using System;
using static Rendania.Services.Serviceable;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class OngoingHearthCorruptionHook : HookLogic
    {
        /// <summary>
        /// Defaults to true. GetAmountText ignores it and always returns null.
        /// </summary>
        public Boolean isOngoing = true;
        public override HookLogicType Type => HookLogicType.OngoingHearthCorruption;

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            return false;
        }

        public override Boolean CanBeDrawn()
        {
            return ConditionsService.IsBlightActive();
        }

        public override String GetAmountText()
        {
            return default;
        }
    }
}
