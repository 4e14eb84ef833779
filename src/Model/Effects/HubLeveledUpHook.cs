/*
 * Configures the HubLeveledUp trigger, optionally tied to one hub tier. When anyTier is false, the
 * tier's display name joins the description. Availability depends on how many hubs the meta state
 * has unlocked compared with tierIndex.
 */
using System;
using static Rendania.Services.Serviceable;
using UnityEngine;

namespace Rendania.Model.Effects
{
    public class HubLeveledUpHook : HookLogic
    {
        [Range(0, 10)]
        public Int32 amount = 1;
        public Int32 tierIndex;
        /// <summary>
        /// True by default, so tierIndex only changes the text when this is cleared.
        /// </summary>
        public Boolean anyTier = true;

        public override HookLogicType Type => HookLogicType.HubLeveledUp;
        protected override String FormatedDescription => GetDescription();
        protected override String GetDescriptionInfo => "{0} - amount, {1} - tier name [optional]";

        /// <summary>
        /// The two branches pass one or two arguments, so the description text should use {1} only
        /// for tier-specific hooks.
        /// </summary>
        private String GetDescription() => anyTier
            ? TryFormat(description.Text, amount)
            : TryFormat(description.Text, amount, Settings.hubsTiers[tierIndex].displayName);

        public override Boolean CanBeDrawn()
        {
            // The check always uses tierIndex, even with anyTier set. For example, tierIndex 0
            // needs at least one unlocked hub, and tierIndex 2 needs three.
            return MetaStateService.Perks.unlockedHubs > tierIndex;
        }

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            return false;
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
