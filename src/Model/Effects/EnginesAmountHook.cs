/*
 * Counts rainpunk engines for the EnginesAmount trigger, holding an engine count, a minimum level
 * and an optional rainpunk type. Workshops report impact only if they carry a rainpunk that fits
 * the optional type. The hook can be drawn only when rainpunk is enabled.
 */
using System;
using Rendania.Buildings;
using static Rendania.Services.Serviceable;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class EnginesAmountHook : HookLogic
    {
        [Range(1, 10)]
        public Int32 amount;
        public Int32 minLevel;
        /// <summary>
        /// Null is allowed and means "any rainpunk type", both in matching and in the description.
        /// </summary>
        [AllowedNull]
        public BuildingRainpunkModel rainpunkType;

        public override HookLogicType Type => HookLogicType.EnginesAmount;
        /// <summary>
        /// With no rainpunkType, the null-conditional hands null to {2}, so the water name and icon
        /// are left out of the text.
        /// </summary>
        protected override String FormatedDescription => TryFormat(description.Text, amount, minLevel, rainpunkType?.water.GetNameWithIcon());
        protected override String GetDescriptionInfo => "{0} - amount, {1} - level, {2} - water name and icon";

        public override Boolean HasImpactOn(BuildingModel building)
        {
            return building is WorkshopModel workshop && HasMatchingRainpunk(workshop);
        }

        /// <summary>
        /// A workshop without a rainpunk never matches. Otherwise a null rainpunkType accepts any
        /// rainpunk, while a set one needs reference equality with the workshop's.
        /// </summary>
        private Boolean HasMatchingRainpunk(WorkshopModel workshop)
        {
            if (workshop.rainpunk == default) return false;
            return rainpunkType == default || workshop.rainpunk == rainpunkType;
        }

        public override Boolean CanBeDrawn()
        {
            return MetaPerksService.IsRainpunkEnabled();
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
