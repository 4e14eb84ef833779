/*
 * Building perk that raises a house's bonus capacity by a fixed amount on apply and lowers it by
 * the same amount on remove. Non-house buildings throw only under assertions and are otherwise
 * ignored. It always reports itself as positive.
 */
using Service.Debug;
using System;
using UnityEngine;
using Rendania.Buildings;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Buildings Perks/Houses Bonus Capacity")]
    public class HousesBonusCapacityBuildingPerkModel : BuildingPerkModel
    {
        [SerializeField] private int amount;

        public override bool IsPositive => true;

        protected override string GetDescriptionInfo => "{0} - amount";

        protected override string GetFormatedDescription(Building building)
        {
            // The localized text gets the integer amount itself as its argument, and GetAmountText
            // shows the same number with no added sign.
            return GetText(description.key, amount);
        }

        protected override void OnApply(Building building)
        {
            if (building is House house)
            {
                ApplyTo(house);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't apply {Name} (extractor tank) to a {building}");
            }
        }

        protected override void OnRemove(Building building)
        {
            if (building is House house)
            {
                RemoveFrom(house);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't remove {Name} (extractor tank) from a {building}");
            }
        }

        private void ApplyTo(House house)
        {
            // Apply and remove use the same amount, so each apply needs one remove to undo it.
            house.state.bonusCapacity += amount;
        }

        private void RemoveFrom(House house)
        {
            house.state.bonusCapacity -= amount;
        }

        public override string GetAmountText()
        {
            return amount.ToString();
        }
    }
}
