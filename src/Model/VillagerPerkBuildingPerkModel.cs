/*
 * A building perk that applies a villager perk through the workplaces service. It is positive when
 * that perk is, and it reuses the perk's icon (unless overridden), description and amount text.
 * Applying or removing works only on production buildings; elsewhere it throws when assertions are
 * on and otherwise does nothing.
 */
using System;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu (menuName = "Rendania/Buildings Perks/Villager Perk")]
    public class VillagerPerkBuildingPerkModel : BuildingPerkModel
    {
        public VillagerPerkModel perk;

        public override bool IsPositive => perk.isPositive;

        /// <summary>
        /// The description shows only when formatDescription is off, which is the reverse of the
        /// base default.
        /// </summary>
        protected override bool DescriptionVisable => !formatDescription;


        public override Sprite GetIcon () => icon != null ? icon : perk.Icon;

        protected override string GetFormatedDescription (Building building) => perk.Description;

        protected override void OnApply (Building building)
        {
            // The model's production flag decides whether the building is handed on as a
            // ProductionBuilding to the workplaces service.
            if (building.BuildingModel.IsProductionBuilding)
            {
                SO.WorkplacesService.AddPerk (building as ProductionBuilding, perk);
                return;
            }

            // When assertions are off, a wrong building type is ignored without any message.
            if (DebugModes.Assertions)
                throw new ArgumentException ($"Can't apply {Name} (workplace perk) to a {building}");
        }

        protected override void OnRemove (Building building)
        {
            if (building.BuildingModel.IsProductionBuilding)
            {
                SO.WorkplacesService.RemovePerk (building as ProductionBuilding, perk);
                return;
            }

            // Same gate as OnApply, so a removal on a non-production building is silently ignored
            // unless assertions are on.
            if (DebugModes.Assertions)
                throw new ArgumentException ($"Can't remove {Name} (workplace perk) from a {building}");
        }

        public override string GetAmountText () => perk.GetAmountText ();
    }
}
