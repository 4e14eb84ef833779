/*
 * Building perk that spawns a fixed number of carts of one CartModel at a production building
 * through CartsService, and removes the same number when it is removed. The sign of the amount
 * decides positivity, and the description is formatted with the unsigned amount.
 */
using Service.Debug;
using System;
using UnityEngine;
using Rendania.Buildings;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Buildings Perks/Cart")]
    public class CartBuildingPerkModel : BuildingPerkModel
    {
        public CartModel model;
        public int amount;

        /// <summary>
        /// Zero or negative amounts make the perk negative, and the spawn and remove loops then run
        /// zero times.
        /// </summary>
        public override bool IsPositive => amount > 0;

        protected override string GetDescriptionInfo => "{0} - amount in %";

        protected override string GetFormatedDescription(Building building)
        {
            return TryFormat(description.Text, GetRawAmountText());
        }

        protected override void OnApply(Building building)
        {
            // Non-production buildings throw only when assertions are on; otherwise nothing
            // happens.
            if (building is ProductionBuilding productionBuilding)
            {
                ApplyTo(productionBuilding);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't apply {Name} (storage carts) to a {building}");
            }
        }

        protected override void OnRemove(Building building)
        {
            if (building is ProductionBuilding productionBuilding)
            {
                RemoveFrom(productionBuilding);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't remove {Name} (storage carts) to a {building}");
            }
        }
        
        private void ApplyTo(ProductionBuilding productionBuilding)
        {
            for (int i = 0; i < amount; i++)
                CartsService.SpawnNewCart(model, productionBuilding);
        }

        /// <summary>
        /// Removes one cart per unit of amount, matching the count that ApplyTo spawned.
        /// </summary>
        private void RemoveFrom(ProductionBuilding productionBuilding)
        {
            for (int i = 0; i < amount; ++i)
                CartsService.RemoveCartFrom(model, productionBuilding);
        }

        public override string GetAmountText()
        {
            // Signed format: 3 gives "+3" and -2 gives "-2". 0 gives "+0" because zero uses the
            // first section.
            return $"{amount:+0;-0}";
        }

        public override string GetRawAmountText()
        {
            // Both sections drop the sign, so -2 gives "2".
            return $"{amount:0;0}";
        }

        public override float GetFloatAmount()
        {
            return amount;
        }
    }
}
