/*
 * Configures the CystRemoved trigger with one count used for text and amount queries. It affects
 * no building. It can be drawn only while blight is active and rainpunk is enabled, since both
 * conditions are checked with a short-circuiting and.
 */
using System;
using static Rendania.Services.Serviceable;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class CystRemovedHook : HookLogic
    {
        /// <summary>
        /// The slider keeps the inspector value between 1 and 100. Without an initializer, a
        /// freshly created asset holds 0 until edited.
        /// </summary>
        [Range(1, 100)]
        public Int32 amount;

        public override HookLogicType Type => HookLogicType.CystRemoved;
        protected override String FormatedDescription => TryFormat(description.Text, amount);
        protected override String GetDescriptionInfo => "{0} - amount";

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
    }
}
