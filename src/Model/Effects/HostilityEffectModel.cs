/*
 * Applies a signed hostility modifier as an effect asset. Applying and removing forward the same
 * raw amount to the hostility service, so the pair cancels. Displayed values go through
 * GetAmountToDisplay, which scales positive amounts for difficulty during a game. The sign of
 * amount decides positivity, and isPerk marks perk status.
 */
using System;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Effects
{
    [CreateAssetMenu(menuName = "Rendania/Effects/Hostility")]
    public class HostilityEffectModel : EffectModel
    {
        public Int32 amount = 100;
        public Boolean isPerk;

        public override Boolean IsPerk => isPerk;
        /// <summary>
        /// Lowering hostility counts as beneficial, so only negative amounts are positive. Zero is
        /// not.
        /// </summary>
        public override Boolean IsPositive => amount < 0;
        protected override String FormatedDescription => TryFormat(description.Text, GetRawAmountText());
        protected override String GetDescriptionInfo => "{0} - amount";

        protected override void OnApply(EffectContextType contextType, Int32 contextId)
        {
            // The raw field value is passed, not the difficulty-adjusted display value; any
            // scaling on application is left to the service.
            SO.HostilityService.AddEffectHostility(amount);
        }

        protected override void OnRemove(EffectContextType contextType, Int32 contextId)
        {
            SO.HostilityService.RemoveEffectHostility(amount);
        }

        public override String GetAmountText()
        {
            // Custom format with positive and negative sections: 5 becomes "+5". The negative
            // section writes its own dash because an explicit negative section drops the default
            // minus sign.
            return String.Format("{0:+0;‑0;}", GetAmountToDisplay());
        }

        public override String GetRawAmountText()
        {
            // Both sections print the magnitude without a sign, so -5 and 5 both become "5".
            return String.Format("{0:0;0;}", GetAmountToDisplay());
        }

        public override Int32 GetIntAmount()
        {
            return GetAmountToDisplay();
        }

        protected override Sprite GetDefaultIcon()
        {
            return overrideIcon;
        }

        protected override Color GetTypeColor()
        {
            return GetAmountColor(amount, true);
        }

        public override Boolean HasImpactOn(Buildings.BuildingModel building)
        {
            return false;
        }

        /// <summary>
        /// Negative amounts are never scaled. Positive ones are returned raw when no game
        /// controller exists, such as outside a running game. Otherwise HostilityService converts
        /// them for the current difficulty.
        /// </summary>
        private Int32 GetAmountToDisplay()
        {
            if (amount < 0) return amount;
            if (SO.GameController == null) return amount;

            return SO.HostilityService.GetAmountForDifficulty(amount);
        }
    }
}
