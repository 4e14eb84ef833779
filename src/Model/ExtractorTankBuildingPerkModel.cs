/*
 * Building perk that adds a fixed amount to an extractor's bonus tank on apply and takes it back
 * on remove. Non-extractor buildings throw only when assertions are on and are otherwise left
 * alone. It counts as positive whatever the amount.
 */
using Service.Debug;
using System;
using UnityEngine;
using Rendania.Buildings;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Buildings Perks/Extractor Tank")]
    public class ExtractorTankBuildingPerkModel : BuildingPerkModel
    {
        [SerializeField] private int amount;
        
        public override bool IsPositive => true;

        protected override string GetDescriptionInfo => "{0} - amount";

        protected override string GetFormatedDescription(Building building)
        {
            // Unlike the percentage perks, this builds the description from the localization key
            // with the integer amount itself.
            return GetText(description.key, amount);
        }

        protected override void OnApply(Building building)
        {
            if (building is Extractor extractor)
            {
                ApplyTo(extractor);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't apply {Name} (extractor tank) to a {building}");
            }
        }

        protected override void OnRemove(Building building)
        {
            if (building is Extractor extractor)
            {
                RemoveFrom(extractor);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't remove {Name} (extractor tank) from a {building}");
            }
        }

        private void ApplyTo(Extractor extractor)
        {
            // Apply and remove use the same amount, so a matched pair leaves bonusTank where it
            // was; applying twice adds it twice.
            extractor.state.bonusTank += amount;
        }

        private void RemoveFrom(Extractor extractor)
        {
            extractor.state.bonusTank -= amount;
        }

        public override string GetAmountText()
        {
            return amount.ToString();
        }
    }
}
