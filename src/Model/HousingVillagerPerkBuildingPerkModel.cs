/*
 * Building perk that grants a villager perk to a house's residents. Applying it gives the perk to
 * every living resident and then records the perk's name in the house's housing perks list.
 * Removing it takes the perk off living residents and then drops the name. Positivity, the icon
 * fallback, the description and the amount text come from the villager perk.
 */
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Services;
using Service.Debug;
using System;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Buildings Perks/Housing Villager Perk")]
    public class HousingVillagerPerkBuildingPerkModel : BuildingPerkModel
    {
        public VillagerPerkModel perk;

        public override bool IsPositive => perk.isPositive;

        /// <summary>
        /// Reports the description as visible only when formatting is off; with it on, the text is
        /// the villager perk's description.
        /// </summary>
        protected override bool DescriptionVisable => !formatDescription;

        public override Sprite GetIcon() => icon ? icon : perk.Icon;

        protected override string GetFormatedDescription(Building building)
        {
            return perk.Description;
        }

        protected override void OnApply(Building building)
        {
            // Non-house buildings throw only when assertions are on; otherwise nothing is applied.
            if (building is House house)
            {
                ApplyFromVillagers(house);
                AddToPerks(house);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't apply {Name} (workplace perk) to a {building}");
            }

        }

        protected override void OnRemove(Building building)
        {
            if (building is House house)
            {
                RemoveFromVillagers(house);
                RemoveFromPerks(house);
            }
            else if (DebugModes.Assertions)
            {
                throw new ArgumentException($"Can't remove {Name} (workplace perk) from a {building}");
            }
        }

        public override string GetAmountText()
        {
            return perk.GetAmountText();
        }

        private void ApplyFromVillagers(House house)
        {
            foreach (var residentId in house.state.residents)
            {
                // Residents that are not alive are skipped, so only living villagers receive the
                // perk.
                if (VillagersService.IsAlive(residentId))
                {
                    perk.Apply(VillagersService.GetVillager(residentId));
                }
            }
        }

        private void RemoveFromVillagers(House house)
        {
            foreach (var residentId in house.state.residents)
            {
                if (VillagersService.IsAlive(residentId))
                {
                    perk.Remove(VillagersService.GetVillager(residentId));
                }
            }
        }

        private void AddToPerks(House house)
        {
            // Stores the villager perk's Name, not this building perk's; RemoveFromPerks removes
            // by the same name.
            house.state.housingPerks.Add(perk.Name);
        }

        private void RemoveFromPerks(House house)
        {
            house.state.housingPerks.Remove(perk.Name);
        }
    }
}
