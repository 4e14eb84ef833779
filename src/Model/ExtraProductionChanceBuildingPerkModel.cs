/*
 * Building perk that adds a flat amount to the building's chance for extra production on apply and
 * subtracts the same amount on remove, so the two calls cancel. It accepts any building without a
 * type check, and a negative amount makes it a negative perk.
 */
using Service.Debug;
using UnityEngine;
using Rendania.Buildings;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Buildings Perks/Extra Production Chance")]
    public class ExtraProductionChanceBuildingPerkModel : BuildingPerkModel
    {
        public float amount;

        public override bool IsPositive => amount > 0;

        protected override string GetDescriptionInfo => "{0} - amount in %";

        protected override string GetFormatedDescription(Building building)
        {
            // Fills the description with the GetRawAmountText form of the percentage rather than
            // the GetAmountText form.
            return TryFormat(description.Text, GetRawAmountText());
        }

        protected override void OnApply(Building building)
        {
            building.UpgradableState.chanceForExtraProductionBonus += amount;
        }

        protected override void OnRemove(Building building)
        {
            building.UpgradableState.chanceForExtraProductionBonus -= amount;
        }

        public override string GetAmountText()
        {
            return GetPercentage(amount, true, true);
        }

        public override string GetRawAmountText()
        {
            return GetPercentage(amount, false, false);
        }

        public override float GetFloatAmount()
        {
            return amount;
        }
    }
}
