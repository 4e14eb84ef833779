/*
 * Building perk that raises a relic's working time rate bonus by a fixed amount on apply and
 * lowers it by the same amount on remove. Non-relic buildings throw only when assertions are on,
 * and the message carries the concrete perk type name. It reports itself as positive for any
 * amount.
 */
using Service.Debug;
using System;
using UnityEngine;
using Rendania.Buildings;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Buildings Perks/Relics Working Time")]
    public class RelicsWorkingTimeRateBuildingPerkModel : BuildingPerkModel
    {
        [SerializeField] private float amount;
        
        public override bool IsPositive => true;

        protected override string GetDescriptionInfo => "{0} - amount";

        protected override string GetFormatedDescription(Building building)
        {
            // Unlike the integer perks, the description argument is the percentage text from
            // GetAmountText, not the number itself.
            return GetText(description.key, GetAmountText());
        }

        protected override void OnApply(Building building)
        {
            if (building is Relic relic)
            {
                ApplyTo(relic);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't apply {Name} ({GetType().Name}) to a {building}");
            }
        }

        protected override void OnRemove(Building building)
        {
            if (building is Relic relic)
            {
                RemoveFrom(relic);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't remove {Name} ({GetType().Name}) from a {building}");
            }
        }

        private void ApplyTo(Relic relic)
        {
            // Matched apply and remove calls cancel; each extra apply adds the amount once more.
            relic.state.bonusWorkingTimeRate += amount;
        }

        private void RemoveFrom(Relic relic)
        {
            relic.state.bonusWorkingTimeRate -= amount;
        }

        public override string GetAmountText()
        {
            return GetPercentage(amount, false, false);
        }
    }
}
