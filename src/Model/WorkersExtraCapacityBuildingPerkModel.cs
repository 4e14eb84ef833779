/*
 * A building perk that changes a building's extra worker capacity by a fixed amount, positive or
 * negative. OnRemove subtracts exactly what OnApply added, so paired calls restore the original
 * value.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu (menuName = "Rendania/Buildings Perks/Workers Extra Capacity")]
    public class WorkersExtraCapacityBuildingPerkModel : BuildingPerkModel
    {
        public int amount;
        /// <summary>
        /// Zero and negative amounts count as negative.
        /// </summary>
        public override bool IsPositive => amount > 0;
        protected override string GetDescriptionInfo => "{0} - amount";


        protected override string GetFormatedDescription (Building building) => TryFormat (description.Text,
            GetRawAmountText ());

        /// <summary>
        /// Repeated applications stack, since each one adds amount again.
        /// </summary>
        protected override void OnApply (Building building) => building.UpgradableState.workersExtraCapacity += amount;

        protected override void OnRemove (Building building) => building.UpgradableState.workersExtraCapacity -= amount;

        /// <summary>
        /// Keeps the sign: -2 gives "-2".
        /// </summary>
        public override string GetAmountText () => amount.ToString ();

        /// <summary>
        /// The second format section covers negatives without a sign, so -2 renders as "2" and the
        /// description text supplies the direction.
        /// </summary>
        public override string GetRawAmountText () => $"{amount:0;0}";
    }
}
