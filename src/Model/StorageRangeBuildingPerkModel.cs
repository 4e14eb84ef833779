/*
 * Building perk that extends a storage's extra range by a fixed amount on apply and shrinks it by
 * the same amount on remove. Non-storage buildings throw only when assertions are on and are
 * otherwise left alone. It always reports itself as positive.
 */
using Rendania.Buildings;
using Service.Debug;
using System;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Buildings Perks/Haulers Base Range")]
    public class StorageRangeBuildingPerkModel : BuildingPerkModel
    {
        [SerializeField] int amount;

        public override bool IsPositive => true;

        protected override string GetDescriptionInfo => "{0} - amount";

        protected override string GetFormatedDescription(Building building)
        {
            // The description is filled with the integer amount itself.
            return GetText(description.key, amount);
        }

        protected override void OnApply(Building building)
        {
            if (building is Storage storage)
            {
                ApplyTo(storage);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't apply {Name} (haulers base range) to a {building}");
            }
        }

        protected override void OnRemove(Building building)
        {
            if (building is Storage storage)
            {
                RemoveFrom(storage);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't remove {Name} (haulers base range) from a {building}");
            }
        }

        private void ApplyTo(Storage storage)
        {
            storage.state.extraRange += amount;
        }

        private void RemoveFrom(Storage storage)
        {
            storage.state.extraRange -= amount;
        }

        public override string GetAmountText()
        {
            // Plain ToString keeps a minus sign, so -3 gives "-3".
            return amount.ToString();
        }

        public override string GetRawAmountText()
        {
            // Both format sections omit the sign, so -3 and 3 both give "3".
            return $"{amount:0;0}";
        }
    }
}
