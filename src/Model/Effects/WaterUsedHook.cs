/*
 * Configures the WaterUsed trigger with an amount and an optional water type. Both feed the
 * description. Workshops report impact when their rainpunk uses the given water, or any water if
 * none is set. The hook can be drawn only when rainpunk is enabled.
 */
using System;
using Rendania.Buildings;
using static Rendania.Services.Serviceable;

namespace Rendania.Model.Effects
{
    public class WaterUsedHook : HookLogic
    {
        public Int32 amount;
        [AllowedNull]
        public WaterModel water;

        public override HookLogicType Type => HookLogicType.WaterUsed;
        /// <summary>
        /// A null water hands null to {1}, so the name and icon are dropped from the text.
        /// </summary>
        protected override String FormatedDescription => TryFormat(description.Text, amount, water?.GetNameWithIcon());
        protected override String GetDescriptionInfo => "{0} - amount, {1} - water name and icon";

        public override Boolean HasImpactOn(BuildingModel building)
        {
            return building is WorkshopModel workshop && HasMatchingRainpunk(workshop);
        }

        /// <summary>
        /// Unlike EnginesAmountHook, this compares the rainpunk's water rather than the rainpunk
        /// itself. A workshop without a rainpunk never matches, and a null water accepts every
        /// rainpunk.
        /// </summary>
        private Boolean HasMatchingRainpunk(WorkshopModel workshop)
        {
            if (workshop.rainpunk == default) return false;
            return water == default || workshop.rainpunk.water == water;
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
